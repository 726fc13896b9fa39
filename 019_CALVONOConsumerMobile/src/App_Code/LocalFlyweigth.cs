/*
 * Process-wide cache, held in static fields, for the machine information and the subscription
 * record. Each getter fetches its value once and then returns the stored copy until overwrite is
 * true; the subscription can also be cleared with LimparAssinatura. SerialHDeCPUeMAC is set only
 * as a side effect of GetMachineInfo.
 */
using System.Web.Mvc;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.WindowsDesktop;
using Consumer.Utils.WindowsDesktop.Extensions;
using Consumer.Utils.WindowsDesktop.Licences;
using CALVONO.Gestor.Dto;

namespace CALVONO.Consumer.Mobile.App_Code
{
    internal class LocalFlyweigth
    {
        private static MachineInfo machineInfo;
        private static AssinaturaCompletaDto assinatura;

        public static string ConnectionString { get; set; }

        public static string ConnectionStringEntity { get; set; }

        public static string SerialHDeCPUeMAC { get; private set; }

        public static MachineInfo GetMachineInfo(string appData, bool overwrite = false)
        {
            if (machineInfo == null || overwrite)
            {
                machineInfo = new Global(AppFacade.Logger, appData).GetMachineInfo();
                SerialHDeCPUeMAC = machineInfo.CriarSerialHDeCPUeMAC();
            }
            return machineInfo;
        }

        public static AssinaturaCompletaDto ObterAssinatura(bool overwrite = false)
        {
            if (assinatura == null || overwrite)
            {
                // On failure the error is logged but resp.Model is still stored; if that model is
                // null, the next call fetches again.
                var resp = LicenceService.ObterAssinatura(AppFacade.CriarServiceFactory());
                if (!resp.Success && AppFacade.Logger != null)
                    AppFacade.Logger.WriteError(resp.Message);
                assinatura = resp.Model;
            }
            return assinatura;
        }

        public static void LimparAssinatura()
        {
            assinatura = null;
        }
    }
}
