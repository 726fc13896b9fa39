using Consumer.CommonObjects.Responses;
using System;
using System.Management;

namespace Consumer.WindowsDesktop.Services
{
    /// <summary>
    /// Serviço do Windows lido pelo WMI (Win32_Service); Path é a linha de comando do executável.
    /// </summary>
    public class WindowsServiceInfo
    {
        public string Name { get; set; }

        public string Path { get; set; }
    }

    public static class WmiServiceUtils
    {
        /// <summary>
        /// Retorna o serviço com o nome informado, ou modelo nulo quando não há serviço com esse nome.
        /// </summary>
        public static SingleResponse<WindowsServiceInfo> GetWindowsService(string serviceName)
        {
            try
            {
                // WQL has no parameters: the name is quoted with its backslashes and quotes escaped.
                string nome = serviceName.Replace(@"\", @"\\").Replace("'", @"\'");
                var query = new SelectQuery("Win32_Service", $"Name = '{nome}'", new[] { "Name", "PathName" });

                using (var searcher = new ManagementObjectSearcher(query))
                using (ManagementObjectCollection servicos = searcher.Get())
                {
                    foreach (ManagementBaseObject servico in servicos)
                    {
                        return new SingleResponse<WindowsServiceInfo>(new WindowsServiceInfo
                        {
                            Name = servico["Name"] as string,
                            Path = servico["PathName"] as string
                        });
                    }
                }

                return new SingleResponse<WindowsServiceInfo>(null);
            }
            catch (Exception ex)
            {
                return new SingleResponse<WindowsServiceInfo>(ex, $"Erro ao consultar o serviço {serviceName} através do WMI.");
            }
        }
    }
}
