/*
 * Reads the generation records of note XML files by exact file name or by file-name prefixes,
 * splitting long prefix lists into fixed-size query batches and mapping rows with NFXmlMap.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Consumer.Abstractions.Data.Sql;
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels;
using Consumer.Services.Infra.RepositoriesCmd.Queries;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;
using CALVONO.Common;

namespace Consumer.Services.Infra.RepositoriesCmd
{
    public class NFXmlCmdRepository : CmdRepositoryModel, INFXmlCmdRepository
    {
        /// <summary>
        /// Maximum number of prefixes placed in a single query.
        /// </summary>
        private const int TAMANHO_BLOCO = 40;

        public NFXmlCmdRepository(IDbConnection connection) : base(connection)
        { }

        public IEnumerable<NFXmlRegistroGeracao> ListarRegistroGeracaoPorPrefixo(IEnumerable<string> prefixosNomeArquivo)
        {
            var result = new List<NFXmlRegistroGeracao>();
            // Blank prefixes are dropped and duplicates removed before batching; a null or fully
            // blank input returns an empty list without any query.
            var prefixosValidos = prefixosNomeArquivo?.Where(p => !string.IsNullOrWhiteSpace(p)).Distinct().ToList();
            if (prefixosValidos == null || prefixosValidos.Count == 0)
            {
                return result;
            }

            // Prefixes are sent in slices of TAMANHO_BLOCO, e.g. 95 prefixes run three queries of
            // 40, 40 and 15, and results are appended in batch order with no de-duplication across
            // batches.
            for (var i = 0; i < prefixosValidos.Count; i += TAMANHO_BLOCO)
            {
                var bloco = prefixosValidos.Skip(i).Take(TAMANHO_BLOCO).ToList();
                var sqlCmd = NFXmlQuery.ListarRegistroGeracaoPorPrefixo(bloco);
                result.AddRange(ExecutarSelectInterno(sqlCmd, NFXmlMap.MapToRegistroGeracao));
            }
            return result;
        }

        public NFXmlRegistroGeracao SelecionarRegistroGeracao(string nomeArquivo)
        {
            // A blank file name returns null without querying, the same result as a name that
            // matches no row.
            if (string.IsNullOrWhiteSpace(nomeArquivo))
            {
                return null;
            }

            var sqlCmd = NFXmlQuery.SelecionarRegistroGeracao(nomeArquivo);
            return ExecutarSelectInterno(sqlCmd, NFXmlMap.MapToRegistroGeracao).FirstOrDefault();
        }
    }
}
