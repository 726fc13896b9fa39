/*
 * Fixed latitude and longitude bounds in decimal degrees and three geolocation status labels,
 * exposed as read-only static properties.
 */
namespace Consumer.Services.V20.Pedidos
{
    public static class DefinicoesEndereco
    {
        public static double LatMinima
        {
            get
            {
                // Negative latitudes lie south of the equator, so the band runs from -33.7511 up
                // to LatMaxima, 5.2722.
                return -33.7511;
            }
        }
        public static double LatMaxima
        {
            get
            {
                return 5.2722;
            }
        }
        public static double LonMinima
        {
            get
            {
                // Both longitude bounds are negative, west of Greenwich, with LonMinima the more
                // westerly edge.
                return -73.9922;
            }
        }
        public static double LonMaxima
        {
            get
            {
                return -34.7931;
            }
        }
        public static string StatusGeolocalizacaoPendente
        {
            get
            {
                return "Pendente";
            }
        }
        public static string StatusGeolocalizacaoProcessado
        {
            get
            {
                return "Processado";
            }
        }
        public static string StatusGeolocalizacaoNaoProcessado
        {
            get
            {
                // Contains an accented character, so matching this label against stored text
                // depends on identical encoding.
                return "Não processado";
            }
        }
    }
}//namespace
