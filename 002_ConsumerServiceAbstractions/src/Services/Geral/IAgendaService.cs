/*
 * Declares a loggable service over two record levels: parents keyed by short codes and child days
 * keyed by int codes. Each level has select, save and status toggle calls, and ListarDias links
 * the two by the parent's short code.
 */
using Consumer.CommonObjects.Logging;
using Consumer.ServiceAbstractions.Services.Geral.AgendaModels;

using Consumer.CommonObjects.Responses;

using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Geral
{

	public interface IAgendaService : ILoggable
	{
		ListResponse<AgendaModel> Listar();

		ListResponse<KeyValuePair<short, string>> ListarChaveValor();

		ListResponse<AgendaModel> Pesquisar(PesquisaAgendaParam param);

		SingleResponse<AgendaDto> Selecionar(short codAgenda);

		SingleResponse<bool> Validar(AgendaDto dto);

		SingleResponse<short?> Salvar(AgendaDto dto);

		IExecutionResponse AlterarStatus(short codAgenda, bool ativo);

		/// <summary>
		/// The nullable bool result allows a third state besides true and false.
		/// </summary>
		SingleResponse<bool?> ValidarPeriodo(short codAgenda);

		ListResponse<AgendaDiaModel> ListarDias(short codAgenda);

		SingleResponse<AgendaDiaDto> SelecionarDia(int codAgendaDia);

		SingleResponse<int?> SalvarDia(AgendaDiaDto dto);

		IExecutionResponse AlterarStatusDia(int codAgendaDia, bool ativo);
	}

}
