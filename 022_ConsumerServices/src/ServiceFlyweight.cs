/*
 * Static holders shared by the whole process. ServiceFlyweight keeps the last PedidoOnlineSettings
 * passed to Salvar. ServiceProxy exposes settable factory delegates so that code with access only
 * to a service base can create settings and DeliveryIntegration factories.
 */
using Consumer.Services.PedidoOnline;
using System;

namespace Consumer.Services
{
    public static class ServiceFlyweight
    {
        public static PedidoOnlineSettings PedidoOnlineSettings { get; private set; }


        public static void Salvar(PedidoOnlineSettings settings)
        {
            // Replaces the single value every caller sees. Until the first call, the property is
            // null.
            PedidoOnlineSettings = settings;
        }
    }
    // classe para ser usada em metodos que so tem acesso a service base e que tem a necessidade de criar
    // outras instancias de services
    public static class ServiceProxy
    {
        /// <summary>
        /// Stays null until assigned; invoking any of these callbacks before then throws
        /// NullReferenceException.
        /// </summary>
        public static Func<PedidoOnlineSettings> CriarOnlineSettingsCallback { get; set; }

        public static Func<Consumer.CommonObjects.Logging.ILogger,
                             string, DeliveryIntegration.Domain.Interfaces.IDHDataFactory>
                        CriarDHDataFactoryCallback { get; set; }
        public static Func<Consumer.CommonObjects.Logging.ILogger, string,
                            DeliveryIntegration.Domain.Models.FactoryParam,
                            DeliveryIntegration.Service.IDHServiceFactory>
                        CriarDHServiceFactoryCallback { get; set; }
        public static Func<string, DeliveryIntegration.Domain.Interfaces.Repositories.IDHRepositoryFactory>
                            CriarDHRepositoryFactoryCallback { get; set; }
    }
}
