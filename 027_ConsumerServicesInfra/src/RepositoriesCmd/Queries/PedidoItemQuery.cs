/*
 * Builds parameterized commands that total the items of one order, bound to its code through
 * @CodigoPedido.
 */
using System.Text;

namespace Consumer.Services.Infra.RepositoriesCmd.Queries
{
  using Consumer.Abstractions.Data.Sql;
  using CALVONO.Common.Data.Command.Sql;

  public static class PedidoItemQuery
  {
    public static ISqlCmd CreateSelecaoResumoItens(int codPedido)
    {
      var sql = new StringBuilder();

      sql.Append("select ");
      // count(CODIGO) counts every non-null item code, including deleted and child items, unlike
      // CreateSomarItensPrincipais.
      sql.Append("  count(CODIGO) as QUANTIDADE, ");
      // coalesce turns a null VALORTOTAL into 0, so a set of all-null values sums to 0. An order
      // with no items still gives a null sum.
      sql.Append("  sum(coalesce(VALORTOTAL, 0)) as SOMATOTAL ");
      sql.Append("from ITENSPEDIDO ");
      sql.Append("where ");
      sql.Append("  CODIGOPEDIDO = @CodigoPedido ");

      var cmd = new SqlCmd(sql.ToString());
      cmd.Parameters.Add(new SqlCmdParam("@CodigoPedido", codPedido));

      return cmd;
    }

    public static ISqlCmd CreateSomarItensPrincipais(int codPedido)
    {
      // Only items with no DATADELETE and no CODIGOPAI are summed, which leaves out deleted items
      // and items under a parent. Example: values 10, a child item of 4 and a deleted item of 6
      // give 10.
      var cmd = new SqlCmd(@"
select 
  sum(coalesce(VALORTOTAL, 0)) as SOMATOTAL 
from ITENSPEDIDO 
where 
  CODIGOPEDIDO = @CodigoPedido and
  DATADELETE is null and
  CODIGOPAI is null;");

      cmd.Parameters.Add(new SqlCmdParam("@CodigoPedido", codPedido));

      return cmd;
    }
  }
}
