using System;
using System.Threading.Tasks;
using Consumer.CommonObjects.Responses;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.OpenDelivery;
using DeliveryIntegration.Domain.Models.Reviews;

namespace DeliveryIntegration.Domain.Interfaces.Services
{
    /// <summary>
    /// Shipping orders placed with the platforms' logistics (no operation is called through it yet).
    /// </summary>
    public interface IShippingOrderService
    {
    }

    /// <summary>
    /// The store on each platform: its status, the stores to link and the logistics services.
    /// </summary>
    public interface IIntegrationMerchantService
    {
        Task<ListResponse<LojaStatusModel>> ObterStatusLoja(OrderOriginProvider app);
        Task<ListResponse<LojaModel>> ObterLojas(OrderOriginProvider app);
        Task<IExecutionResponse> VincularLojaAsync(OrderOriginProvider app);
        Task<IExecutionResponse> VincularServicoLogisticaAsync(OrderOriginProvider app, MerchantDto merchant);
        Task<IExecutionResponse> RemoverServicoLogisticaAsync(OrderOriginProvider app, MerchantDto merchant);
        Task<IExecutionResponse> ValidarCredenciaisServicoLogisticaAsync(OrderOriginProvider app, OpenDeliveryConfig config);
        Task<IExecutionResponse> AlterarStatusLojaAsync(OrderOriginProvider app, bool online);
    }

    /// <summary>
    /// Customer reviews of the store on a platform, one page at a time.
    /// </summary>
    public interface IIntegrationReviewsService
    {
        Task<AvaliacoesModel> ObterAvaliacoes(OrderOriginProvider provider, int pagina, int quantidade, DateTime dataInicial, DateTime dataFinal, string merchantId);
    }

    /// <summary>
    /// Prepares a platform's integration (settings, tokens) before it is used.
    /// </summary>
    public interface IIntegrationProviderService
    {
        Task<IExecutionResponse> InicializarAsync(OrderOriginProvider provider, bool forcarAtualizacao = false);
    }

    /// <summary>
    /// Handshake with the platforms: the orders still in negotiation (dispute) with a provider.
    /// </summary>
    public interface IIntegrationHandshakeService
    {
        System.Collections.Generic.List<Entities.OrderIntegration> ListarNegociacoesPendentes(short providerId);
    }
}
