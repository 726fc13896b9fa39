/*
 * Holds one constant string, TokemMD, for use by license code.
 */
namespace Consumer.ServiceAbstractions.Services.Licenca;

public static class LicencaValores
{
    public static string TokemMD => "token+";
}
