/*
 * Builds commands over FILASINCRONIZACAO: a lookup of the next eligible queue entry from a
 * starting code, and a delete that empties the whole queue.
 */
using CALVONO.Common.Data.Command.Sql;
using Consumer.Abstractions.Data.Sql;

namespace Consumer.Services.Infra.RepositoriesCmd.Queries
{
    public static class FilaSincronizacaoQuery
    {
        /// <summary>
        /// Returns the smallest CODIGO at or above codAtual that has fewer than nroMaxTentativa
        /// attempts and no expiry or an expiry already past. For example, from 10, if row 10 is at
        /// the attempt limit and row 12 qualifies, the result is 12. With no match, min still
        /// returns one row, holding null.
        /// </summary>
        public static ISqlCmd CriarSelecaoEsteOuProximo(int codAtual, int nroMaxTentativa)
        {
            var result = new SqlCmd(@"
                select
                    min(CODIGO) as Codigo
                from FILASINCRONIZACAO
                where
                    CODIGO >= @Codigo and
                    NUMEROTENTATIVA < @NroMaxTentativa and
                    (
                        EXPIRAEM is null or
                        EXPIRAEM < current_timestamp
                    );");
            result.Parameters.Add(new SqlCmdParam("@Codigo", codAtual));
            result.Parameters.Add(new SqlCmdParam("@NroMaxTentativa", nroMaxTentativa));
            return result;
        }
        public static ISqlCmd CriarExclusaoTotal()
        {
            // Removes every row, with no filter.
            return new SqlCmd("delete from FILASINCRONIZACAO;");
        }
    }
}
