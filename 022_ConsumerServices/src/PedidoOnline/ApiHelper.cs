/*
 * Keeps one static client per API. Each Inicializar method builds its client only when none exists
 * yet or restart is true, so later calls without restart ignore their options.
 */
using MeldaNia.ApiServices.Api;
using CALVONO.Gestor.ApiServices.Api;

namespace Consumer.Services.PedidoOnline
{
    public static class ApiHelper
    {
        /// <summary>
        /// Null until InicializarMeldaNiaApiClient first runs, and only the methods below can set
        /// it.
        /// </summary>
        public static MeldaniaApi ApiMd { get; private set; }

        public static ManagerApi ApiManager { get; private set; }

        public static void InicializarManagerApiClient(ManagerApiOptions apiOptions, bool restart = false)
        {
            if (ApiManager == null || restart)
                ApiManager = new ManagerApi(apiOptions);
        }

        public static void InicializarMeldaNiaApiClient(MeldaniaApiOptions apiOptions, bool restart = false)
        {
            if (ApiMd == null || restart)
                ApiMd = new MeldaniaApi(apiOptions);
        }
    }
}
