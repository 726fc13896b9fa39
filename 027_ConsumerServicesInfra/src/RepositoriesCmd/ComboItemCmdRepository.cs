/*
 * Updates the rows for the given codes through the ComboItemQuery command and reports the affected
 * count.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Consumer.Services.Infra.RepositoriesCmd.Queries.ComboItemQuery;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;

namespace Consumer.Services.Infra.RepositoriesCmd
{
    public class ComboItemCmdRepository : CmdRepositoryModel, IComboItemCmdRepository
    {
        public ComboItemCmdRepository(IDbConnection connection) : base(connection) { }
        /// <summary>
        /// codigos is enumerated once by ToArray; the result is the row count, or null if the
        /// connection could not be opened.
        /// </summary>
        public int? AtualizarEnvios(IEnumerable<int> codigos)
        {
            var sqlCmd = CriarAtualizarUltimoEnvio(codigos.ToArray());
            return ExecutarUpdateInterno(sqlCmd);
        }
    }
}
