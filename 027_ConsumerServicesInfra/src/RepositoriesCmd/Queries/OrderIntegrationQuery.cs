namespace Consumer.Services.Infra.RepositoriesCmd.Queries;

using System.Data.Common;
using System.Text;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common.Data.Command;
using CALVONO.Common.Data.Command.Sql;

public static class OrderIntegrationQuery
{
  /// <summary>
  /// Obtem a informação do provider original a qual o pedido pertence
  /// </summary>
  /// <param name="codPedido">Código do pedido no Emporium</param>
  /// <returns>Objeto SqlCmd com a configuração para execução</returns>
  public static SqlExecData<Abstractions.Data.Sql.ISqlCmdParam> CreateSelecaoProviderInfoPedido(int codPedido)
  {
    // A local order with no integration link gives no row. One linked to more than one integration
    // gives one row per link.
    var sqlText = new StringBuilder();
    sqlText.Append("select ");
    sqlText.Append("  od.PROVIDERORIGIN as PROVIDERID ");
    sqlText.Append("from ORDERINTEGRATIONLOCALLINK oll ");
    sqlText.Append("inner join ORDERINTEGRATION od on od.ID = oll.ORDERINTEGRATIONID ");
    sqlText.Append("where ");
    sqlText.Append("  oll.LOCALORDERID = @CodPedido");

    var param = new SqlCmdParam("@CodPedido", codPedido);

    return new SqlExecData<Abstractions.Data.Sql.ISqlCmdParam>(sqlText.ToString())
    {
      Parameters = { param },
    };
  }
}
