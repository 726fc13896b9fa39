/*
 * Builds an UPDATE that marks the PRODUTODETALHE rows listed in codigos by setting ULTIMOENVIOEM
 * to the database's current timestamp.
 */
using Consumer.Abstractions.Data.Sql;
using CALVONO.Common.Data;
using CALVONO.Common.Data.Command.Sql;

namespace Consumer.Services.Infra.RepositoriesCmd.Queries
{
    public static class ProdutoDetalheQuery
    {
        public static ISqlCmd CriarAtualizarUltimoEnvio(int[] codigos)
        {
            var parametrosIn = ListQueryFilterParameter.GenerateInParameters<int>(nameof(CodigoJaCadastradoParam.Codigo), codigos);

            ISqlCmd cmd = new SqlCmd(@"
                update PRODUTODETALHE set
                    ULTIMOENVIOEM = current_timestamp
                where
                    CODIGO in (" + parametrosIn.Sql + ");");


            // The IN text only holds placeholder names, and the values reach the command through
            // this loop, one parameter per generated name.
            foreach (var param in parametrosIn.Parameters)
            {
                cmd.Parameters.Add(new SqlCmdParam(param.Key, param.Value));
            }

            return cmd;
        }
    }
}
