/*
 * Plain holder for a process name, executable name and executable path.
 */
namespace Consumer.Utils.WindowsDesktop.Utils
{
    public class AppInfo
    {
        public string ProcessName { get; set; }
        public string ExeName { get; set; }
        public string ExePath { get; set; }
    }
}
