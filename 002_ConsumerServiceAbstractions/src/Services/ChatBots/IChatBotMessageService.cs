/*
 * Declares the chat bot contract. Three builders turn a confirmation, a status or a CRM campaign
 * input into a list response, so one input can yield several bot messages. One lookup returns data
 * for a customer code.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Crm.Filas;
using Consumer.ServiceAbstractions.Services.Crm.Diversos;
using Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels;

namespace Consumer.ServiceAbstractions.Services.ChatBots
{
    public enum FuncionalidadesChatBot { Completa = 0, Notificacoes = 1, Gpt = 2 };

    public interface IChatBotMessageService
    {
        ListResponse<MessageBotInfo> CriarMensagensConfirmacao(FilaPedidoConfirmacao mensagem);
        ListResponse<MessageBotInfo> CriarMensagensStatus(FilaPedidoStatus mensagem);
        ListResponse<MessageBotInfo> CriarMensagemCrmCampanha(InfoCrmMensagemCampanha mensagem);
      
        SingleResponse<DadosMensagem> RetornarDados(int codCliente);
    }
}
