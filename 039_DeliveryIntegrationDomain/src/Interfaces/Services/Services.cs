using Consumer.CommonObjects.Responses;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.OpenDelivery;
using DeliveryIntegration.Domain.Models.Responses;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DeliveryIntegration.Domain.Interfaces.Services
{
    /// <summary>
    /// Envia uma requisição HTTP e devolve o resultado bruto. Falhas de rede sobem como exceção;
    /// respostas de erro voltam como resultado sem sucesso.
    /// </summary>
    public interface IWebRequestService
    {
        Task<SendResult> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Configurações de cada integração, por provider e sub-provider.
    /// </summary>
    public interface IAppSettingsService
    {
        /// <summary>Nulo quando nada foi configurado para o provider.</summary>
        AppSettingsModel Ler(short providerId, short? subProviderId = null);
        IExecutionResponse SalvarConfig(short providerId, AppSettingsModel model);
        IExecutionResponse Configurar(short providerId, short? subProviderId = null);
        void Excluir(short providerId, short? subProviderId = null);
        /// <summary>Marca a integração como desconectada (credenciais recusadas de vez).</summary>
        void RegistrarDesconexao(short providerId, DesconexaoModel desconexao);
        /// <summary>Apaga a marca de desconexão; origem diz o que reconectou.</summary>
        void LimparDesconexao(short providerId, string origem);
        ListResponse<OpenDeliveryOriginProvider> ListarProvidersLogisticaAtivos(short providerId);
        SingleResponse<ProviderInfo> SelecionarProvider(short providerId);
        /// <summary>Grava o provider; devolve o id dele.</summary>
        SingleResponse<short?> SalvarProvider(ProviderUpdateParam param);
        /// <summary>Id da primeira integração de delivery personalizado, ou nulo.</summary>
        short? ObterPrimeiraIntegracaoDeliveryCustom();
    }

    /// <summary>
    /// Token de acesso de uma plataforma, salvo ou renovado.
    /// </summary>
    public interface IAuthenticationService
    {
        Task<SingleResponse<string>> GetAccessTokenAsync(bool forceRefresh = false);
    }

    /// <summary>
    /// Gravações locais sobre pedidos integrados.
    /// </summary>
    public interface IOrderDataService
    {
        bool AtualizarStatus(int orderIntegrationId, OrderStatusChangeParam param);
        /// <summary>Registra o evento de rastreio; devolve o código do registro criado.</summary>
        int? CriarEventoTracking(NewEventsResponse evento, StatusOrderIntegration status, bool confirmado);
    }

    /// <summary>
    /// Conversão de pedidos no padrão Open Delivery para o pedido do Consumer e gravação do pedido
    /// integrado.
    /// </summary>
    public interface IOpenDeliveryDataService
    {
        PedidoModel ConverterPedidoOpenDeliveryEmPedidoConsumer(OrderOriginProvider provider, OrderDetail orderDetails);
        int? CriarPedido(OrderDetail pedidoOpenDelivery, PedidoModel pedidoConsumer, CriarPedidoParam param);
    }

    /// <summary>
    /// Buscas nos cadastros do Consumer para casar o que vem das plataformas.
    /// </summary>
    public interface IConsumerDataService
    {
        /// <summary>Código do cliente local que corresponde ao cliente recebido, ou nulo.</summary>
        int? PesquisaCliente(int providerId, string customerId, string customer__documentNumber__globalConfigurations,
            string customerName, string street, string number);
        /// <summary>Código do endereço do cliente que corresponde ao recebido, ou nulo.</summary>
        int? PesquisaClienteEndereco(int? customerLocalId, string customerAddress__neighborhood__globalConfigurations,
            string street, string number, string complement);
        /// <summary>Código da forma de pagamento local para o método recebido, ou nulo.</summary>
        int? PesquisaMetodoPagamento(string method, string brand, bool prepaid, OrderOriginProvider provider);
        /// <summary>Acerta as quantidades dos itens convertidos conforme o cadastro local.</summary>
        void AdicionarQuantidadeDeItens(IList<Item> items);
    }
}
