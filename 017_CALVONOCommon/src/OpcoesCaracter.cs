/*
 * Selects between the equals-sign option (0) and the semicolon option (1).
 */
namespace CALVONO.Common
{
    public enum OpcoesCaracter
    {
        Igual = 0,
        PontoVirgula = 1
    }
}
