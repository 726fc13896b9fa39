/*
 * Declares the contract for order print records: looking them up, creating them, authorizing them
 * and closing them out as processed or cancelled. The lookup and search members return Tasks,
 * while listing, creation, authorization and status changes are synchronous. A created record can
 * be marked either processed or cancelled.
 */
using Consumer.CommonObjects.Responses;
using System.Threading.Tasks;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoImpressaoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
namespace Consumer.ServiceAbstractions.Services.Pedidos
{
    public interface IPedidoImpressaoService
    {
        Task<SingleResponse<ImpressaoPedidoDto>> SelecionarAsync(int codImpressao);
        Task<ListResponse<ImpressaoPedidoModel>> PesquisarAsync(PesquisaPedidoParam param);
        /// <summary>
        /// qtd sets how many pending records to list.
        /// </summary>
        ListResponse<ImpressaoPedidoModel> ListarPendentes(int qtd);
        IExecutionResponse Criar(int codPedido, NovaImpressaoParam param);
        IExecutionResponse CriarCombinada(int codPedido, ImpressaoCombinadaParam param);
        IExecutionResponse Autorizar(int codPedido, TiposImpressao tipo);
        /// <summary>
        /// Like Autorizar, but narrowed to one sequence number within the order.
        /// </summary>
        IExecutionResponse AutorizarSequencia(int codPedido, int sequencia, TiposImpressao tipo);
        IExecutionResponse MarcarComoProcessado(int codImpressao);
        /// <summary>
        /// The observacao text records a note alongside the cancellation.
        /// </summary>
        IExecutionResponse MarcarComoCancelado(int codImpressao, string observacao);
    }
}
