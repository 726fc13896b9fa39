using System;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Crm.Filas;
using Consumer.ServiceAbstractions.Services.Geral;

namespace Consumer.Services.PedidoOnline.Extensions
{
    public static class FilaMensagemBotExtensions
    {
        public const string TagChatBot = "ChatBot";

        /// <summary>
        /// Queues the chat-bot confirmation of an online order just served; the message name is
        /// the platform's order id.
        /// </summary>
        public static IExecutionResponse InserirBotConfirmacao(this IFilaMensagemService self, int codigoPedido, Guid guidPedido)
            => self.InserirMensagem(TagChatBot, guidPedido.ToString(), new FilaPedidoConfirmacao { CodigoPedido = codigoPedido });
    }
}
