/*
 * Maps a generated fiscal XML record from a reader row. The 44-character access key is taken from
 * the start of the file name when the name is long enough.
 */
using Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using System.Data;

namespace Consumer.Services.Infra.RepositoriesCmd.Mapping
{
    public static class NFXmlMap
    {
        const int TAMANHO_CHAVE_ACESSO = 44;

        public static NFXmlRegistroGeracao MapToRegistroGeracao(IDataReader reader)
        {
            string nomeArquivo = reader["NOMEARQUIVO"].ToString();

            var entidade = new NFXmlRegistroGeracao
            {
                Codigo = reader["CODIGO"].ToInt64OrNull().GetValueOrDefault(),
                NomeArquivo = nomeArquivo,
                NumeroTentativa = reader["NUMEROTENTATIVA"].ToInt16OrNull(),
                ProcessadoEm = reader["PROCESSADOEM"].ToDateTimeOrNull(),
            };

            // File names shorter than 44 characters leave ChaveAcesso unset; otherwise the first
            // 44 characters are taken as the key.
            if (nomeArquivo?.Length >= TAMANHO_CHAVE_ACESSO)
            {
                entidade.ChaveAcesso = nomeArquivo.Substring(0, TAMANHO_CHAVE_ACESSO);
            }

            return entidade;
        }
    }
}
