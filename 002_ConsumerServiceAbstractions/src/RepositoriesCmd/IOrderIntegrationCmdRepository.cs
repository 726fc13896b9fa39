using Consumer.ServiceAbstractions.RepositoriesCmd.OrderIntegrationCmd;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    /// <summary>
    /// Returns the delivery provider data linked to one local order.
    /// </summary>
    public interface IOrderIntegrationCmdRepository
    {
        /// <summary>
        /// Listar o resultado do shard ifood, OrderIntegration por pedido
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        /// <returns></returns>
        ProviderInfo SelecionarProviderInfo(int codPedido);
    }
}
