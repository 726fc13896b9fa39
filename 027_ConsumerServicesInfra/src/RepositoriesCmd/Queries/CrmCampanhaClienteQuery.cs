using Consumer.Abstractions.Data.Sql;
using CALVONO.Common.Data.Command.Sql;

namespace Consumer.Services.Infra.RepositoriesCmd.Queries;

public static class CrmCampanhaClienteQuery
{
    /// <summary>
    /// Inserts the pair, or matches the row the pair already has, so a second call adds no row.
    /// </summary>
    public static ISqlCmd CriarOuAtualizar(int codCampanha, int codCliente)
    {
        var query = new SqlCmd(@"
update or insert into CRMCAMPANHACLIENTE
(CODIGOCRMCAMPANHA, CODIGOCLIENTE)
values 
(@CodigoCampanha, @CodigoCliente)
matching (CODIGOCRMCAMPANHA, CODIGOCLIENTE)");

        query.Parameters.Add(new SqlCmdParam("@CodigoCampanha", codCampanha));
        query.Parameters.Add(new SqlCmdParam("@CodigoCliente", codCliente));

        return query;
    }
}
