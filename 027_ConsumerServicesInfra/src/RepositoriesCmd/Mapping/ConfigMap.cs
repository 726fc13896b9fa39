/*
 * Builds the system configuration from one reader row, with an optional client code and the
 * database version.
 */
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using System.Data;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using System;

namespace Consumer.Services.Infra.RepositoriesCmd.Mapping
{
    public static class ConfigMap
    {
        public static SistemaConfig MapToSistemaConfig(IDataReader reader)
        {
            // Version.Parse throws when VERSAO is NULL or not a dotted version such as "3.2",
            // because a NULL converts to an empty string.
            return new SistemaConfig()
            {
                CodigoClienteGestor = reader["CODIGOCLIENTEGESTOR"].ToInt32OrNull(),
                VersaoBancoDados = Version.Parse(reader["VERSAO"].ToString())
            };
        }
    }
}
