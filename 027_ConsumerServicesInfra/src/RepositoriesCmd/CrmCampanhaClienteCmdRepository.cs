/*
 * Saves the link between a CRM campaign and a client through a create-or-update command, returning
 * the inherited update helper's result unchanged.
 */
using System.Data;
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.Services.Infra.RepositoriesCmd.Queries;

namespace Consumer.Services.Infra.RepositoriesCmd
{
    public class CrmCampanhaClienteCmdRepository : CmdRepositoryModel, ICrmCampanhaClienteCmdRepository
    {
        public CrmCampanhaClienteCmdRepository(IDbConnection connection) : base(connection) { }

        public int? SalvarCliente(int codCampanha, int codCliente)
        {
            var sqlCmd = CrmCampanhaClienteQuery.CriarOuAtualizar(codCampanha, codCliente);
            return this.ExecutarUpdateInterno(sqlCmd);
        }
    }
}
