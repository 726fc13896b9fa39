/*
 * Builds a parameterized select of VALOR from CONFIGURACAO for one PARAMETRO key; the caller
 * executes it and deals with however many rows match.
 */
using CALVONO.Common.Data.Command.Sql;
using CALVONO.Common.Data.Command;
using Consumer.Abstractions.Data.Sql;

namespace Consumer.Services.Infra.RepositoriesCmd.Queries
{
    public static class ConfiguracaoDbQuery
    {
        public static ISqlCmd SelecionarValor(string parametro)
        {
            var result = new SqlCmd(@"
                select
                    VALOR
                from CONFIGURACAO
                where
                    PARAMETRO = @Parametro");
            // The name must match the @Parametro placeholder in the text for the value to bind.
            result.Parameters.Add(new SqlCmdParam("@Parametro", parametro));
            return result;
        }
    }
}
