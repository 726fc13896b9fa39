using Consumer.CommonObjects.Logging;
using Consumer.Services.PedidoOnline.Integracoes.Providers;
using DeliveryIntegration.Service;
using Quavodor.Services.PedidoOnline;

namespace Consumer.Services.PedidoOnline
{
    /// <summary>
    /// The DeliveryHub block of one online-orders session: the hub's API services
    /// (DeliveryHub) and its local data (DeliveryHubData), both built from the same factory, and
    /// the iFood automatic-cancellation switches of the session.
    /// </summary>
    public class BlocoDH
    {
        public DeliveryHubService DeliveryHub { get; }

        public DeliveryHubDataService DeliveryHubData { get; }

        /// <summary>The iFood setting "do not auto-cancel orders still in the kitchen queue".</summary>
        public bool DesativarAutoCancelarFilaCozinha { get; private set; }

        /// <summary>The iFood setting "do not auto-cancel finished orders".</summary>
        public bool DesativarAutoCancelarPedidosFinalizados { get; private set; }

        /// <summary>The iFood provider set up for automatic cancellation (null until set up).</summary>
        public IFoodDHIntegracaoService ServicoCancelamentoAutomatico { get; private set; }

        /// <summary>Whether automatic cancellation of iFood orders is on.</summary>
        public bool CancelamentoPedidoAutomaticoAtivo { get; private set; }

        public BlocoDH(ILogger logger, IDHServiceFactory factory)
        {
            DeliveryHub = new DeliveryHubService(logger, factory);
            DeliveryHubData = new DeliveryHubDataService(logger, factory);
        }

        public void SetCancelamentoPedidoAutomatico(bool desativarAutoCancelarFilaCozinha, bool desativarAutoCancelarPedidosFinalizados)
        {
            DesativarAutoCancelarFilaCozinha = desativarAutoCancelarFilaCozinha;
            DesativarAutoCancelarPedidosFinalizados = desativarAutoCancelarPedidosFinalizados;
        }

        public void InicializarCancelamentoPedidoAutomatico(IFoodDHIntegracaoService servicoIfood, bool ativarCancelamentoAutomatico)
        {
            ServicoCancelamentoAutomatico = servicoIfood;
            CancelamentoPedidoAutomaticoAtivo = ativarCancelamentoAutomatico;
        }
    }
}
