/*
 * Tax regimes stored as short values 1 to 4, each carrying a display label through
 * DescriptionAttribute from System.ComponentModel.
 */
using System.ComponentModel;

namespace ComandaApp.Domain.Enums;

public enum TaxRegimes : short
{
    [Description("Simples Nacional")]
    SimplesNacional = 1,

    [Description("Simples Nacional - Excesso Sublimite Receita Bruta")]
    SimplesNacionalExcessSubLimitGrossRevenue = 2,

    [Description("Regime Normal")]
    NormalRegime = 3,

    [Description("MEI")]
    MEI = 4
}
