/*
 * Declares a loggable message queue contract in which messages are grouped by a tag and a queue
 * name, and single messages are addressed by a string id. Counting, existence checks, inserts and
 * bulk clearing take the tag first, with arrays of queue names for the multi-queue calls.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd.FilaMensagemCmd;
using Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels;

using Consumer.CommonObjects.Logging;

using Consumer.CommonObjects.Responses;

namespace Consumer.ServiceAbstractions.Services.Geral
{

	public interface IFilaMensagemService : ILoggable
	{
		ListResponse<MensagemInfo> Pesquisar(PesquisaPeriodoParam param);

		ListResponse<MensagemInfo> PesquisarFila(PesquisaFilaParam param);

		ListResponse<MensagemFila> ListarFila(ListagemFilaParam param);

		SingleResponse<MensagemInfo> SelecionarPrimeira(string tag);

		SingleResponse<bool?> VerificarExistencia(string tag, string nome);

		SingleResponse<int?> ContarExistencia(string tag, string nome);

		SingleResponse<int?> ContarMensagens(string tag, string[] filas, TiposExpiracao expiracao);

		IExecutionResponse InserirMensagem(NovaMensagemDto dto);

		IExecutionResponse InserirMensagem<T>(string tag, string nome, T elto);

		IExecutionResponse Excluir(string id, string origem);

		IExecutionResponse Reiniciar(string id);

		IExecutionResponse Expirar(string id, string observacao);

		IExecutionResponse LimparFila(string tag, string[] filas, bool somenteExpiradas);

		ListResponse<ResumoFila> SelecionarResumos(SelecaoResumoParam param);
	}

}
