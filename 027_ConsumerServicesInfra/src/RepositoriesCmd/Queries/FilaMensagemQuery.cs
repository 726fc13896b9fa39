/*
 * Builds a per-queue summary over FILAMENSAGEM for one tag, optionally limited to a list of queue
 * names. For each NOME it reports the total, how many messages reached the retrieval limit, how
 * many have expired, and the first and last insertion times.
 */
using CALVONO.Common.Data.Command.Sql;
using CALVONO.Common.Data;
using Consumer.Abstractions.Data.Sql;
using System.Linq;

namespace Consumer.Services.Infra.RepositoriesCmd.Queries
{
    public static class FilaMensagemQuery
    {
        public static ISqlCmd CreateSelecionarResumos(string tag, string[] filas, int maxRetiradas)
        {
            string sql = string.Empty;

            FilterParameterResult<string> parametrosFiltro = new FilterParameterResult<string>();
            // When filas is null or empty, no NOME filter is added and all queues under the tag
            // are summarized.
            if (filas != null && filas.Any())
            {
                // GenerateInParameters returns both the placeholder text for the in list and the
                // name/value pairs behind it. The text is spliced into the query, and the values
                // are bound as parameters.
                parametrosFiltro = ListQueryFilterParameter.GenerateInParameters("Fila", filas.ToList());
                sql = " and NOME in (" + parametrosFiltro.Sql + ")";
            }
            // The limit test uses >=, so with maxRetiradas 3 a message retrieved 3 times already
            // counts in QtdRetiradaExcedente.
            ISqlCmd result = new SqlCmd(@"
                select
                    NOME as Nome, 
                    count(1) as Quantidade,
                    sum(iif(NUMERORETIRADA >= @MaxRetirada, 1, 0)) as QtdRetiradaExcedente,
                    sum(iif(EXPIRAEM < current_timestamp, 1, 0)) as QtdExpirada,
                    min(INSERIDAEM) as PrimeiraInsercao,
                    max(INSERIDAEM) as UltimaInsercao  
                from FILAMENSAGEM
                where
                    TAG = @Tag
                    " + sql + @"
                group by
                    NOME;");
            result.Parameters.Add(new SqlCmdParam("@Tag", tag));
            result.Parameters.Add(new SqlCmdParam("@MaxRetirada", maxRetiradas));

            // Binds each generated in-list placeholder so the names spliced into the text receive
            // their values.
            foreach (var item in parametrosFiltro?.Parameters)
            {
                result.Parameters.Add(new SqlCmdParam(item.Key, item.Value));
            }

            return result;
        }
    }
}
