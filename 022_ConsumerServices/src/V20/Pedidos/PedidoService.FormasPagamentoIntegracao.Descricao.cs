/*
 * Builds a text description of an integration order's payment methods from its JSON, choosing the
 * parser by order origin and mapping the entries with locally known descriptions.
 */
using Consumer.Utils.Extensions.Logging;
namespace Consumer.Services.V20.Pedidos
{
    using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
    using Newtonsoft.Json;
    using CALVONO.Common;
    using System.Collections.Generic;

    public partial class PedidoService
    {
        private string DescreverFormasPagamentoIntegracao(
            PedidoDeliveryInfo pedido, string json, IReadOnlyDictionary<int, string> descricoesLocais)
        {
            // Only JsonException is handled here; any other exception from parsing or describing
            // reaches the caller.
            try
            {
                // MeldaNia orders use their own JSON layout; every other origin is read as
                // DeliveryHub.
                var formas = pedido.OrigemEnum == PedidoOrigens.MeldaNia
                    ? FormasPagamentoIntegracao.ExtrairMeldaNia(json)
                    : FormasPagamentoIntegracao.ExtrairDeliveryHub(json);
                return FormasPagamentoIntegracao.Descrever(formas, descricoesLocais);
            }
            catch (JsonException exJson)
            {
                Logger?.WriteException(exJson);
                Logger?.WriteInfo($"Pedido {pedido.Codigo}: JSON da integração inválido para ler a forma de pagamento.");
                // Null means the payment description could not be read, so callers must handle it.
                return null;
            }
        }
    }
}
