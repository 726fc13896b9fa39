/*
 * Builds selects over NFXML that return the same four columns, either for file names starting with
 * any of several prefixes or for one exact file name.
 */
using CALVONO.Common.Data.Command.Sql;
using CALVONO.Common.Data.Command;
using Consumer.Abstractions.Data.Sql;
using System.Collections.Generic;
using System.Text;

namespace Consumer.Services.Infra.RepositoriesCmd.Queries
{
    internal class NFXmlQuery
    {
        /// <summary>
        /// Only ListarRegistroGeracaoPorPrefixo uses this constant; SelecionarRegistroGeracao
        /// spells the same columns inline.
        /// </summary>
        const string COLUNAS = "CODIGO, NOMEARQUIVO, NUMEROTENTATIVA, PROCESSADOEM";

        public static ISqlCmd ListarRegistroGeracaoPorPrefixo(IList<string> prefixos)
        {
            StringBuilder str = new StringBuilder();
            str.Append("select ").Append(COLUNAS).Append(" from NFXML where ");

            // The command starts with empty text so parameters can be added inside the loop; its
            // SqlText is assigned once the string is complete.
            ISqlCmd sqlRes = new SqlCmd(string.Empty);
            // Each prefix gets its own numbered placeholder joined by or. Two prefixes give
            // "NOMEARQUIVO starting with @Prefixo0 or NOMEARQUIVO starting with @Prefixo1". An
            // empty list leaves nothing between where and order by.
            for (int i = 0; i < prefixos.Count; i++)
            {
                string pName = string.Format("@Prefixo{0}", i);

                if (i > 0)
                {
                    str.Append(" or ");
                }

                str.Append("NOMEARQUIVO starting with ").Append(pName);

                sqlRes.Parameters.Add(new SqlCmdParam(pName, prefixos[i]));
            }

            str.Append(" order by CODIGO");
            sqlRes.SqlText = str.ToString();

            return sqlRes;
        }

        public static ISqlCmd SelecionarRegistroGeracao(string nomeArquivo)
        {
            ISqlCmd result = new SqlCmd(@"
                select
                    CODIGO, NOMEARQUIVO, NUMEROTENTATIVA, PROCESSADOEM
                from NFXML
                where
                    NOMEARQUIVO = @NomeArquivo");
            // Matches the whole file name exactly, unlike the prefix search above.
            result.Parameters.Add(new SqlCmdParam("@NomeArquivo", nomeArquivo));

            return result;
        }
    }
}
