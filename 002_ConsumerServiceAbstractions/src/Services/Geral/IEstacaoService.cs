/*
 * Lookup contract for records keyed by short codes, with listing, key-value pairs and a selection
 * of the current record.
 */
using Consumer.ServiceAbstractions.Services.Geral.EstacaoModels;

using Consumer.CommonObjects.Responses;

using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Geral
{

	public interface IEstacaoService
	{
		SingleResponse<EstacaoModel> Selecionar(short codigo);

		ListResponse<EstacaoModel> Listar();

		ListResponse<KeyValuePair<short, string>> ListarChaveValor();

		/// <summary>
		/// Takes a name and returns a nullable short code, so a null result is possible.
		/// </summary>
		SingleResponse<short?> SelecionarOuCadastrar(string nomeEstacao);

		SingleResponse<EstacaoModel> SelecionarAtual();
	}

}
