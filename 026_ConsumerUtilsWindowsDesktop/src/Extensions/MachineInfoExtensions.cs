/*
 * Adds two helpers to MachineInfo. One joins its disk serial, CPU serial and MAC address into a
 * single identifier string. The other rejects an instance where any of those three values is
 * missing.
 */
namespace Consumer.Utils.WindowsDesktop.Extensions
{
    public static class MachineInfoExtensions
    {
        #region CriarSerialHDeCPUeMAC
        public static string CriarSerialHDeCPUeMAC(this MachineInfo self)
        {
            // The parts are joined with no separator, and a null part adds nothing; for example
            // "A1", "B2" and "C3" give "A1B2C3".
            return $"{self.SerialHD}{self.SerialCPU}{self.MacAddress}";
        }
        #endregion
        
        #region ThrowWhenFalse
        public static void ThrowWhenFalse(this MachineInfo self)
        {
            // The checks run in the order disk, CPU, MAC, and the first null or empty value
            // throws. Whitespace-only values pass.
            if(string.IsNullOrEmpty(self.SerialHD))
            {
                throw new System.IO.InvalidDataException("SerialHD inválido.");
            }

            if (string.IsNullOrEmpty(self.SerialCPU))
            {
                throw new System.IO.InvalidDataException("SerialCPU inválido.");
            }

            if (string.IsNullOrEmpty(self.MacAddress))
            {
                throw new System.IO.InvalidDataException("MacAddress inválido.");
            }
        }
        #endregion

    }
}
