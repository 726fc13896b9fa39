/*
 * Builds parameterized SQL commands for cash-register sessions. Two methods list a single
 * session's movements by session code: payments received, and manual operations. The third builds
 * a filtered history of sessions with per-type operation totals. Each method returns an ISqlCmd
 * whose text and parameters are built together. In the history query, each optional filter adds a
 * WHERE clause in one pass and its parameter in a second pass, so both passes must test the same
 * conditions.
 */
using Consumer.Abstractions.Data.Sql;
using Consumer.ServiceAbstractions.Services.Financas.CaixaModels;
using CALVONO.Common.Data;
using CALVONO.Common.Data.Command.Sql;
using System.Text;

namespace Consumer.Services.Infra.RepositoriesCmd.Queries
{
    public static class CaixaQuery
    {
        /// <summary>
        /// Lists every payment of session codCaixa, ordered by payment code. Deleted payments and
        /// payments of deleted orders are not excluded; their delete dates come back as
        /// DataDeletePagamento and DataDeletePedido for the caller to check. Only FormasPagamento
        /// is inner-joined, so the order, current account, contact and card operator may be null.
        /// Observacao becomes an empty string without a contact. FormaPagamentoComOperadora is the
        /// payment description alone, or the description, a space and the operator name when an
        /// operator exists.
        /// </summary>
        public static ISqlCmd CreateListagemMovimentacaoPagamentos(int codCaixa)
        {
            ISqlCmd cmd = new SqlCmd(@"SELECT DataPagamento AS DataHora, Pagamentos.DataDelete AS DataDeletePagamento, Pedidos.DataDelete AS DataDeletePedido, Valor AS Entrada, FormasPagamento.Descricao AS FormaPagamento, Pagamentos.CodigoPedido, FormasPagamento.Codigo AS CodigoFormaPagamento, Pedidos.Numero, Pedidos.NumeroMesa, COALESCE(Contatos.Nome, '') AS Observacao, FormasPagamento.Descricao || COALESCE(' ' || opcar.NOME, '') AS FormaPagamentoComOperadora FROM Pagamentos INNER JOIN FormasPagamento ON Pagamentos.CodigoFormaPagamento = FormasPagamento.Codigo LEFT JOIN Pedidos ON Pagamentos.CodigoPedido = Pedidos.Codigo LEFT JOIN ContaCorrente ON Pagamentos.CodigoContaCorrente = ContaCorrente.Codigo LEFT JOIN Contatos ON ContaCorrente.CodigoCliente = Contatos.Codigo LEFT JOIN OperadoraCartao opcar ON opcar.CODIGO = Pagamentos.OPERADORACARTAO WHERE Pagamentos.CodigoCaixa = @CodigoCaixa ORDER BY Pagamentos.Codigo");
            cmd.Parameters.Add(new SqlCmdParam("@CodigoCaixa", codCaixa));
            return cmd;
        }

        /// <summary>
        /// Lists the session's non-deleted manual operations in code order. Tipo S, A, E and D
        /// become readable labels, and any other code yields an empty Descricao.
        /// </summary>
        public static ISqlCmd CreateListagemMovimentacaoOperacoes(int codCaixa)
        {
            ISqlCmd cmd = new SqlCmd(@"SELECT DataOperacao AS DataHora, Tipo, CASE WHEN Tipo = 'S' THEN 'Saída - Sangria'      WHEN Tipo = 'A' THEN 'Entrada - Acréscimo'      WHEN Tipo = 'E' THEN 'Saída - Exclusão/Estorno'      WHEN Tipo = 'D' THEN 'Saída - Despesa' ELSE '' END AS Descricao, ValorEntrada AS Entrada, ValorSaida AS Saida, FormasPagamento.Descricao AS FormaPagamento, CaixaOperacao.Codigo AS CodigoCaixaOperacao, FormasPagamento.Codigo AS CodigoFormaPagamento, CaixaOperacao.Observacao FROM CaixaOperacao INNER JOIN FormasPagamento ON CaixaOperacao.CodigoFormaPagamento = FormasPagamento.Codigo WHERE CaixaOperacao.CodigoCaixa = @CodigoCaixa AND CaixaOperacao.DATADELETE IS NULL ORDER BY CaixaOperacao.Codigo");
            cmd.Parameters.Add(new SqlCmdParam("@CodigoCaixa", codCaixa));
            return cmd;
        }

