using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Consumer.CommonObjects.Responses;
using Consumer.Services.SmartDeliveryV2;
using Consumer.Services.SmartDeliveryV2.Models;

namespace Consumer.Services.SmartDelivery
{
    /// <summary>
    /// Smart Delivery of the first mobile panel (area SmartDelivery). It works on the same
    /// delivery groups as SmartDeliveryV2Service and only adds the two panel lists: the groups
    /// still in production and the groups ready to go out.
    /// </summary>
    public class SmartDeliveryService : SmartDeliveryV2Service
    {
        /// <summary>Active groups whose least advanced order is still open or in production (I, P).</summary>
        public Task<ListResponse<SdGroupResponse>> ListarPedidosEmProducao(CancellationToken ct = default)
            => ListarGruposPorStatus(ct, "I", "P");

        /// <summary>Active groups whose orders are all ready (A): they can go out for delivery.</summary>
        public Task<ListResponse<SdGroupResponse>> ListarPedidosParaEntrega(CancellationToken ct = default)
            => ListarGruposPorStatus(ct, "A");

        async Task<ListResponse<SdGroupResponse>> ListarGruposPorStatus(CancellationToken ct, params string[] status)
        {
            var response = await ListarGrupos(ct);
            if (response.Success && response.Model != null)
                response.Model = response.Model.Where(g => status.Contains(g.groupStatus)).ToList();
            return response;
        }
    }
}
