/*
 * Static mappers for the connect commands that turn the current row of an IDataReader into a value
 * by reading named columns, so the caller must advance the reader and the query must supply those
 * exact column aliases.
 */
using System;
using CALVONO.Common;
using Consumer.ServiceAbstractions.RepositoriesCmd.ConnectCmd;
using System.Data;

namespace Consumer.Services.Infra.RepositoriesCmd.Mapping
{
    public static class ConnectMap
    {
        public static String MapToDbID(IDataReader reader)
        {
            var retorno = reader["DatabaseId"].ToString();
            return retorno;
        }

        public static PendenciaSincronizacaoInfo MapToPendenciaSincronizacao(IDataReader reader)
        {
            var retorno = new PendenciaSincronizacaoInfo();
            retorno.Tabela = reader["Tabela"].ToString();
            retorno.QuantidadePendente = Helper.ToInt32(reader["QuantidadePendente"]);

            return retorno;
        }
    }
}
