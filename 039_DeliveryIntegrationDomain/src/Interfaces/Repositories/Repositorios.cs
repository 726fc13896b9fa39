/*
 * Repository contracts over the entities. IRepositorio<T> covers key lookup, filtered reads and
 * insert or update. Each entity interface extends it for its table and adds lookups by provider id
 * or by local order code where services need them. Filters are expression trees, not delegates, so
 * an implementation can inspect them rather than only run them.
 */
using DeliveryIntegration.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace DeliveryIntegration.Domain.Interfaces.Repositories
{
    /// <summary>
    /// Acesso a uma tabela: por chave, pelo primeiro ou único registro que atende a um filtro, por
    /// todos os que o atendem, e gravação.
    /// </summary>
    public interface IRepositorio<T> where T : class
    {
        /// <summary>
        /// Takes an int even for tables with short keys, such as DELIVERYHUBPROVIDER or
        /// OPERADORACARTAO; a short converts to int without loss.
        /// </summary>
        T Select(int id);
        /// <summary>
        /// Returns the first matching row; Search below is the form that expects only one match.
        /// </summary>
        T SelectFirstOrDeFault(Expression<Func<T, bool>> filtro);
        /// <summary>O único registro que atende ao filtro, ou nulo.</summary>
        T Search(Expression<Func<T, bool>> filtro);
        IEnumerable<T> SearchAll(Expression<Func<T, bool>> filtro);
        void Insert(T entidade);
        void Update(T entidade);
    }

    public interface IOrderIntegrationRepositorio : IRepositorio<OrderIntegration>
    {
        /// <summary>
        /// Both parts are needed because the same original id can come from different providers.
        /// </summary>
        OrderIntegration SelectPorOriginalId(short providerId, string originalId);
        OrderIntegration SelectWithIncludesPorOriginalId(short providerId, string originalId);
        OrderIntegration SelectPorPedido(int localOrderId);
    }

    public interface IOrderIntegrationEventsRepositorio : IRepositorio<OrderIntegrationEvents> { }

    public interface IOrderIntegrationLocalLinkRepositorio : IRepositorio<OrderIntegrationLocalLink> { }

    public interface IOrderShippingRepositorio : IRepositorio<OrderShipping>
    {
        OrderShipping SelectPorPedido(int localOrderId);
    }

    public interface IDeliveryHubProviderRepositorio : IRepositorio<DELIVERYHUBPROVIDER> { }

    public interface IPedidosRepositorio : IRepositorio<PEDIDOS> { }

    public interface IDeliveryRepositorio : IRepositorio<DELIVERY>
    {
        /// <summary>
        /// DELIVERY is keyed by CODIGOPEDIDO, so the argument is the order code, the same value
        /// Select would take.
        /// </summary>
        DELIVERY SelectPorPedido(int codigoPedido);
    }

    /// <summary>
    /// Only reads the single CONFIG row, so it does not extend IRepositorio.
    /// </summary>
    public interface IConfigRepositorio
    {
        CONFIG Get();
    }

    public interface IEnderecoRepositorio : IRepositorio<ENDERECO> { }

    /// <summary>
    /// The item tree is read top-down: roots of the order, then for each item its complements and
    /// its non-complement children through CODIGOPAI.
    /// </summary>
    public interface IPedidoItemRepositorio : IRepositorio<ITENSPEDIDO>
    {
        /// <summary>Itens do pedido sem item pai.</summary>
        IEnumerable<ITENSPEDIDO> SelecionarRaizPorPedido(int codigoPedido);
        /// <summary>Complementos do item (tipo de item 2).</summary>
        IEnumerable<ITENSPEDIDO> SelecionarComplementos(int codigoItem);
        /// <summary>Itens filhos do item que não são complementos.</summary>
        IEnumerable<ITENSPEDIDO> SelecionarFilhos(int codigoItem);
    }

    public interface IPagamentoRepositorio : IRepositorio<PAGAMENTOS>
    {
        /// <summary>
        /// Returns every payment row of the order, since one order can be paid by several methods.
        /// </summary>
        IEnumerable<PAGAMENTOS> SelecionarPorPedido(int codigoPedido);
    }

    public interface IProdutoRepositorio : IRepositorio<PRODUTOS> { }
    public interface IProdutoDetalheRepositorio : IRepositorio<PRODUTODETALHE> { }
    public interface IUnidadeComercializacaoRepositorio : IRepositorio<UNIDADECOMERCIALIZACAO> { }
    public interface IOperadoraCartaoRepositorio : IRepositorio<OPERADORACARTAO> { }
    public interface IFormaPagamentoRepositorio : IRepositorio<FORMASPAGAMENTO> { }
    public interface IFormaPagamentoPrazoRepositorio { }
    public interface IContatoRepositorio : IRepositorio<CONTATOS> { }
    public interface IClienteIntegracaoRepositorio : IRepositorio<CLIENTEINTEGRACAO> { }
    public interface IComboItemRepositorio { }
    public interface IComboItemOpcaoRepositorio { }
    public interface IWizardRepositorio : IRepositorio<WIZARD> { }
    public interface IWizardPerguntasRepositorio : IRepositorio<WIZARDPERGUNTAS> { }
    public interface IWizardOpcoesRepositorio : IRepositorio<WIZARDOPCOES> { }
}
