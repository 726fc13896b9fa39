/*
 * Two static read-only properties each return a fixed fourteen-digit string, and ControlID and
 * Tanca return the same value.
 */
namespace Consumer.Services.Fiscal
{
    public static class CnpjFabricanteSat
    {
        public static string ControlID
        {
            get
            {
                return "16716114000172";
            }
        }

        public static string Tanca
        {
            get
            {
                return "16716114000172";
            }
        }
    }
}
