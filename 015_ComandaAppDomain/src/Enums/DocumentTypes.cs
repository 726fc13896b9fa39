/*
 * Identity document kinds. None is 0, so an unset field defaults to it.
 */
namespace ComandaApp.Domain.Enums;

public enum DocumentTypes
{
    None = 0,
    Cpf = 1,
    Cnpj = 2,
    ForeignId = 3
}
