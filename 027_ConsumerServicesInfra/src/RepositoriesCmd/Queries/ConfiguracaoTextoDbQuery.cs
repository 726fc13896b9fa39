/*
 * Builds a parameterized select of VALOR from CONFIGURACAOTEXTO for one PARAMETRO key, with the
 * same shape as the CONFIGURACAO lookup.
 */
using CALVONO.Common.Data.Command.Sql;
using Consumer.Abstractions.Data.Sql;

namespace Consumer.Services.Infra.RepositoriesCmd.Queries
{
    public static class ConfiguracaoTextoDbQuery
    {
        public static ISqlCmd SelecionarValor(string parametro)
        {
            var result = new SqlCmd(@"
                select
                    VALOR
                from CONFIGURACAOTEXTO
                where
                    PARAMETRO = @Parametro");
            // Binds the key to the @Parametro placeholder used in the where clause.
            result.Parameters.Add(new SqlCmdParam("@Parametro", parametro));
            return result;
        }
    }
}
