/*
 * Declares operations for unifying client records: searching candidates and groups, refreshing one
 * member by code, unifying a list and querying the unification log.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Clientes.Models;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Clientes
{
	public interface IClienteUnificacaoService
	{
		ListResponse<ClienteUnificacaoModel> Pesquisar(PesquisaClienteUnificacaoParam param);
		ListResponse<GrupoUnificacaoModel> PesquisarGrupos();
		SingleResponse<ClienteUnificacaoModel> AtualizarMembro(int codigo);
        /// <summary>
        /// Both user codes are nullable, so a unification can be requested without a logged-in or
        /// authorizing user code.
        /// </summary>
        IExecutionResponse UnificarPorLista(List<ClienteUnificacaoModel> lista, int? CodigoUsuarioLogado, int? CodigoUsuarioAutorizou);
        ListResponse<ClienteUnificacadoLogModel> PesquisarLog(PesquisaClienteUnificacadoLogParam param);
	}
}
