/*
 * Maps rows of server statement-monitoring columns into SqlStatement objects, and single-value
 * rows into the server time, server mode and version text. The statement, connection, transaction
 * and stat ids go through Helper.ToInt32 and the state through ToInt16. The timestamp alone is
 * checked for DBNull first, so TimeStamp keeps its initial value when that column is NULL.
 */
using System;
using System.Data;
using CALVONO.Common;
using Consumer.ServiceAbstractions.RepositoriesCmd.DbCmd;

namespace Consumer.Services.Infra.RepositoriesCmd.Mapping
{
    public static class DbMap
    {
        public static SqlStatement MapToSqlStatement(IDataReader reader)
        {
            var retorno = new SqlStatement()
            {
                ID = Helper.ToInt32(reader["MON$STATEMENT_ID"]),
                ConnectionID = Helper.ToInt32(reader["MON$ATTACHMENT_ID"]),
                TransactionID = Helper.ToInt32(reader["MON$TRANSACTION_ID"]),
                State = Helper.ToInt16(reader["MON$STATE"]),
                SqlText = reader["MON$SQL_TEXT"].ToString(),
                StatID = Helper.ToInt32(reader["MON$STAT_ID"])
            };

            if (reader["MON$TIMESTAMP"] != DBNull.Value)
            {
                retorno.TimeStamp = Helper.ToDateTime(reader["MON$TIMESTAMP"]);
            }

            return retorno;
        }

        public static DateTime MapToDataHora(IDataReader reader)
        {
            return Helper.ToDateTime(reader["DataHora"]);
        }

        public static String MapToServerMode(IDataReader reader)
        {
            return reader["ServerMode"].ToString();
        }

        /// <summary>
        /// This mapper is internal, unlike the others, so only code inside this assembly can call
        /// it.
        /// </summary>
        internal static string MapToVersaoServidor(IDataReader reader)
        {
            return reader["Version"].ToString();
        }
    }
}
