/*
 * Three result codes: none, restart or error. Nenhum is the default zero value.
 */
namespace Consumer.Services.Fiscal.NeverStopModels
{
    public enum RetornosNeverStop
    {
        Nenhum,
        Reiniciar,
        Erro,
    }
}
