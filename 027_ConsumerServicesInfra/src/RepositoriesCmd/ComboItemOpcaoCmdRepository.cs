/*
 * Applies the ComboItemOpcaoQuery update command to a set of codes and returns how many rows it
 * changed.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Consumer.Services.Infra.RepositoriesCmd.Queries.ComboItemOpcaoQuery;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;

namespace Consumer.Services.Infra.RepositoriesCmd
{
    public class ComboItemOpcaoCmdRepository : CmdRepositoryModel, IComboItemOpcaoCmdRepository
    {
        public ComboItemOpcaoCmdRepository(IDbConnection connection) : base(connection) { }
        /// <summary>
        /// The codes are copied to an array before the command is built; a null result means the
        /// base class found the connection closed.
        /// </summary>
        public int? AtualizarEnvios(IEnumerable<int> codigos)
        {
            var sqlCmd = CriarAtualizarUltimoEnvio(codigos.ToArray());
            return ExecutarUpdateInterno(sqlCmd);
        }
    }
}
