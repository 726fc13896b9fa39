/*
 * Maps CRM campaign query rows into campaign summaries, send and order totals, per-date conversion
 * figures and a code/name pair. Each method reads one row by column name and builds its result in
 * an object initializer. Unlike the consolidated mappers, no column here is checked for DBNull, so
 * what a NULL turns into depends wholly on the Helper conversions.
 */
using CALVONO.Common;
using ServiceAbstractions = Consumer.ServiceAbstractions;
using System;
using System.Collections.Generic;
using System.Data;

namespace Consumer.Services.Infra.RepositoriesCmd.Mapping
{
    public static class CrmMap
    {
        public static ServiceAbstractions.Services.Crm.Campanhas.ResumoCampanha MapToResumoCampanha(IDataReader reader)
        {
            // Total, Enviado and Enviar are read from three separate columns as given, and nothing
            // here checks that Enviado plus Enviar equals Total.
            var retorno = new ServiceAbstractions.Services.Crm.Campanhas.ResumoCampanha()
            {
                CodigoCampanha = Helper.ToInt32(reader["CODIGOCRMCAMPANHA"]),
                Total = Helper.ToInt32(reader["QtdTotal"]),
                Enviado = Helper.ToInt32(reader["QtdEnviado"]),
                Enviar = Helper.ToInt32(reader["QtdEnviar"])
            };

            return retorno;
        }

        public static ServiceAbstractions.RepositoriesCmd.CrmCmd.InfoCampanhaEnvio MapToCampanhaEnvio(IDataReader reader)
        {
            var retorno = new ServiceAbstractions.RepositoriesCmd.CrmCmd.InfoCampanhaEnvio()
            {
                NumeroCampanhas = Helper.ToInt32(reader["QtdCampanha"]),
                NumeroSegmentos = Helper.ToInt32(reader["QtdSegmento"]),
                NumeroClientes = Helper.ToInt32(reader["QtdCliente"])
            };

            return retorno;
        }

        public static ServiceAbstractions.RepositoriesCmd.CrmCmd.InfoCampanhaPedido MapToCampanhaPedido(IDataReader reader)
        {
            var retorno = new ServiceAbstractions.RepositoriesCmd.CrmCmd.InfoCampanhaPedido()
            {
                NumeroClientes = Helper.ToInt32(reader["QtdCliente"]),
                NumeroPedidos = Helper.ToInt32(reader["QtdPedido"]),
                SomaValorTotal = Helper.ToDecimal(reader["SomaValor"])
            };

            return retorno;
        }

        public static ServiceAbstractions.RepositoriesCmd.CrmCmd.InfoConversaoData MapToCampanhaData(IDataReader reader)
        {
            // Each row carries one DataEnvio with its client, send and order counts and its value
            // sum, so building a series over dates means calling this once per row.
            var retorno = new ServiceAbstractions.RepositoriesCmd.CrmCmd.InfoConversaoData()
            {
                DataEnvio = Helper.ToDateTime(reader["DataEnvio"]),
                NumeroClientes = Helper.ToInt32(reader["QtdCliente"]),
                NumeroEnvios = Helper.ToInt32(reader["QtdEnvio"]),
                NumeroPedidos = Helper.ToInt32(reader["QtdPedido"]),
                SomaValorTotal = Helper.ToDecimal(reader["SomaValor"]),
            };

            return retorno;
        }

        /// <summary>
        /// A lone KeyValuePair is returned, so a repeated Codigo coming from the query is not
        /// rejected at this point. Nome is read with ToString, which turns a DBNull into an empty
        /// string.
        /// </summary>
        public static KeyValuePair<int, String> MapToCampanhaKV(IDataReader reader)
        {
            int key = Helper.ToInt32(reader["Codigo"]);
            String value = reader["Nome"].ToString();

            var kv = new KeyValuePair<int, string>(key, value);
            return kv;
        }
    }

}
