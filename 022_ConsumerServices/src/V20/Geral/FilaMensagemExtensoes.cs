using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Crm.Filas;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels;
using Consumer.Services.PedidoOnline.Extensions;
using LegadoFila = Consumer.Services.FilaMensagem.FilaMensagemService;

namespace Consumer.Services.Extensoes
{
    /// <summary>
    /// Queue messages that follow a status change of an online order: the sync of the order with
    /// its platform and the chat-bot status message.
    /// </summary>
    public static class FilaMensagemExtensoes
    {
        /// <summary>
        /// Queues the status change for the online-order sync, under the same tag and name as
        /// the legacy service.
        /// </summary>
        public static IExecutionResponse ReportarEnvioPedidoOnline(this IFilaMensagemService self, int codigoPedido)
            => self.InserirMensagem(LegadoFila.TagPedidoOnline, TiposMudancaPedidoFila.Status.ToString(), new FilaPedidoOnlineMudanca(codigoPedido, TiposMudancaPedidoFila.Status));

        /// <summary>
        /// Queues the chat-bot message of the order's new status; the message name is the order code.
        /// </summary>
        public static IExecutionResponse InserirBotStatus(this IFilaMensagemService self, int codigoPedido, string status)
            => self.InserirMensagem(FilaMensagemBotExtensions.TagChatBot, codigoPedido.ToString(), new FilaPedidoStatus { CodigoPedido = codigoPedido, Status = status });
    }
}
