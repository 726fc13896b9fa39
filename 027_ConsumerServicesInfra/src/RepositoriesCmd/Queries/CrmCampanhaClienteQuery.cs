using Consumer.Abstractions.Data.Sql;
using CALVONO.Common.Data.Command.Sql;

namespace Consumer.Services.Infra.RepositoriesCmd.Queries;

public static class CrmCampanhaClienteQuery
{
    /// <summary>
    /// Despite the name it only inserts; a second call for the same pair adds another row or fails
    /// on a unique constraint, depending on the table.
    /// </summary>
    public static ISqlCmd CriarOuAtualizar(int codCampanha, int codCliente)
    {
        var query = new SqlCmd(@"
insert into CRMCAMPANHACLIENTE
(CODIGOCRMCAMPANHA, CODIGOCLIENTE)
values 
(@CodigoCampanha, @CodigoCliente)");

        query.Parameters.Add(new SqlCmdParam("@CodigoCampanha", codCampanha));
        query.Parameters.Add(new SqlCmdParam("@CodigoCliente", codCliente));

        return query;
    }
}
