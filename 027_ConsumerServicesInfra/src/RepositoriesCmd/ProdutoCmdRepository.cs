/*
 * Updates rows for a set of codes with the ProdutoQuery command and returns how many rows changed.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Consumer.Services.Infra.RepositoriesCmd.Queries.ProdutoQuery;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;

namespace Consumer.Services.Infra.RepositoriesCmd
{
    public class ProdutoCmdRepository : CmdRepositoryModel, IProdutoCmdRepository
    {
        public ProdutoCmdRepository(IDbConnection connection) : base(connection) { }
        /// <summary>
        /// The codes are enumerated once into an array; null comes back when the connection was not
        /// open.
        /// </summary>
        public int? AtualizarEnvios(IEnumerable<int> codigos)
        {
            var sqlCmd = CriarAtualizarUltimoEnvio(codigos.ToArray());
            return ExecutarUpdateInterno(sqlCmd);
        }
    }
}
