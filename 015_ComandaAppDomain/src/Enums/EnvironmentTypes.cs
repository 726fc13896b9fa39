/*
 * Deployment environments stored as a byte. Each Description attribute holds the display label.
 */
using System.ComponentModel;

namespace ComandaApp.Domain.Enums;

public enum EnvironmentTypes : byte
{
    [Description("Desenvolvimento/Testes")]
    Development = 0,

    [Description("Produção")]
    Production = 1,

    [Description("Homologação")]
    Staging = 2,
}
