/*
 * Contract for a factory that returns one repository for each hub table and Consumer table the
 * integration uses, so services ask it for repositories instead of building them. Its summary
 * states that all repositories share one connection, so their work goes through the same database
 * session.
 */
namespace DeliveryIntegration.Domain.Interfaces.Repositories
{
    /// <summary>
    /// Cria os repositórios do hub sobre a mesma conexão.
    /// </summary>
    public interface IDHRepositoryFactory
    {
        /// <summary>
        /// Returns the repository that finds integrated orders by the (provider, original id) pair
        /// and by local order.
        /// </summary>
        IOrderIntegrationRepositorio CreateOrderIntegrationRepositorio();
        IOrderIntegrationEventsRepositorio CreateOrderIntegrationEventsRepositorio();
        IOrderIntegrationLocalLinkRepositorio CreateOrderIntegrationLocalLinkRepositorio();
        IOrderShippingRepositorio CreateOrderShippingRepositorio();
        IDeliveryHubProviderRepositorio CreateDeliveryHubProviderRepositorio();
        /// <summary>
        /// IConfigRepositorio only reads the single CONFIG row through Get; it does not offer the
        /// generic Select or Insert.
        /// </summary>
        IConfigRepositorio CreateConfigRepositorio();
        IPedidosRepositorio CreatePedidosRepositorio();
        /// <summary>
        /// Returns the repository that reads an order's items as a tree: roots first, then the
        /// complements and children of each one.
        /// </summary>
        IPedidoItemRepositorio CreatePedidoItemRepositorio();
        IDeliveryRepositorio CreateDeliveryRepositorio();
        IEnderecoRepositorio CreateEnderecoRepositorio();
        IPagamentoRepositorio CreatePagamentoRepositorio();
        IClienteIntegracaoRepositorio CreateClienteIntegracaoRepositorio();
        IContatoRepositorio CreateContatoRepositorio();
        IFormaPagamentoRepositorio CreateFormaPagamentoRepositorio();
        IFormaPagamentoPrazoRepositorio CreateFormaPagamentoPrazoRepositorio();
        IOperadoraCartaoRepositorio CreateOperadoraCartaoRepositorio();
        IProdutoRepositorio CreateProdutoRepositorio();
        IProdutoDetalheRepositorio CreateProdutoDetalheRepositorio();
        IUnidadeComercializacaoRepositorio CreateUnidadeComercializacaoRepositorio();
        IComboItemRepositorio CreateComboItemRepositorio();
        IComboItemOpcaoRepositorio CreateComboItemOpcaoRepositorio();
        IWizardRepositorio CreateWizardRepositorio();
        IWizardPerguntasRepositorio CreateWizardPerguntasRepositorio();
        IWizardOpcoesRepositorio CreateWizardOpcoesRepositorio();
    }
}
