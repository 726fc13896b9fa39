/*
 * Describes an application by display name, executable name and path, and process name, plus
 * blocked and visible flags.
 */
namespace Consumer.ServiceAbstractions.Services.Geral.AppModels
{
    public class AppInfo
    {
        public bool Bloqueado { get; set; }
        public string ExeName { get; set; }
        public string ExePath { get; set; }
        public string Nome { get; set; }
        public string ProcessName { get; set; }
        public bool Visivel { get; set; }
    }
}
