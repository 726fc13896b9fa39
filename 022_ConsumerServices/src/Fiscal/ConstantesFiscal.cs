/*
 * Exposes fixed fiscal values as read-only static properties: two payment numbers, a country code
 * and a country name.
 */
namespace Consumer.Services.Fiscal
{
    public static class ConstantesFiscal
    {
        /// <summary>
        /// Each read returns the literal; no backing field stores it.
        /// </summary>
        public static int NumeroPagamentosNfceNfe => 100;

        public static int NumeroPagamentosSat => 10;

        public static short CodigoPais
        {
            get { return 1058; }
        }

        public static string NomePais
        {
            get { return "BRASIL"; }
        }
    }
}
