/*
 * Classifies a TipoBuildEnum value: Local and RedeServidor count as a principal install and
 * RedeCliente as a client install, while any other value fails both tests.
 */
namespace Consumer.Common
{
    public static class CommonExtensions
    {
        public static bool VerificarInstalacaoPrincipal(this TipoBuildEnum self)
        {
            return self == TipoBuildEnum.Local || self == TipoBuildEnum.RedeServidor;
        }

        public static bool VerificarInstalacaoCliente(this TipoBuildEnum self)
        {
            return self == TipoBuildEnum.RedeCliente;
        }
    }
}
