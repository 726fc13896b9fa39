/*
 * Where the time zone comes from: calculated from the state, set manually, or taken from the
 * operating system.
 */
namespace Consumer.Services.Fiscal
{
    public enum OrigemFusoHorario
    {
        CalculoPelaUf,
        ConfiguracaoManual,
        SistemaOperacional
    }
}
