/*
 * Extension on ConsumerContext that runs raw SQL returning the distinct CODIGOPRODUTO values of
 * products with an active wizard, as a HashSet for quick membership checks.
 */
using System.Collections.Generic;

namespace CALVONO.Consumer.Data.Context
{
    public static class ConsumerContextWizardQueries
    {
        public static HashSet<int> ObterCodigosComWizardAtivo(this ConsumerContext db)
        {
            // A product qualifies when its detail, the detail-wizard link with STATUS 1, the
            // wizard and its question are all undeleted. The question also needs at least one
            // undeleted option that has no product detail or whose detail has a null DATAPAUSADO.
            // The LEFT JOIN keeps options without a product detail so they still satisfy EXISTS.
            var sql = @"
                SELECT DISTINCT pd.CODIGOPRODUTO
                FROM WIZARD w
                JOIN PRODUTODETALHEWIZARD pdw ON pdw.CODIGOPRODUTODETALHE = w.CODIGOPRODUTODETALHE
                JOIN PRODUTODETALHE pd ON pd.CODIGO = pdw.CODIGOPRODUTODETALHE
                JOIN WIZARDPERGUNTAS wp ON wp.CODIGO = w.CODIGOWIZARDPERGUNTA
                WHERE w.DATADELETE IS NULL
                  AND pd.DATADELETE IS NULL
                  AND pdw.STATUS = 1
                  AND pdw.DATADELETE IS NULL
                  AND wp.DATADELETE IS NULL
                  AND EXISTS (
                      SELECT 1 FROM WIZARDOPCOES wo
                      LEFT JOIN PRODUTODETALHE pd2 ON pd2.CODIGO = wo.CODIGOPRODUTODETALHE
                      WHERE wo.CODIGOWIZARDPERGUNTA = w.CODIGOWIZARDPERGUNTA
                        AND wo.DATADELETE IS NULL
                        AND (wo.CODIGOPRODUTODETALHE IS NULL OR pd2.DATAPAUSADO IS NULL)
                  )";

            return new HashSet<int>(db.Database.SqlQuery<int>(sql));
        }
    }
}
