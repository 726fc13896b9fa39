/*
 * Reads raw hardware identifiers through WMI and the .NET network API, and formats details of a
 * network adapter. The three getters do not catch errors, so a WMI or lookup failure surfaces as
 * an exception, leaving fallback and logging to callers such as Global. RetornaDetalhesPlacaRede
 * catches its own errors and logs them through the given logger.
 */
using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.IO;
using Consumer.CommonObjects.Logging;
using Consumer.Common;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Utils.WindowsDesktop
{
    public static class HardwareManagement
    {
        // Workaround.
        // O identificação "Serial" consistente do HD, pode ser obtida pela unidade "Disco Linógico" -> C:
        public static string GetSerialHD()
        {
            // Queries the volume serial of logical drive C:, a value tied to that volume; Get()
            // throws ManagementException if the object cannot be read.
            ManagementObject managObj = new ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
            managObj.Get();

            string serialNumber = managObj["VolumeSerialNumber"].ToString();

            return serialNumber;
        }

        public static string GetSerialCPUInternal()
        {
            string serialCPU = String.Empty;

            ManagementClass mClass = new ManagementClass("win32_processor");

            // Only the first processor instance is used; with no instances, the empty string is
            // returned.
            foreach (ManagementObject mObject in mClass.GetInstances())
            {
                serialCPU = mObject.Properties["processorID"].Value.ToString();
                break;
            }

            return serialCPU;
        }

        public static string GetMacAddressPrincipal()
        {
            string macAddress = String.Empty;

            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

            // Takes the first Ethernet adapter whose lowercased description does not contain a
            // fixed text, else the first Wi-Fi adapter; the result is hex digits without
            // separators, e.g. 001122AABBCC, or null when none matches.
            macAddress = nics.FirstOrDefault(i => i.NetworkInterfaceType == NetworkInterfaceType.Ethernet && !i.Description.ToLower().Contains("sweda"))?.GetPhysicalAddress()?.ToString();
            
            if (String.IsNullOrEmpty(macAddress))
            {
                macAddress = nics.FirstOrDefault(i => i.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)?.GetPhysicalAddress()?.ToString();
            }
            
            return macAddress;
        }

        public static string RetornaDetalhesPlacaRede(ILogger logger, string macAddress, bool salvarEmArquivoLog = false)
        {
            string detalhesPlacaRede = string.Empty;

            NetworkInterface networkInterface = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.GetPhysicalAddress().ToString() == macAddress);

            if (networkInterface == null)
            {
                return detalhesPlacaRede;
            }

            string pathLog = PathHelper.LogFolder;
            string arquivoLog = macAddress;
            string pathArquivoLog = Path.Combine(pathLog, arquivoLog);

			try
			{
				if (!Directory.Exists(pathLog))
				{
					Directory.CreateDirectory(pathLog);
				}

				string tipoPlaca = "Tipo Placa: " + networkInterface.Name + Environment.NewLine;
				string nomePlaca = "Nome Placa: " + networkInterface.Description;

				StringBuilder _macaddress = new StringBuilder(macAddress);

				// Hyphens are inserted from the right so earlier indexes stay valid: 001122AABBCC
				// becomes 00-11-22-AA-BB-CC.
				for (int i = _macaddress.Length - 2; i >= 2; i -= 2)
					_macaddress.Insert(i, '-');

				string enderecoFisico = Environment.NewLine + "Endereço Físico (MAC Address): " + _macaddress.ToString() + Environment.NewLine;

				// Uses the first IPv4 unicast address; with none, the line is just "IP: ".
				string ip = "IP: " + networkInterface.GetIPProperties().UnicastAddresses.FirstOrDefault(i => i.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString();

				detalhesPlacaRede = tipoPlaca + nomePlaca + enderecoFisico + ip;

				// The file in PathHelper.LogFolder is named after the MAC; detalhesPlacaRede is
				// already set, so a failed write still returns the details.
				if (salvarEmArquivoLog)
				{
					File.WriteAllText(pathArquivoLog, detalhesPlacaRede);
				}
			}
			catch (Exception ex)
			{
				logger?.WriteException(ex);
			}

			return detalhesPlacaRede;
		}
    }
}
