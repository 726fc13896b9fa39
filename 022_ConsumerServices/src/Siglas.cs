/*
 * Holds short placeholder labels for undefined and uninformed values.
 */
namespace Consumer.Services
{
    public static class Siglas
    {
        public static string NaoDefinido => "N/D"; 
        public static string NaoInformado => "N/I";
    }
}
