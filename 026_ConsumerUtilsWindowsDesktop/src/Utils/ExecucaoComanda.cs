/*
 * Two members, Iniciar = 0 and Parar = 1, by declaration order.
 */
namespace Consumer.Utils.WindowsDesktop.Utils
{
    public enum ExecucaoComanda
    {
        Iniciar,
        Parar
    }
}
