/*
 * Contract for an online-order integration, generic over its order type, exposing the provider
 * name and readiness.
 */
using Consumer.CommonObjects.Responses;
using System.Threading.Tasks;

namespace Consumer.Services.PedidoOnline.Integracoes
{
    public interface IIntegracaoService<TPedido>
    {
        string ProviderName { get; }
        bool Ready { get; }

        /// <summary>
        /// An optional sub-provider id narrows the configuration check, and null is passed when it
        /// is omitted.
        /// </summary>
        Task<SingleResponse<bool>> VerificarConfiguracaoAsync(short? subProviderId = null);

        Task<ListResponse<TPedido>> ChecarEProcessarFilaPedidosAsync();
    }
}
