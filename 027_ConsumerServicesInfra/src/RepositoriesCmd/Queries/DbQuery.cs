namespace Consumer.Services.Infra.RepositoriesCmd.Queries;

using System.Data.Common;
using System.Text;
using Consumer.Abstractions.Data.Sql;
using Consumer.CommonObjects;
using Consumer.ServiceAbstractions.Services.PedidosOnline;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common.Data;
using CALVONO.Common.Data.Command;
using CALVONO.Common.Data.Command.Sql;

internal class DbQuery
{
  /// <summary>
  ///   Cria o filtro de selecao da data e hora atual do banco.
  /// </summary>
  /// <returns>O objeto dataHora retorna um datetime.</returns>
  public static SqlExecData<ISqlCmdParam> CreateSelecaoDataHora()
  {
    // rdb$database always has exactly one row, so this returns a single server timestamp.
    var sqlText = new StringBuilder();
    sqlText.Append("select ");
    sqlText.Append("  CURRENT_TIMESTAMP as DataHora ");
    sqlText.Append("from rdb$database; ");

    return new SqlExecData<ISqlCmdParam>(sqlText.ToString());
  }
}
