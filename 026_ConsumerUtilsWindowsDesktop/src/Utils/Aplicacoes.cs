/*
 * Two members, Agent = 0 and Bot = 1, by declaration order.
 */
namespace Consumer.Utils.WindowsDesktop.Utils
{
    public enum Aplicacoes
    {
        Agent,
        Bot
    }
}