        public static ISqlCmd CreateHistorico(CaixaHistoricoFiltroParam filtro)
        {
            // A Limite of 10 gives "SELECT FIRST 10 ", which keeps at most 10 rows. A Limite of 0
            // or less adds nothing, so all matching sessions are returned.
            string limitClause = filtro.Limite > 0 ? $"FIRST {filtro.Limite} " : "";

            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT " + limitClause);
            sql.AppendLine("  Caixa.Codigo,");
            sql.AppendLine("  Caixa.CodigoUsuario,");
            sql.AppendLine("  Caixa.DataAbertura,");
            sql.AppendLine("  Caixa.DataFechamento,");
            sql.AppendLine("  Caixa.SaldoInicial,");
            sql.AppendLine("  Caixa.SaldoFinal,");
            // When no informed closing balance was stored, the computed SaldoFinal is returned in
            // its place.
            sql.AppendLine("  COALESCE(Caixa.SaldoFinalInformado, Caixa.SaldoFinal) AS SaldoFinalInformado,");
            sql.AppendLine("  Caixa.Observacao,");
            sql.AppendLine("  Usuarios.Login,");
            sql.AppendLine("  Contatos.Nome,");
            // The CASE gives NULL for operations of other types, and SUM ignores NULL. COALESCE
            // turns a session with no matching operations into 0 rather than NULL. Type E
            // operations are not totalled in any column.
            sql.AppendLine("  COALESCE(SUM(CASE WHEN CaixaOperacao.Tipo = 'A' THEN CaixaOperacao.ValorEntrada ELSE NULL END), 0) AS EntradaAcrescimo,");
            sql.AppendLine("  COALESCE(SUM(CASE WHEN CaixaOperacao.Tipo = 'D' THEN CaixaOperacao.ValorSaida ELSE NULL END), 0) AS SaidaDespesa,");
            sql.AppendLine("  COALESCE(SUM(CASE WHEN CaixaOperacao.Tipo = 'S' THEN CaixaOperacao.ValorSaida ELSE NULL END), 0) AS SaidaSangria");
            sql.AppendLine("FROM Caixa");
            sql.AppendLine("LEFT JOIN Usuarios ON Usuarios.Codigo = Caixa.CodigoUsuario");
            sql.AppendLine("LEFT JOIN Contatos ON Contatos.Codigo = Usuarios.CodigoContato");
            // LEFT JOIN keeps sessions with no operations. Deleted operations are excluded in the
            // join condition so such sessions are still kept.
            sql.AppendLine("LEFT JOIN CaixaOperacao ON CaixaOperacao.CodigoCaixa = Caixa.Codigo AND CaixaOperacao.DATADELETE IS NULL");
            // Starting with an always-true condition lets each optional filter below be appended
            // as "AND ..." whichever filters are present.
            sql.AppendLine("WHERE 1=1");

            // A CodigoUsuario of 0 means no user filter.
            if (filtro.CodigoUsuario != 0)
            {
                sql.AppendLine("  AND Caixa.CodigoUsuario = @CodigoUsuario");
            }
            if (filtro.DataInicio.HasValue)
            {
                sql.AppendLine("  AND Caixa.DataAbertura >= @DataInicio");
            }
            if (filtro.DataFim.HasValue)
            {
                // The end bound is exclusive, so midnight of one day to midnight of the next
                // covers exactly that day.
                sql.AppendLine("  AND Caixa.DataAbertura < @DataFim");
            }

            // Every selected column that is not aggregated must appear here. Adding a column to
            // the SELECT list requires adding it to this list too.
            sql.AppendLine("GROUP BY");
            sql.AppendLine("  Caixa.Codigo, Caixa.CodigoUsuario, Caixa.DataAbertura, Caixa.DataFechamento,");
            sql.AppendLine("  Caixa.SaldoInicial, Caixa.SaldoFinal, Caixa.SaldoFinalInformado, Caixa.Observacao,");
            sql.AppendLine("  Usuarios.Login, Contatos.Nome");
            // Newest session codes come first, so a FIRST limit keeps the highest-coded sessions.
            sql.AppendLine("ORDER BY Caixa.Codigo DESC");

            ISqlCmd cmd = new SqlCmd(sql.ToString());

            // Parameters are added under the same conditions that appended their placeholders
            // above. Changing one condition without the other leaves a placeholder unbound or adds
            // an unused parameter.
            if (filtro.CodigoUsuario != 0)
            {
                cmd.Parameters.Add(new SqlCmdParam("@CodigoUsuario", filtro.CodigoUsuario));
            }
            if (filtro.DataInicio.HasValue)
            {
                cmd.Parameters.Add(new SqlCmdParam("@DataInicio", filtro.DataInicio.Value));
            }
            if (filtro.DataFim.HasValue)
            {
                cmd.Parameters.Add(new SqlCmdParam("@DataFim", filtro.DataFim.Value));
            }

            return cmd;
        }
    }
}
