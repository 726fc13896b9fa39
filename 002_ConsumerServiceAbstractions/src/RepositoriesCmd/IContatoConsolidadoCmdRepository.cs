using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.Services.Clientes.Models;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    /// <summary>
    /// Queries for merging customer records: candidates, one customer by code, and the merge log.
    /// </summary>
    public interface IContatoConsolidadoCmdRepository : IRepository
    {
        /// <summary>
        /// Pesquisar por clientes candidatos a unificação que estão com status de pendente e a porcentagem superior a informada
        /// </summary>
        /// <param name="nivelConfianca">Nivel de confiança a ser utilizado na unificação</param>
        IEnumerable<ClienteUnificacaoModel> PesquisarUnificacao(string nivelConfianca);

        /// <summary>
        /// Pesquisar por clientes candidatos a unificação, clientes com telefone ou documento com mais ocorrência que o mínimo também serão retornados
        /// </summary>
        IEnumerable<ClienteUnificacaoModel> PesquisarCandidatosUnificacao();

        /// <summary>
        /// Pesquisar clientes para unificação por codigo
        /// </summary>
        /// <param name="codigo">Código do Cliente</param>
        ClienteUnificacaoModel PesquisarPorCodigo(int codigo);

        /// <summary>
        /// Pesquisar o log de unificação do cliente
        /// </summary>
        /// <param name="param">Parametro de pesquisa</param>
        IEnumerable<ClienteUnificacadoLogModel> PesquisarLog(PesquisaClienteUnificacadoLogParam param);
    }
}
