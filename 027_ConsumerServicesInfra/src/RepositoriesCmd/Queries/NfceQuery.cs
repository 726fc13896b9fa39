/*
 * Builds an update that clears the consolidation data (CONSOLIDADOEM, CAMINHOXML, ARQUIVOCOPIADO)
 * on NFCE rows emitted at or after a given moment.
 */
using CALVONO.Common.Data.Command;
using FirebirdSql.Data.FirebirdClient;
using System;

namespace Consumer.Services.Infra.RepositoriesCmd.Queries
{
    public static class NfceQuery
    {
        public static SqlExecData<FbParameter> RemoverConsolidacao(DateTime emissaoApos)
        {
            // Only rows that still have CAMINHOXML are touched, and the >= comparison includes a
            // row emitted exactly at emissaoApos.
            string sql = @"
                update NFCE set 
                    CONSOLIDADOEM = null,
                    CAMINHOXML = null,
                    ARQUIVOCOPIADO = null
                where
                    DATAHORAEMISSAO >= @Emissao and
                    CAMINHOXML is not null";
            FbParameter afeAposParameter = new FbParameter("@Emissao", emissaoApos);

            return new SqlExecData<FbParameter>(sql)
            {
                Parameters = { afeAposParameter }
            };
        }
    }
}
