/*
 * Loggable contract that inserts, marks as read and deletes by int code, expires by string tag,
 * and lists by a short codEstacao.
 */
using Consumer.CommonObjects.Logging;
using Consumer.ServiceAbstractions.Services.Geral.NotificacaoModels;

using Consumer.CommonObjects.Responses;

namespace Consumer.ServiceAbstractions.Services.Geral
{

	public interface INotificacaoService : ILoggable
	{
		IExecutionResponse Inserir(NovaNotificacaoInfo dto);

		IExecutionResponse MarcarComoLida(int codNotificacao, LeituraNotificacaoParam param);

		IExecutionResponse Excluir(int codigo);

		IExecutionResponse ExpirarPorTag(string tag);

		ListResponse<NotificacaoInfo> Pesquisar(short codEstacao);
	}

}
