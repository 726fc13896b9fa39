/*
 * Builds Firebird queries over system tables: running statements, the configured server mode and
 * the engine version.
 */
namespace Consumer.Services.Infra.RepositoriesCmd.Queries;

using System;
using System.Collections.Generic;
using System.Data.Common;
using Consumer.Abstractions.Data.Sql;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common.Data;
using CALVONO.Common.Data.Command;
using CALVONO.Common.Data.Command.Sql;

public static class FbDbQuery
{
  public static CommandQuery CreateSelecaoComandos()
  {
    var sqlText = @"
select
  r.MON$STATEMENT_ID, r.MON$ATTACHMENT_ID,
  r.MON$TRANSACTION_ID, r.MON$STATE,
  r.MON$TIMESTAMP, r.MON$SQL_TEXT,
  r.MON$STAT_ID
from MON$STATEMENTS r 
order by 
  r.MON$STATEMENT_ID ";

    // The r alias must match the prefix used in the SQL text.
    return new CommandQuery()
    {
      SqlText = sqlText,
      Aliases = new List<NameAlias>
      {
        new NameAlias("MON$STATEMENTS", "r"),
      },
    };
  }

  public static ISqlCmd ObterServerMode()
  {
    // FIRST 1 caps the result at one row; with no ServerMode entry, no row comes back.
    return new SqlCmd("SELECT FIRST 1 RDB$CONFIG_VALUE as ServerMode FROM RDB$CONFIG WHERE RDB$CONFIG_NAME = 'ServerMode';");
  }

  internal static ISqlCmd ObterVersaoServidor()
  {
    // rdb$database holds exactly one row, so this yields a single version value.
    return new SqlCmd("select rdb$get_context('SYSTEM', 'ENGINE_VERSION') as Version from rdb$database;");
  }
}
