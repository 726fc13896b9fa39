/*
 * Holds the disk, processor and MAC values that Global.GetMachineInfo fills.
 */
namespace Consumer.Utils.WindowsDesktop
{
    public class MachineInfo
    {
        public string SerialHD { get; set; }

        public string SerialCPU { get; set; }

        public string MacAddress { get; set; }
    }
}
