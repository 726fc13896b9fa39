/*
 * Runs reporting SQL against a Firebird database through the Entity Framework context in db, and
 * maps the result rows onto the Financeiro model types by column name. Most public methods bind an
 * inclusive date range as FbParameters, call Database.SqlQuery and return either a list or the
 * single row of an aggregate. Soft-deleted payments, orders and bills are excluded by testing
 * their DATADELETE columns for null, with the exact rule differing per query. GetRelatorioDREAsync
 * builds a month-by-month income statement instead. It inserts monthly stock figures into the DRE
 * table inside a transaction, fills rows through AtribuiValorMes and derives totals with
 * TotalizaLinha, which finds earlier rows by Ordem.
 */
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.CustomQueries.Financeiro.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using Consumer.Resources.App.Data;

namespace CALVONO.Consumer.Data.CustomQueries.Financeiro
{
    /// <summary>
    /// Keeps no state besides the context, so every call goes straight to the database; the two
    /// static SQL fragments at the end are spliced into queries that this class assembles.
    /// </summary>
    public class Queries
    {
        /// <summary>
        /// Every query runs on this context's Database. GetRelatorioDREAsync begins a transaction
        /// on it, and that transaction stays current for this context until it is committed or
        /// rolled back.
        /// </summary>
        private readonly ConsumerContext db;
        /// <summary>
        /// The context is stored as passed, and nothing is checked here; a null context only fails
        /// when a query method first touches db.
        /// </summary>
        public Queries(ConsumerContext consumerContext)
        {
            this.db = consumerContext;
        }

        /// <summary>
        /// Produces one row per date that combines money in and money out. The inner UNION ALL
        /// gives each payment a receivable value with a zero payable, and each bill a payable value
        /// with a zero receivable; the outer GROUP BY Data then sums both columns. For example, a
        /// payment of 100 and a bill of 40 on the same day yield one row with ValorReceber 100 and
        /// ValorPagar 40. Dates with neither produce no row at all.
        /// </summary>
        public List<FaturamentoCustosPeriodo> GetFaturamentoDespesasDiarios(DateTime dataInicial, DateTime dataFinal)
        {
            // Payments are dated by DataPagamento cast to date, so different times within one day
            // fall into the same group. A payment tied to an order counts only while that order
            // exists and is not deleted; a payment with no order always counts. The bill branch
            // keeps only bills whose DataPagamento lies in range and values each by ValorPago, or
            // by Valor when ValorPago is null.
            var query = @"select
                            Data,
                            COALESCE(sum(ValorReceber),0) as ValorReceber,
                            COALESCE(sum(ValorPagar),0) as ValorPagar
                          from
                          (
                            select
                              cast(pg.DataPagamento as date) as Data,
                              pg.Valor as ValorReceber,
                              0 as ValorPagar
                            from Pagamentos pg left join PEDIDOS on pg.CODIGOPEDIDO = PEDIDOS.CODIGO
                            where 
                            pg.DataPagamento BETWEEN @dataInicial AND @dataFinal and
                            pg.DataDelete is null and
                            (pg.CODIGOPEDIDO IS NULL OR (PEDIDOS.CODIGO IS NOT NULL AND PEDIDOS.DATADELETE IS NULL))
                            union all
                            select
                              coalesce(cp.DataPagamento, cp.DataVencimento) as Data,
                              0 as ValorReceber,
                              coalesce(cp.ValorPago, cp.Valor) as ValorPagar
                            from ContasPagar cp
                            WHERE 
                                cp.DataPagamento BETWEEN @dataInicial AND @dataFinal and
                                cp.DATADELETE is null
                          ) Resumo
                          group by
                            Data;";
            // Both bounds are inclusive because the SQL uses BETWEEN; when the column stores a
            // time of day, a dataFinal at midnight leaves out the rest of that day.
            var pDataInicial = new FbParameter("@dataInicial", dataInicial);
            var pDataFinal = new FbParameter("@dataFinal", dataFinal);
            // SqlQuery matches result columns to FaturamentoCustosPeriodo properties by name, and
            // ToList runs the query at once rather than on later enumeration.
            return db.Database.SqlQuery<FaturamentoCustosPeriodo>(query, pDataInicial, pDataFinal).ToList();
        }

        /// <summary>
        /// Sums the order total over orders closed in range and not deleted, where the order total
        /// is items plus service plus delivery minus discount. For example, items 50, service 5,
        /// delivery null and discount 3 give 52.
        /// </summary>
        public ValorUnico GetValorFaturamento(DateTime dataInicial, DateTime dataFinal)
        {
            // Each of the four parts is COALESCEd on its own, so one null column does not null the
            // whole order, and each order is cast to DECIMAL(16,4) before SUM. The outer COALESCE
            // returns 0 instead of null when no order matches.
            var query = @"SELECT                     
                COALESCE(SUM(CAST(COALESCE(p.VALORTOTALITENS,0) + COALESCE(p.TOTALSERVICO,0) + COALESCE(p.VALORENTREGA,0) - COALESCE(p.TOTALDESCONTO,0) as DECIMAL(16, 4))),0) as Valor
                FROM PEDIDOS p
                WHERE p.DATAFECHAMENTO BETWEEN @dataInicial AND @dataFinal AND p.DATADELETE IS NULL";
            var pDataInicial = new FbParameter("@dataInicial", dataInicial);
            var pDataFinal = new FbParameter("@dataFinal", dataFinal);
            // An aggregate without GROUP BY always yields exactly one row, so FirstOrDefault
            // returns that row rather than null.
            return db.Database.SqlQuery<ValorUnico>(query, pDataInicial, pDataFinal).FirstOrDefault();
        }

        /// <summary>
        /// Computes net receipts by credit date by taking each payment less its percentage fee,
        /// truncating that toward zero at two decimals, and then summing. For example, 100.00 at
        /// PERCENTUALTAXA 2.5 gives 97.50, and 10.00 at 3.33 gives 9.667, kept as 9.66. Because the
        /// truncation happens per payment, this total can differ by fractions of a cent per payment
        /// from gross minus GetValorTaxasOperadora. A payment whose PERCENTUALTAXA is null makes
        /// the whole expression null, and SUM skips it.
        /// </summary>
        public ValorUnico GetValorReceitasDataCredito(DateTime dataInicial, DateTime dataFinal)
        {
            // A payment linked to an order passes only if that order is not deleted, and a payment
            // with no order always passes. The LEFT JOIN keeps orderless payments, whose PEDIDOS
            // columns are then null.
            var query = @"SELECT 
                            COALESCE(SUM(TRUNC(CAST(PAGAMENTOS.VALOR - (PAGAMENTOS.VALOR * PAGAMENTOS.PERCENTUALTAXA / 100) AS DECIMAL(16, 4)),2)), 0) AS Valor
                            FROM PAGAMENTOS
                            LEFT JOIN PEDIDOS ON PEDIDOS.CODIGO = PAGAMENTOS.CODIGOPEDIDO                            
                            WHERE PAGAMENTOS.DATACREDITO BETWEEN @dataInicial AND @dataFinal
                            AND PAGAMENTOS.DATADELETE IS NULL
                            AND (PAGAMENTOS.CODIGOPEDIDO IS NULL OR (PAGAMENTOS.CODIGOPEDIDO IS NOT NULL AND PEDIDOS.DATADELETE IS NULL));";
            var pDataInicial = new FbParameter("@dataInicial", dataInicial);
            var pDataFinal = new FbParameter("@dataFinal", dataFinal);
            return db.Database.SqlQuery<ValorUnico>(query, pDataInicial, pDataFinal).FirstOrDefault();
        }

        /// <summary>
        /// Sums only the fee part of each payment, VALOR * PERCENTUALTAXA / 100, kept at four
        /// decimals without truncation; 100.00 at 2.5 contributes 2.5000. The credit-date window
        /// and the deleted-order filter are the same as in the net and gross methods, so the three
        /// figures cover the same payments.
        /// </summary>
        public ValorUnico GetValorTaxasOperadora(DateTime dataInicial, DateTime dataFinal)
        {
            var query = @"SELECT 
                            COALESCE(SUM(CAST(PAGAMENTOS.VALOR * PAGAMENTOS.PERCENTUALTAXA / 100 AS DECIMAL(16, 4))), 0) AS Valor
                            FROM PAGAMENTOS
                            LEFT JOIN PEDIDOS ON PEDIDOS.CODIGO = PAGAMENTOS.CODIGOPEDIDO                            
                            WHERE PAGAMENTOS.DATACREDITO BETWEEN @dataInicial AND @dataFinal
                            AND PAGAMENTOS.DATADELETE IS NULL
                            AND (PAGAMENTOS.CODIGOPEDIDO IS NULL OR (PAGAMENTOS.CODIGOPEDIDO IS NOT NULL AND PEDIDOS.DATADELETE IS NULL));";
            var pDataInicial = new FbParameter("@dataInicial", dataInicial);
            var pDataFinal = new FbParameter("@dataFinal", dataFinal);
            return db.Database.SqlQuery<ValorUnico>(query, pDataInicial, pDataFinal).FirstOrDefault();
        }

        /// <summary>
        /// Gross counterpart of the two methods above: sums VALOR itself over the same payments. It
        /// therefore also counts payments whose PERCENTUALTAXA is null, which the fee-based sums
        /// skip.
        /// </summary>
        public ValorUnico GetValorReceitasBrutas(DateTime dataInicial, DateTime dataFinal)
        {
            var query = @"SELECT 
                            COALESCE(SUM(CAST(PAGAMENTOS.VALOR AS DECIMAL(16, 4))), 0) AS Valor
                            FROM PAGAMENTOS
                            LEFT JOIN PEDIDOS ON PEDIDOS.CODIGO = PAGAMENTOS.CODIGOPEDIDO                            
                            WHERE PAGAMENTOS.DATACREDITO BETWEEN @dataInicial AND @dataFinal
                            AND PAGAMENTOS.DATADELETE IS NULL
                            AND (PAGAMENTOS.CODIGOPEDIDO IS NULL OR (PAGAMENTOS.CODIGOPEDIDO IS NOT NULL AND PEDIDOS.DATADELETE IS NULL));";
            var pDataInicial = new FbParameter("@dataInicial", dataInicial);
            var pDataFinal = new FbParameter("@dataFinal", dataFinal);
            return db.Database.SqlQuery<ValorUnico>(query, pDataInicial, pDataFinal).FirstOrDefault();
        }

        /// <summary>
        /// Values each bill paid in range by ValorPago, or by Valor when ValorPago is null. It can
        /// therefore exceed GetValorDespesasRealizadas, which sums ValorPago alone and adds nothing
        /// for a null ValorPago.
        /// </summary>
        [Obsolete("Este método deve ser descontinuado, use o método GetValorDespesasPrevistas e GetValorDespesasRealizadas.")]
        public ValorUnico GetValorDespesas(DateTime dataInicial, DateTime dataFinal)
        {
            string sql = @"SELECT COALESCE(SUM(COALESCE(CONTASPAGAR.VALORPAGO, CONTASPAGAR.VALOR)),0) AS VALOR
                            FROM CONTASPAGAR 
                            WHERE 
                                CONTASPAGAR.DATAPAGAMENTO BETWEEN @dataInicial AND @dataFinal and
                                CONTASPAGAR.DATADELETE is null;";
            var pDataInicial = new FbParameter("@dataInicial", dataInicial);
            var pDataFinal = new FbParameter("@dataFinal", dataFinal);
            return db.Database.SqlQuery<ValorUnico>(sql, pDataInicial, pDataFinal).FirstOrDefault();
        }

        /// <summary>
        /// Planned spending: bills due in range and not deleted, each valued at its face Valor
        /// whether paid or not; the result is 0 when none match.
        /// </summary>
        public ValorUnico GetValorDespesasPrevistas(DateTime dataInicial, DateTime dataFinal)
        {
            string sql = @"SELECT COALESCE(SUM(CONTASPAGAR.VALOR), 0) AS VALOR
                            FROM CONTASPAGAR 
                            WHERE 
                                CONTASPAGAR.DATAVENCIMENTO BETWEEN @dataInicial AND @dataFinal and
                                CONTASPAGAR.DATADELETE is null;";
            var pDataInicial = new FbParameter("@dataInicial", dataInicial);
            var pDataFinal = new FbParameter("@dataFinal", dataFinal);
            return db.Database.SqlQuery<ValorUnico>(sql, pDataInicial, pDataFinal).FirstOrDefault();
        }

        /// <summary>
        /// Actual spending: bills whose DataPagamento falls in range, summing ValorPago. A bill
        /// with a null DataPagamento never satisfies BETWEEN and so adds nothing.
        /// </summary>
        public ValorUnico GetValorDespesasRealizadas(DateTime dataInicial, DateTime dataFinal)
        {
            string sql = @"SELECT COALESCE(SUM(CONTASPAGAR.VALORPAGO), 0) AS VALOR
                            FROM CONTASPAGAR 
                            WHERE 
                                CONTASPAGAR.DATAPAGAMENTO BETWEEN @dataInicial AND @dataFinal and
                                CONTASPAGAR.DATADELETE is null;";
            var pDataInicial = new FbParameter("@dataInicial", dataInicial);
            var pDataFinal = new FbParameter("@dataFinal", dataFinal);
            return db.Database.SqlQuery<ValorUnico>(sql, pDataInicial, pDataFinal).FirstOrDefault();
        }

        /// <summary>
        /// Cost of goods for orders that received any payment dated in range, computed as quantity
        /// times PrecoCusto over the non-deleted items of non-deleted orders. The order's own dates
        /// play no part. An order paid in several instalments is counted once, because IN tests
        /// membership rather than joining once per payment. Such an order contributes its whole
        /// cost even when some of its payments fall outside the range.
        /// </summary>
        public ValorUnico GetValorCustoVendas(DateTime dataInicial, DateTime dataFinal)
        {
            // The subquery returns a null CODIGOPEDIDO for payments without an order, and IN never
            // matches null, so those payments add nothing here.
            var query = @"SELECT COALESCE(SUM(CAST(ITENSPEDIDO.Quantidade * ITENSPEDIDO.PrecoCusto AS DECIMAL(16, 4))), 0) AS Valor
                            FROM ITENSPEDIDO
                            INNER JOIN PEDIDOS ON PEDIDOS.CODIGO = ITENSPEDIDO.CODIGOPEDIDO AND (PEDIDOS.CODIGO IS NOT NULL AND PEDIDOS.DATADELETE IS NULL) 
                            WHERE ITENSPEDIDO.DATADELETE IS NULL AND ITENSPEDIDO.CODIGOPEDIDO IN (
                            SELECT DISTINCT PAGAMENTOS.CODIGOPEDIDO FROM PAGAMENTOS WHERE PAGAMENTOS.DATAPAGAMENTO BETWEEN @dataInicial AND @dataFinal
                            );";
            var pDataInicial = new FbParameter("@dataInicial", dataInicial);
            var pDataFinal = new FbParameter("@dataFinal", dataFinal);
            return db.Database.SqlQuery<ValorUnico>(query, pDataInicial, pDataFinal).FirstOrDefault();
        }

        /// <summary>
        /// Sums TOTALDESCONTO over non-deleted orders that have at least one payment dated in
        /// range, taking each order once however many payments it has. GetValoresServicos and
        /// GetValoresTaxaEntrega use the same order selection but sum other columns.
        /// </summary>
        public ValorUnico GetDescontosConcedidos(DateTime dataInicial, DateTime dataFinal)
        {
            // COALESCE wraps the SUM rather than the column, so orders with a null discount are
            // skipped by SUM, and the result is 0 only when nothing at all is summed.
            var query = @"SELECT COALESCE(SUM(CAST(PEDIDOS.TOTALDESCONTO AS DECIMAL(16, 4))), 0) AS Valor
                            FROM PEDIDOS 
                            WHERE PEDIDOS.DATADELETE IS NULL
                            AND PEDIDOS.CODIGO IN (
                            SELECT DISTINCT PAGAMENTOS.CODIGOPEDIDO FROM PAGAMENTOS WHERE PAGAMENTOS.DATAPAGAMENTO BETWEEN @dataInicial AND @dataFinal
                            );";
            var pDataInicial = new FbParameter("@dataInicial", dataInicial);
            var pDataFinal = new FbParameter("@dataFinal", dataFinal);
            return db.Database.SqlQuery<ValorUnico>(query, pDataInicial, pDataFinal).FirstOrDefault();
        }

        /// <summary>
        /// Uses the same order selection as GetDescontosConcedidos but sums TOTALSERVICO; orders
        /// with a null service total are skipped, and 0 comes back when none match.
        /// </summary>
        public ValorUnico GetValoresServicos(DateTime dataInicial, DateTime dataFinal)
        {
            var query = @"SELECT COALESCE(SUM(CAST(PEDIDOS.TOTALSERVICO AS DECIMAL(16, 4))), 0) AS Valor
                            FROM PEDIDOS 
                            WHERE PEDIDOS.DATADELETE IS NULL 
                            AND PEDIDOS.CODIGO IN (
                            SELECT DISTINCT PAGAMENTOS.CODIGOPEDIDO FROM PAGAMENTOS WHERE PAGAMENTOS.DATAPAGAMENTO BETWEEN @dataInicial AND @dataFinal
                            );";
            var pDataInicial = new FbParameter("@dataInicial", dataInicial);
            var pDataFinal = new FbParameter("@dataFinal", dataFinal);
            return db.Database.SqlQuery<ValorUnico>(query, pDataInicial, pDataFinal).FirstOrDefault();
        }

        /// <summary>
        /// Uses the same order selection again, summing VALORENTREGA; orders without a delivery fee
        /// either add 0 or are skipped as null.
        /// </summary>
        public ValorUnico GetValoresTaxaEntrega(DateTime dataInicial, DateTime dataFinal)
        {
            var query = @"SELECT COALESCE(SUM(CAST(PEDIDOS.VALORENTREGA AS DECIMAL(16, 4))), 0) AS Valor
                            FROM PEDIDOS 
                            WHERE PEDIDOS.DATADELETE IS NULL
                            AND PEDIDOS.CODIGO IN (
                            SELECT DISTINCT PAGAMENTOS.CODIGOPEDIDO FROM PAGAMENTOS WHERE PAGAMENTOS.DATAPAGAMENTO BETWEEN @dataInicial AND @dataFinal
                            );";
            var pDataInicial = new FbParameter("@dataInicial", dataInicial);
            var pDataFinal = new FbParameter("@dataFinal", dataFinal);
            return db.Database.SqlQuery<ValorUnico>(query, pDataInicial, pDataFinal).FirstOrDefault();
        }

        /// <summary>
        /// Groups payments by payment-method description, giving the total value and the number of
        /// distinct payments for each. The SQL is built in three pieces: a header that opens a
        /// derived table around ViewPagamento, a date condition that also closes that table, and
        /// the GROUP BY. ViewPagamento ends inside its WHERE clause, so each appended condition
        /// starts with and or AND and joins that clause.
        /// </summary>
        public List<FormaDePagamentoAgrupada> GetFormaPagamentoPedidos(DateTime dataInicial, DateTime dataFinal, OpcoesFiltroData tipoPeriodo = OpcoesFiltroData.DataRecebimento)
        {
            // Qtd counts distinct payment codes, so a method used by three payments reports 3 even
            // when all three belong to one order.
            var query = @"SELECT Descricao AS FormaPagamento, COALESCE(CAST(SUM(Valor) AS DECIMAL(16, 4)),0) AS Valor, COALESCE(COUNT(DISTINCT Codigo),0) AS Qtd
                            FROM (" + Queries.ViewPagamento;

            // Opening-date mode filters payments without an order by their own DATAPAGAMENTO, and
            // payments with an order by that order's DATAABERTURA, which ViewPagamento already
            // joins in. For example, an order opened on the last day of the range and paid the day
            // after is included here but not in the default mode. The first of the two closing
            // parentheses ends the OR group and the second ends the derived table.
            if (tipoPeriodo == OpcoesFiltroData.DataAberturaPedido)
            {
                query += @" and (
    (PAGAMENTOS.CODIGOPEDIDO is null and
    PAGAMENTOS.DATAPAGAMENTO >= @dataInicial and
    PAGAMENTOS.DATAPAGAMENTO <= @dataFinal) or
    (PAGAMENTOS.CODIGOPEDIDO is not null and
    PEDIDOS.DATAABERTURA >= @dataInicial and
    PEDIDOS.DATAABERTURA <= @dataFinal)
)) ";
            }
            else
            {
                // Default mode filters on the payment date, and its trailing parenthesis closes
                // the derived table opened in the header.
                query += @" AND DataPagamento BETWEEN @dataInicial AND @dataFinal)";
            }

            // GROUP BY is appended directly after the date condition, so each branch above must
            // end the derived table, with a parenthesis or a space last.
            query += @"GROUP BY FormaPagamento;";

            // The opening-date condition uses each parameter name twice, once in each branch of
            // its OR, while the default condition uses each name once.
            var pDataInicial = new FbParameter("@dataInicial", dataInicial);
            var pDataFinal = new FbParameter("@dataFinal", dataFinal);
            return db.Database.SqlQuery<FormaDePagamentoAgrupada>(query, pDataInicial, pDataFinal).ToList();
        }

        /// <summary>
        /// Lists cash sessions opened in range, newest code first, with the user's login and
        /// contact name. StatusCaixa is 'Aberto' while DataFechamento is null and 'Fechado' once it
        /// is set. The INNER JOINs drop a session whose user, or whose user's contact, has no row.
        /// TRIM removes the trailing space that the shorter literal can carry when the CASE result
        /// takes the longer literal's length.
        /// </summary>
        public List<HistoricoCaixa> GetHistoricoCaixa(DateTime dataInicial, DateTime dataFinal)
        {
            var query = @"SELECT
                            Caixa.Codigo, Caixa.CodigoUsuario, Caixa.DataAbertura, Caixa.DataFechamento, Caixa.SaldoInicial, Caixa.SaldoFinal, Caixa.Observacao, 
                            Usuarios.Login, Contatos.Nome, TRIM(CASE WHEN Caixa.DataFechamento IS NULL THEN 'Aberto' ELSE 'Fechado' END) AS StatusCaixa 
                            FROM Caixa 
                             INNER JOIN Usuarios ON Caixa.CodigoUsuario = Usuarios.Codigo 
                             INNER JOIN Contatos ON Usuarios.CodigoContato = Contatos.Codigo
                            WHERE 
	                            Caixa.DataAbertura BETWEEN @dataInicial AND @dataFinal
                            ORDER BY Caixa.Codigo DESC;";
            var pDataInicial = new FbParameter("@dataInicial", dataInicial);
            var pDataFinal = new FbParameter("@dataFinal", dataFinal);
            // Rows come back in the SQL's order, with the highest Caixa.Codigo first; the list is
            // not sorted again here.
            return db.Database.SqlQuery<HistoricoCaixa>(query, pDataInicial, pDataFinal).ToList();
        }

        /// <summary>
        /// Returns sessions that are still open and were opened more than 24 hours before
        /// CURRENT_TIMESTAMP, measured on the database server's clock rather than the
        /// application's. It takes no parameters.
        /// </summary>
        public List<HistoricoCaixa> GetCaixasAbertosMaisDe24h()
        {
            // The columns come straight from CAIXA, without the login, name and status columns
            // that GetHistoricoCaixa adds through its joins.
            var query = @"SELECT CAIXA.* FROM CAIXA
                            WHERE CAIXA.DATAFECHAMENTO IS NULL
                            AND DATEDIFF(HOUR FROM CAIXA.DATAABERTURA TO CURRENT_TIMESTAMP) > 24;";
            return db.Database.SqlQuery<HistoricoCaixa>(query).ToList();
        }

        /// <summary>
        /// Lists bills due in range, paid or not, with the latest due date first, along with the
        /// category description and supplier name. Money columns are null-coalesced to 0, a missing
        /// supplier gives an empty name, and STATUS is always an empty string here. The INNER JOIN
        /// on CATEGORIACONTAS drops any bill without a matching category.
        /// </summary>
        public List<ContasPagar> GetContasPagar(DateTime dataInicial, DateTime dataFinal)
        {
            var query = @"SELECT cp.CODIGO, cp.DESCRICAO, cp.DATAVENCIMENTO, COALESCE(cp.VALOR, 0) VALOR, '' AS STATUS, cp.DATAPAGAMENTO, COALESCE(cp.DESCONTOS, 0) DESCONTOS,  COALESCE(cp.JUROSMULTA, 0) JUROSMULTA, COALESCE(cp.VALORPAGO, 0) VALORPAGO, cp.PARCELA, cp.TOTALPARCELAS, 
                                c.DESCRICAO AS DESCRICAOCATEGORIA, COALESCE(f.NOME, '') AS NOMEFORNECEDOR
                            FROM CONTASPAGAR cp 
	                        INNER JOIN CATEGORIACONTAS c ON cp.CODIGOCATEGORIACONTAS = c.CODIGO
                            LEFT JOIN FORNECEDORES f ON cp.CODIGOFORNECEDOR = f.CODIGO 
                            WHERE 
	                            cp.DATAVENCIMENTO BETWEEN @dataInicial AND @dataFinal and
                                cp.DATADELETE is null
                            ORDER BY cp.DATAVENCIMENTO DESC;";

            var pDataInicial = new FbParameter("@dataInicial", dataInicial);
            var pDataFinal = new FbParameter("@dataFinal", dataFinal);
            return db.Database.SqlQuery<ContasPagar>(query, pDataInicial, pDataFinal).ToList();
        }
        /// <summary>
        /// Same columns and joins as GetContasPagar, but selects by DATAPAGAMENTO, so only bills
        /// paid in range appear; rows are still ordered by due date, latest first.
        /// </summary>
        public List<ContasPagar> GetContasPagas(DateTime dataInicial, DateTime dataFinal)
        {
            var query = @"SELECT cp.CODIGO, cp.DESCRICAO, cp.DATAVENCIMENTO, COALESCE(cp.VALOR, 0) VALOR, '' AS STATUS, cp.DATAPAGAMENTO, COALESCE(cp.DESCONTOS, 0) DESCONTOS,  COALESCE(cp.JUROSMULTA, 0) JUROSMULTA, COALESCE(cp.VALORPAGO, 0) VALORPAGO, cp.PARCELA, cp.TOTALPARCELAS, 
                            c.DESCRICAO AS DESCRICAOCATEGORIA, COALESCE(f.NOME, '') AS NOMEFORNECEDOR
                        FROM CONTASPAGAR cp 
	                    INNER JOIN CATEGORIACONTAS c ON cp.CODIGOCATEGORIACONTAS = c.CODIGO
                        LEFT JOIN FORNECEDORES f ON cp.CODIGOFORNECEDOR = f.CODIGO 
                        WHERE 
	                        cp.DATAPAGAMENTO BETWEEN @dataInicial AND @dataFinal and
                            cp.DATADELETE is null
                        ORDER BY cp.DATAVENCIMENTO DESC;";
            var pDataInicial = new FbParameter("@dataInicial", dataInicial);
            var pDataFinal = new FbParameter("@dataFinal", dataFinal);
            return db.Database.SqlQuery<ContasPagar>(query, pDataInicial, pDataFinal).ToList();
        }

        /// <summary>
        /// Per-order version of GetValorFaturamento, using the same closing-date filter and the
        /// same items plus service plus delivery minus discount formula. Summing Valor over this
        /// list gives that method's total.
        /// </summary>
        public List<Faturamento> GetFaturamento(DateTime dataInicial, DateTime dataFinal)
        {
            const string query = @"SELECT          
                p.CODIGO AS CODIGOPEDIDO, p.DATAABERTURA, p.DATAFECHAMENTO,
                CAST(COALESCE(p.VALORTOTALITENS, 0) + COALESCE(p.TOTALSERVICO, 0) + COALESCE(p.VALORENTREGA, 0) - COALESCE(p.TOTALDESCONTO, 0) as DECIMAL(16, 4)) as Valor
                FROM PEDIDOS p
                WHERE p.DATAFECHAMENTO BETWEEN @dataInicial AND @dataFinal AND p.DATADELETE IS NULL";
            var pDataInicial = new FbParameter("@dataInicial", dataInicial);
            var pDataFinal = new FbParameter("@dataFinal", dataFinal);
            return db.Database.SqlQuery<Faturamento>(query, pDataInicial, pDataFinal).ToList();
        }

        /// <summary>
        /// Chooses which pair of dates to use. When dataInicialCredito is given, the credit pair is
        /// passed on and the payment pair is ignored; otherwise the payment pair is used. In both
        /// cases the filtered column comes from tipoPeriodo, not from the pair chosen. So a credit
        /// range passed with the default DataAberturaPedido is applied to order opening dates.
        /// </summary>
        public List<ContasReceber> GetContasReceber(DateTime? dataInicialPgto, DateTime? dataFinalPgto, DateTime? dataInicialCredito, DateTime? dataFinalCredito, bool esconderPedidosExcluidos = false, OpcoesFiltroData tipoPeriodo = OpcoesFiltroData.DataAberturaPedido)
        {
            // Only dataInicialCredito is tested, so a credit range given with just
            // dataFinalCredito falls through to the payment dates.
            if (dataInicialCredito != null)
                return GetContasReceber(dataInicialCredito, dataFinalCredito, tipoPeriodo, esconderPedidosExcluidos);
            else
                return GetContasReceber(dataInicialPgto, dataFinalPgto, tipoPeriodo, esconderPedidosExcluidos);
        }

        /// <summary>
        /// Lists active payments with their method, category, card operator, net value, order data,
        /// latest NFCE note and POS, filtered on the date column chosen by FiltrarPor. The SQL is
        /// assembled in this order: the fixed SELECT and joins, the NFCE and operator joins, the
        /// WHERE opening, the optional deleted-order filter, the date condition, and finally ORDER
        /// BY on the chosen column. Outside DataAberturaPedido mode, a null date simply leaves its
        /// bound out.
        /// </summary>
        public List<ContasReceber> GetContasReceber(DateTime? dataInicial, DateTime? dataFinal, OpcoesFiltroData FiltrarPor, bool esconderPedidosExcluidos = false)
        {
            // ValorLiquido uses the same truncated net as GetValorReceitasDataCredito, and
            // TOTALPAGAR the same order total as GetValorFaturamento, repeated on each payment of
            // the order. The INNER JOINs on CATEGORIACONTAS and FormasPagamento drop payments that
            // lack either.
            var query = @"SELECT Pagamentos.CODIGO AS Codigo,
	PAGAMENTOS.CODIGOFORMAPAGAMENTO AS CodigoFormaPagamento,
    PAGAMENTOS.CODIGOCATEGORIACONTAS AS CodigoCategoriaContas,
    PAGAMENTOS.CODIGOPEDIDO AS CodigoPedido,
    PAGAMENTOS.CODIGOCONTACORRENTE AS CodigoContaCorrente,
    PAGAMENTOS.OBSERVACAO AS Observacao,    
      FormasPagamento.Descricao AS DescricaoFormaPagamento,
      CATEGORIACONTAS.DESCRICAO AS DescricaoCategoriaContas,
      coalesce(OperadoraCartao.Nome, '') AS DescricaoOperadoraCartao,
      PAGAMENTOS.VALOR AS Valor,
      PAGAMENTOS.DATAPAGAMENTO AS DataPagamento,
      PAGAMENTOS.DATACREDITO AS DataCredito,
    PAGAMENTOS.PERCENTUALTAXA AS PercentualTaxa,
    TRUNC(CAST((PAGAMENTOS.VALOR - (PAGAMENTOS.VALOR * PAGAMENTOS.PERCENTUALTAXA / 100)) AS DECIMAL(16, 4)),2) AS ValorLiquido,
    PEDIDOS.DATADELETE AS DataDeletePedido,
    PAGAMENTOS.CODIGOCAIXA AS CodigoCaixa,
    NFCE.DATAHORAEMISSAO AS NFDATAHORAEMISSAO,
    NFCE.SERIE AS NFSERIE,
    NFCE.NUMERO AS NFNUMERO,
    PEDIDOS.DATAABERTURA,
    CAST((coalesce(PEDIDOS.VALORTOTALITENS, 0) + coalesce(PEDIDOS.TOTALSERVICO, 0) + coalesce(PEDIDOS.VALORENTREGA, 0) - coalesce(PEDIDOS.TOTALDESCONTO, 0)) AS DECIMAL(16, 4)) TOTALPAGAR,
    PEDIDOORIGEM.DESCRICAO AS OrigemPedido,
    POS.NOME AS DescricaoPos

 FROM Pagamentos
 	  INNER JOIN CATEGORIACONTAS ON CATEGORIACONTAS.CODIGO = PAGAMENTOS.CodigoCategoriaContas
      INNER JOIN FormasPagamento ON Pagamentos.CodigoFormaPagamento = FormasPagamento.Codigo
      LEFT JOIN PEDIDOS ON PAGAMENTOS.CODIGOPEDIDO = PEDIDOS.CODIGO 
      LEFT JOIN PEDIDOORIGEM ON PEDIDOORIGEM.CODIGO = PEDIDOS.CODIGOPEDIDOORIGEM 
      LEFT JOIN POS ON PAGAMENTOS.CODIGOPOS = POS.CODIGO ";

            // Joins at most one NFCE per order, the one with the highest CODIGO, so an order with
            // several notes still yields one row per payment. For a payment without an order
            // PEDIDOS.CODIGO is null, the subquery finds nothing, and no note is joined.
            query += @" LEFT JOIN NFCE ON NFCE.CODIGO = (SELECT MAX(innerNFCE.CODIGO) FROM NFCE AS innerNFCE WHERE INNERNFCE.PEDIDO = PEDIDOS.CODIGO) ";
            // Deleted payments are always left out. Payments of deleted orders stay unless
            // esconderPedidosExcluidos is set, and for those rows DataDeletePedido carries the
            // order's deletion date.
            query += @" LEFT JOIN OperadoraCartao ON Pagamentos.OperadoraCartao = OperadoraCartao.Codigo
WHERE 
    PAGAMENTOS.DATADELETE IS NULL ";

            // Payments with no order still pass this filter, because the LEFT JOIN leaves
            // PEDIDOS.DATADELETE null for them.
            if (esconderPedidosExcluidos)
            {
                query += @" AND PEDIDOS.DATADELETE IS NULL ";
            }

            // Also used as the ORDER BY column. The DataAberturaPedido branch replaces it before
            // writing its own condition, and the other branch maps each remaining option to its
            // column.
            string whereDataPagamento = "PAGAMENTOS.DATAPAGAMENTO";
            // Mixed filter, as in GetFormaPagamentoPedidos: payments without an order are tested
            // on their DATAPAGAMENTO, and the others on their order's DATAABERTURA. In this mode
            // both bounds are always written into the SQL.
            if (FiltrarPor == OpcoesFiltroData.DataAberturaPedido)
            {
                whereDataPagamento = "PEDIDOS.DATAABERTURA";
                query += @" and (
    (PAGAMENTOS.CODIGOPEDIDO is null and
    PAGAMENTOS.DATAPAGAMENTO >= @dataInicialPgto and
    PAGAMENTOS.DATAPAGAMENTO <= @dataFinalPgto) or
    (PAGAMENTOS.CODIGOPEDIDO is not null and
    PEDIDOS.DATAABERTURA >= @dataInicialPgto and
    PEDIDOS.DATAABERTURA <= @dataFinalPgto)
) ";
            }
            else
            {
                // Any option other than the ones handled keeps PAGAMENTOS.DATAPAGAMENTO.
                // DataEmissaoNota filters on the latest note's emission time, so once either bound
                // is set, payments whose order has no NFCE drop out.
                if (FiltrarPor == OpcoesFiltroData.DataRecebimento)
                    whereDataPagamento = "PAGAMENTOS.DATAPAGAMENTO";
                else if (FiltrarPor == OpcoesFiltroData.DataCredito)
                    whereDataPagamento = "PAGAMENTOS.DATACREDITO";
                else if (FiltrarPor == OpcoesFiltroData.DataEmissaoNota)
                    whereDataPagamento = "NFCE.DATAHORAEMISSAO";

                // Each bound is appended only when given. A null dataInicial with a dataFinal
                // lists everything up to dataFinal, and two nulls list every active payment.
                if (dataInicial != null)
                    query += $" AND {whereDataPagamento} >= @dataInicialPgto";

                if (dataFinal != null)
                    query += $" AND {whereDataPagamento} <= @dataFinalPgto";
            }

            // Sorts on the same column that was filtered, latest first; with DataAberturaPedido
            // that is the order opening date, which is null for payments without an order.
            query += $" ORDER BY {whereDataPagamento} DESC;";

            // Both parameters are always passed, even when a bound was left out of the SQL text
            // and its value is null.
            var pDataInicial = new FbParameter("@dataInicialPgto", dataInicial);
            var pDataFinal = new FbParameter("@dataFinalPgto", dataFinal);
            return db.Database.SqlQuery<ContasReceber>(query, pDataInicial, pDataFinal).ToList();
        }

        /// <summary>
        /// Merges two kinds of receipt into one list ordered by date. Order payments become one row
        /// per order, with its total due and the amount received in range. ContaCorrente entries
        /// linked to a payment form the second kind. Columns a branch lacks are NULL, and ORIGEM
        /// labels each row 'Pedidos' or 'Fiado'.
        /// </summary>
        public List<Recebimentos> GetRecebimentos(DateTime dataInicial, DateTime dataFinal)
        {
            // ViewFaturamento yields one row per payment of each order, so grouping by the order's
            // columns sums Valor into RECEBIDO and keeps the latest DataPagamento. Only payments
            // dated in range are summed, so an order partly paid before the range shows RECEBIDO
            // below TOTALPAGAR. NOMECLIENTE prefers the contact, then the delivery name. The Fiado
            // branch multiplies DEBITO by -1, so a DEBITO of 25 shows as -25.
            string query = @"SELECT    ORIGEM, CODIGO, DATAPAGAMENTO, NOMECOLABORADOR, VALORTOTALITENS, TOTALSERVICO, VALORENTREGA, NUMERO, TOTALDESCONTO, TOTALPAGAR, RECEBIDO, NOMECLIENTE, TIPO, CODIGOCONTACORRENTE FROM (
    SELECT
        'Pedidos' AS ORIGEM, f.CODIGO, MAX(DataPagamento) DATAPAGAMENTO, vwP.ATENDENTES AS NOMECOLABORADOR, f.VALORTOTALITENS, f.TOTALSERVICO, f.VALORENTREGA, f.NUMERO, f.TOTALDESCONTO,
        COALESCE(CAST((COALESCE(f.ValorTotalItens,0) + COALESCE(f.TotalServico,0) + COALESCE(f.ValorEntrega,0) - COALESCE(f.TotalDesconto,0)) AS DECIMAL(16, 4)),0) TOTALPAGAR,
        COALESCE(CAST(SUM(f.Valor) AS DECIMAL(16, 4)),0) RECEBIDO,
        CASE 
           WHEN c.Nome IS NOT NULL THEN c.Nome 
            WHEN d.Nome IS NOT NULL THEN d.Nome 
            ELSE 'Nao informado' 
         END AS NOMECLIENTE,
        CASE 
           WHEN f.Numero = -2 THEN 'Caixa'
           WHEN f.Numero = -1 THEN 'Balcao'
           WHEN f.Numero = 0  THEN 'Delivery'
           ELSE 'Mesa/Comanda'
        END AS TIPO, NULL AS CODIGOCONTACORRENTE
    FROM (" + ViewFaturamento + @") AS f
    LEFT JOIN Contatos AS c ON f.CodigoContatoCliente = c.Codigo
    LEFT JOIN Delivery AS d ON f.Codigo = d.CodigoPedido
    LEFT JOIN VWPEDIDOS vwP ON vwP.CODIGO = f.CODIGO
    WHERE 
        DataPagamento BETWEEN @dataInicial AND @dataFinal
    GROUP BY 
        ORIGEM, CODIGO, NOMECOLABORADOR, VALORTOTALITENS, TOTALSERVICO, VALORENTREGA, NUMERO, TOTALDESCONTO, NOMECLIENTE, TIPO, CODIGOCONTACORRENTE
    UNION ALL
    SELECT 
         'Fiado' AS ORIGEM, NULL AS CODIGO, DATAHORA AS DATAPAGAMENTO, ccxu.NOME AS NOMECOLABORADOR, 
         NULL AS VALORTOTALITENS, NULL AS TOTALSERVICO, NULL AS VALORENTREGA, NULL AS NUMERO, NULL AS TOTALDESCONTO, NULL AS TOTALPAGAR, 
         CAST(DEBITO * -1 AS DECIMAL(16, 4)) RECEBIDO, 
         c.NOME AS NOMECLIENTE,NULL AS TIPO, cc.CODIGO CODIGOCONTACORRENTE
     FROM ContaCorrente cc 
    INNER JOIN Pagamentos p ON cc.CODIGOPAGAMENTO = p.CODIGO 
    INNER JOIN Contatos c ON cc.CODIGOCLIENTE = c.CODIGO 
    LEFT JOIN Caixa cx ON p.CODIGOCAIXA = cx.CODIGO 
    LEFT JOIN Usuarios u ON cx.CODIGOUSUARIO = u.CODIGO 
    LEFT JOIN Contatos ccxu ON u.CODIGOCONTATO = ccxu.CODIGO
   WHERE 
        DATAHORA BETWEEN @dataInicial AND @dataFinal ) AS tmp WHERE 1=1 
 ORDER BY DATAPAGAMENTO;";
            // Each parameter is used twice, once in the order branch's WHERE and once in the
            // ContaCorrente branch's.
            var pDataInicial = new FbParameter("@dataInicial", dataInicial);
            var pDataFinal = new FbParameter("@dataFinal", dataFinal);
            return db.Database.SqlQuery<Recebimentos>(query, pDataInicial, pDataFinal).ToList();
        }

        /// <summary>
        /// Lists each contact that has at least one ContaCorrente entry, once each, ordered by
        /// name; the GROUP BY collapses the join's one row per entry into one row per contact.
        /// Porcentagem is always 0 and Situacao always empty here.
        /// </summary>
        public List<Fiados> GetFiados()
        {
            var query = @"SELECT Contatos.Codigo, Nome, FonePrincipal, LimiteCreditoContaCorrente, SaldoAtualContaCorrente, 0 AS Porcentagem, '' AS Situacao
                            FROM Contatos INNER JOIN ContaCorrente ON Contatos.Codigo=ContaCorrente.CodigoCliente
                            GROUP BY Contatos.Codigo, Nome, FonePrincipal, LimiteCreditoContaCorrente, SaldoAtualContaCorrente ORDER BY Nome";
            // Takes no range, so every contact with an entry is returned, however old that entry
            // is.
            return db.Database.SqlQuery<Fiados>(query).ToList();
        }
        /// <summary>
        /// Unpaid, non-deleted bills due exactly on the database server's CURRENT_DATE, with only
        /// code, description and value selected.
        /// </summary>
        public List<ContasPagar> GetContasPagarDia()
        {
            var query = @"SELECT 
            CONTASPAGAR.CODIGO AS Codigo,
            CONTASPAGAR.DESCRICAO AS Descricao,
            CONTASPAGAR.VALOR AS Valor
        FROM CONTASPAGAR
        WHERE 
            CONTASPAGAR.DATAVENCIMENTO = CURRENT_DATE AND 
            CONTASPAGAR.DATAPAGAMENTO IS NULL and
            CONTASPAGAR.DATADELETE is null
        ORDER BY Codigo;";
            // Ordered by code, not by value or description.
            return db.Database.SqlQuery<ContasPagar>(query).ToList();
        }
        /// <summary>
        /// Unpaid, non-deleted bills due before the server's current date, with the most recently
        /// due first. A bill due today appears in GetContasPagarDia, not here.
        /// </summary>
        public List<ContasPagar> GetContasPagarVencidas()
        {
            var query = @"SELECT 
            CONTASPAGAR.CODIGO AS Codigo,
            CONTASPAGAR.DESCRICAO AS Descricao,
            CONTASPAGAR.VALOR AS Valor,
            CONTASPAGAR.DATAVENCIMENTO AS DataVencimento
        FROM CONTASPAGAR
        WHERE 
            CONTASPAGAR.DATAVENCIMENTO < CURRENT_DATE AND 
            CONTASPAGAR.DATAPAGAMENTO IS NULL and
            CONTASPAGAR.DATADELETE is null
        ORDER BY DataVencimento DESC;";
            return db.Database.SqlQuery<ContasPagar>(query).ToList();
        }

        /// <summary>
        /// Finds payments that are still active but whose order is deleted: rows the revenue sums
        /// and ViewPagamento leave out, and which GetContasReceber shows unless
        /// esconderPedidosExcluidos is set. The INNER JOIN, with DATADELETE IS NOT NULL in its
        /// condition, keeps only payments that have an order.
        /// </summary>
        public List<ContasReceber> GetPagamentosAtivosDePedidosExcluidos()
        {
            var query = @"SELECT  
                            PAGAMENTOS.CODIGO AS Codigo,
                            PAGAMENTOS.CODIGOPEDIDO AS CodigoPedido,
                            PAGAMENTOS.VALOR AS Valor,
                            PAGAMENTOS.DATAPAGAMENTO AS DataPagamento
                            FROM PAGAMENTOS
                            INNER JOIN PEDIDOS ON PEDIDOS.CODIGO = PAGAMENTOS.CODIGOPEDIDO AND PEDIDOS.DATADELETE IS NOT NULL
                            WHERE PAGAMENTOS.DATADELETE IS NULL
                            ORDER BY DataPagamento DESC;";
            return db.Database.SqlQuery<ContasReceber>(query).ToList();
        }

        /// <summary>
        /// Builds a twelve-column monthly income statement as DreItemView rows, each identified by
        /// Ordem. Data rows are filled from ItemDRE query results, adding each result into the
        /// month column of every row whose Grupo matches. Total and margin rows are then computed
        /// by TotalizaLinha from rows already in ListaDre. Each total must therefore be built after
        /// the rows it names, and the list is sorted by Ordem only at the end.
        /// </summary>
        public async Task<List<DreItemView>> GetRelatorioDREAsync(DateTime dataInicial, DateTime dataFinal)
        {
            try
            {
                // Month columns come from EXTRACT(MONTH) and carry no year, so a range longer than
                // one year adds January of both years into AnoMes01.
                List<DreItemView> ListaDre = new List<DreItemView>();
                // Revenue from orders: payments linked to a non-deleted order, grouped by payment
                // month. The inner JOIN leaves out payments without an order, which are counted
                // under OUTRAS RECEITAS below. The GRUPO literal must equal the Grupo of the row
                // built next, or AtribuiValorMes ignores every result.
                string query = @"SELECT EXTRACT(MONTH FROM DATAPAGAMENTO) AS MES, 
                                   'OPERACIONAL' AS GRUPO,
                                   SUM(COALESCE(PAGAMENTOS.VALOR,0)) AS VALORRECEITA, 
                                   0 AS VALORDESPESA 
                              FROM PEDIDOS 
                              JOIN PAGAMENTOS ON PAGAMENTOS.CODIGOPEDIDO = PEDIDOS.CODIGO
                             WHERE PEDIDOS.DATADELETE IS NULL AND PAGAMENTOS.DATADELETE IS NULL
                               AND PAGAMENTOS.DATAPAGAMENTO BETWEEN @dataInicial AND @dataFinal 
                             GROUP BY MES;";
                var pDataInicial = new FbParameter("@dataInicial", dataInicial);
                var pDataFinal = new FbParameter("@dataFinal", dataFinal);
                // Each ItemDRE row carries MES, GRUPO, VALORRECEITA and VALORDESPESA, the fields
                // that AtribuiValorMes reads.
                var result = await db.Database.SqlQuery<ItemDRE>(query, pDataInicial, pDataFinal).ToListAsync();

                // Ordem 1 is one of the two terms of the gross revenue total. All twelve month
                // columns start at 0, so that AtribuiValorMes can add into them.
                var itemView = new DreItemView
                {
                    Ordem = 1,
                    Grupo = "OPERACIONAL",
                    ReceitaOuDespesa = "R",
                    Descricao = "\t" + DRERes.ReceitasDePedidos,
                    AnoMes01 = 0,
                    AnoMes02 = 0,
                    AnoMes03 = 0,
                    AnoMes04 = 0,
                    AnoMes05 = 0,
                    AnoMes06 = 0,
                    AnoMes07 = 0,
                    AnoMes08 = 0,
                    AnoMes09 = 0,
                    AnoMes10 = 0,
                    AnoMes11 = 0,
                    AnoMes12 = 0,
                    Format = "",
                    Icon = 3,
                    Explicacao = DRERes.ReceitasGeradasAPartirDoModuloPrincipal
                };
                // Only results whose Grupo is OPERACIONAL touch this row, and because
                // ReceitaOuDespesa is R each adds its VALORRECEITA to its month.
                foreach (var item in result)
                {
                    AtribuiValorMes(item, ref itemView);
                }
                ListaDre.Add(itemView);

                #region Outras Receitas
                // Other revenue: payments with no order, grouped by month. The JOIN on
                // CATEGORIACONTAS drops payments without a category. GRUPO is a constant, so GROUP
                // BY MES, GRUPO still gives one row per month.
                query = @"SELECT EXTRACT(MONTH FROM DATAPAGAMENTO) AS MES, 
                           'OUTRAS RECEITAS' AS GRUPO,
                           SUM(COALESCE(PAGAMENTOS.VALOR,0)) AS VALORRECEITA,
                           0 AS VALORDESPESA
                      FROM PAGAMENTOS
                      JOIN CATEGORIACONTAS ON CATEGORIACONTAS.CODIGO = PAGAMENTOS.CODIGOCATEGORIACONTAS
                     WHERE PAGAMENTOS.DATADELETE IS NULL
                       AND PAGAMENTOS.CODIGOPEDIDO IS NULL
                       AND PAGAMENTOS.DATAPAGAMENTO BETWEEN @dataInicial1 AND @dataFinal1 
                     GROUP BY MES, GRUPO;";
                pDataInicial = new FbParameter("@dataInicial1", dataInicial);
                pDataFinal = new FbParameter("@dataFinal1", dataFinal);
                // The parameter names carry the suffix 1 to match the names written into this
                // query.
                var add = await db.Database.SqlQuery<ItemDRE>(query, pDataInicial, pDataFinal).ToListAsync();

                // Ordem 2 is the second term of the gross revenue total, filled only from results
                // labelled OUTRAS RECEITAS.
                itemView = new DreItemView
                {
                    Ordem = 2,
                    Grupo = "OUTRAS RECEITAS",
                    ReceitaOuDespesa = "R",
                    Descricao = "\t" + DRERes.OutrasReceitas,
                    AnoMes01 = 0,
                    AnoMes02 = 0,
                    AnoMes03 = 0,
                    AnoMes04 = 0,
                    AnoMes05 = 0,
                    AnoMes06 = 0,
                    AnoMes07 = 0,
                    AnoMes08 = 0,
                    AnoMes09 = 0,
                    AnoMes10 = 0,
                    AnoMes11 = 0,
                    AnoMes12 = 0,
                    Format = "",
                    Icon = 3,
                    Explicacao = DRERes.ReceitasGeradasAPartirDoModuloFinanceiro
                };
                foreach (var item in add)
                {
                    AtribuiValorMes(item, ref itemView);
                }
                ListaDre.Add(itemView);

                // Gross revenue, Ordem 0, is computed after rows 1 and 2 exist, because
                // TotalizaLinha reads only rows already in ListaDre. For example, January revenue
                // of 1,000 from orders and 200 from other payments gives AnoMes01 = 1,200.
                itemView = new DreItemView
                {
                    Ordem = 0,
                    Grupo = "TOTAL",
                    ReceitaOuDespesa = "",
                    Descricao = DRERes.ReceitaOperacionalBruta,
                    AnoMes01 = 0,
                    AnoMes02 = 0,
                    AnoMes03 = 0,
                    AnoMes04 = 0,
                    AnoMes05 = 0,
                    AnoMes06 = 0,
                    AnoMes07 = 0,
                    AnoMes08 = 0,
                    AnoMes09 = 0,
                    AnoMes10 = 0,
                    AnoMes11 = 0,
                    AnoMes12 = 0,
                    Format = "N",
                    Icon = 1,
                    Explicacao = DRERes.SomadasreceitasdeVendas
                };
                // Both lists are reused for every total and cleared after each call, so an entry
                // left behind would carry into the next total.
                List<int> LinhasSomar = new List<int>();
                List<int> LinhasSubtrair = new List<int>();
                LinhasSomar.Add(1);
                LinhasSomar.Add(2);
                TotalizaLinha(ListaDre, ref itemView, LinhasSomar, LinhasSubtrair, '+');
                LinhasSomar.Clear();
                LinhasSubtrair.Clear();

                ListaDre.Add(itemView);
                #endregion

                #region Despesas
                // Paid bills grouped by month and by the DRE group description of their category.
                // A bill appears only if its category has a GRUPODRE. The results are routed to
                // rows by comparing GRUPODRE.DESCRICAO with each row's Grupo: IMPOSTO,
                // OPERACIONAL, FINANCEIRO, OUTRO or IR/CSLL. A description that matches none of
                // them is fetched but lands in no row.
                query = @"SELECT EXTRACT(MONTH FROM DATAPAGAMENTO) AS MES,
                           GRUPODRE.DESCRICAO AS GRUPO,
                           0 AS VALORRECEITA,
                           SUM(COALESCE(CONTASPAGAR.VALORPAGO, 0)) AS VALORDESPESA
                      FROM CONTASPAGAR
                      JOIN CATEGORIACONTAS ON CATEGORIACONTAS.CODIGO = CONTASPAGAR.CODIGOCATEGORIACONTAS
                      JOIN GRUPODRE ON GRUPODRE.CODIGO = CATEGORIACONTAS.CODIGOGRUPODRE
                     WHERE CONTASPAGAR.DATADELETE IS NULL
                       AND NOT CONTASPAGAR.DATAPAGAMENTO IS NULL
                       AND CONTASPAGAR.DATAPAGAMENTO BETWEEN @dataInicial2 AND @dataFinal2
                     GROUP BY MES, GRUPO;";
                pDataInicial = new FbParameter("@dataInicial2", dataInicial);
                pDataFinal = new FbParameter("@dataFinal2", dataFinal);
                // This one result list feeds rows 3, 9, 16, 17 and 18, and each of those rows
                // takes only the group that matches its own Grupo.
                var resultDespesas = await db.Database.SqlQuery<ItemDRE>(query, pDataInicial, pDataFinal).ToListAsync();

                #endregion

                #region Impostos
                // Ordem 3 takes bills in the IMPOSTO group; ReceitaOuDespesa D makes
                // AtribuiValorMes add VALORDESPESA.
                itemView = new DreItemView
                {
                    Ordem = 3,
                    Grupo = "IMPOSTO",
                    ReceitaOuDespesa = "D",
                    Descricao = DRERes.ImpostosEDevolucoes,
                    AnoMes01 = 0,
                    AnoMes02 = 0,
                    AnoMes03 = 0,
                    AnoMes04 = 0,
                    AnoMes05 = 0,
                    AnoMes06 = 0,
                    AnoMes07 = 0,
                    AnoMes08 = 0,
                    AnoMes09 = 0,
                    AnoMes10 = 0,
                    AnoMes11 = 0,
                    AnoMes12 = 0,
                    Total = 0,
                    Format = "N",
                    Icon = 2,
                    Explicacao = DRERes.DespesasGeradasAPartirDoModuloFinanceiroContas
                };
                foreach (var item in resultDespesas)
                {
                    AtribuiValorMes(item, ref itemView);
                }
                ListaDre.Add(itemView);
                #endregion

                #region Receita Operacional Líquida
                // Ordem 4 is net operating revenue, computed as row 0 minus row 3.
                itemView = new DreItemView
                {
                    Ordem = 4,
                    Grupo = "TOTAL",
                    ReceitaOuDespesa = "",
                    Descricao = DRERes.ReceitaOperacionalLiquida,
                    AnoMes01 = 0,
                    AnoMes02 = 0,
                    AnoMes03 = 0,
                    AnoMes04 = 0,
                    AnoMes05 = 0,
                    AnoMes06 = 0,
                    AnoMes07 = 0,
                    AnoMes08 = 0,
                    AnoMes09 = 0,
                    AnoMes10 = 0,
                    AnoMes11 = 0,
                    AnoMes12 = 0,
                    Total = 0,
                    Format = "N",
                    Icon = 0,
                    Explicacao = DRERes.ResultadoDaReceitaOperacionalBruta
                };
                // For example, gross revenue of 1,200 and taxes of 150 in a month give 1,050 here.
                LinhasSomar.Add(0);
                LinhasSubtrair.Add(3);
                TotalizaLinha(ListaDre, ref itemView, LinhasSomar, LinhasSubtrair, '+');
                LinhasSomar.Clear();
                LinhasSubtrair.Clear();
                ListaDre.Add(itemView);
                #endregion

                #region Custo das Mercadorias
                // The stock inserts and the aggregate that reads them back share this transaction.
                // It is committed after that read, and the catch block rolls it back.
                db.Database.BeginTransaction();
                    // Runs once for each calendar month 1 to 12 of dataInicial's year, whatever
                    // dataFinal is, and stops at the first month that starts in the future. Each
                    // pass inserts that month's opening-stock and purchase figures into DRE.
                    for (int m = 1; m <= 12; m++)
                    {
                        // Each month window starts on the same day of the month as dataInicial.
                        // For example, dataInicial = 2024-01-01 and m = 3 gives 2024-03-01
                        // 00:00:00 to 2024-03-31 23:59:59. If that day does not exist in month m,
                        // the last day of month m is used instead, and the window runs up to the
                        // next one. An example is day 31 with m = 4: April 30 to May 30 23:59:59.
                        DateTime pInicial = dataInicial.Date.AddMonths(m - dataInicial.Month);
                        // Subtracting one second makes each window end just before the next one
                        // starts, so BETWEEN never counts a movement stamped exactly at that start
                        // in both windows.
                        DateTime pFinal = dataInicial.Date.AddMonths(m + 1 - dataInicial.Month).AddSeconds(-1);

                        // DateTime.Now is the application's local clock. Months that have not
                        // started get no rows from this call, so their cost columns stay 0 unless
                        // DRE already holds rows for them.
                        if (pInicial > DateTime.Now)
                            break;

                        // Parameter names carry the month number, such as @dataInicialDre3, and
                        // match the names concatenated into the SQL text below.
                        pDataInicial = new FbParameter("@dataInicialDre" + m.ToString(), pInicial);
                        pDataFinal = new FbParameter("@dataFinalDre" + m.ToString(), pFinal);
                        // The first branch covers each controlled, non-deleted product detail. It
                        // values stock before the window as the QTDFINAL of its highest-CODIGO
                        // movement times CUSTOMEDIO, or times PRECOCUSTO when CUSTOMEDIO is not
                        // above 0, and tags it MES m-1. The second branch sums purchases inside
                        // the window: QTD times VALORCOMPRA, or QTD times PRECOCUSTO for E and C
                        // movements, tagged with the movement's month. CUSTOMEDIO weights price by
                        // quantity: 10 units at 2.00 and 30 at 3.00 give 110/40 = 2.75. With no
                        // priced movement, the divisor becomes 1.
                        db.Database.ExecuteSqlCommand(@"INSERT INTO DRE
                    SELECT CAST(COALESCE(SUM(QUANTIDADE * VALOR), 0) AS DOUBLE PRECISION) AS TOTALESTOQUE, CAST(COALESCE(SUM(Compra), 0) AS DOUBLE PRECISION) as Compra, MES
                    FROM(
                    select prod.CODIGO,
                           prod.NOME,
                           CAST(IIF(COALESCE(movmaior.CUSTOMEDIO, 0) > 0, movmaior.CUSTOMEDIO, pdet.PRECOCUSTO) AS DOUBLE PRECISION) AS VALOR,
                           pdet.PRECOCUSTO,
                           mov.QTDFINAL as QUANTIDADE,
                           mov.DATAINSERT as ULTIMAMOVIMENTACAO,
                           " + (m - 1).ToString() + @" AS MES, 0 as COMPRA
                      from
                      (
                           select ESTOQUEMOVIMENTACAO.CODIGOPRODUTODETALHE, max(ESTOQUEMOVIMENTACAO.CODIGO) as MAIORCODIGO,
                                  CAST(COALESCE(SUM(IIF(VALORCOMPRA IS NOT NULL, QTD * VALORCOMPRA, NULL)), 0) AS DOUBLE PRECISION) / 
                                  CAST(IIF(SUM(IIF(VALORCOMPRA IS NOT NULL, QTD, NULL)) IS NULL OR SUM(IIF(VALORCOMPRA IS NOT NULL, QTD, NULL)) = 0, 1, 
                                  SUM(IIF(VALORCOMPRA IS NOT NULL, QTD, NULL))) AS DOUBLE PRECISION) AS CUSTOMEDIO
                             from ESTOQUEMOVIMENTACAO
                             inner join PRODUTODETALHE on PRODUTODETALHE.CODIGO = ESTOQUEMOVIMENTACAO.CODIGOPRODUTODETALHE
                            where ESTOQUEMOVIMENTACAO.DATAINSERT < @dataInicialDre" + m.ToString() + @"
                              and PRODUTODETALHE.DATADELETE IS NULL
                            group by CODIGOPRODUTODETALHE
                      ) as movmaior
                     inner join ESTOQUEMOVIMENTACAO mov on mov.CODIGO = movmaior.MAIORCODIGO
                     inner join PRODUTODETALHE pdet on pdet.CODIGO = mov.CODIGOPRODUTODETALHE
                     inner join PRODUTOS prod on prod.CODIGO = pdet.CODIGOPRODUTO
                     where pdet.ESTOQUECONTROLADO = 1
                       and pdet.DATADELETE IS NULL
                    UNION ALL
                    select prod.CODIGO,
                           prod.NOME,
                           CAST(COALESCE(movmaior.CUSTOMEDIO, pdet.PRECOCUSTO) AS DOUBLE PRECISION) AS VALOR,
                           pdet.PRECOCUSTO,
                           0 as QUANTIDADE,
                           mov.DATAINSERT as ULTIMAMOVIMENTACAO,
                           movmaior.MES, movmaior.Compra
                      from
                      (
                           select CODIGOPRODUTODETALHE, max(ESTOQUEMOVIMENTACAO.CODIGO) as MAIORCODIGO,
                                  CAST(COALESCE(SUM(IIF(VALORCOMPRA IS NOT NULL, QTD * VALORCOMPRA, NULL)), 0) AS DOUBLE PRECISION) / 
                                  CAST(IIF(SUM(IIF(VALORCOMPRA IS NOT NULL, QTD, NULL)) IS NULL OR SUM(IIF(VALORCOMPRA IS NOT NULL, QTD, NULL)) = 0, 1, 
                                  SUM(IIF(VALORCOMPRA IS NOT NULL, QTD, NULL))) AS DOUBLE PRECISION) AS CUSTOMEDIO,
                                  COALESCE(SUM(IIF(VALORCOMPRA IS NOT NULL, QTD * VALORCOMPRA, IIF(ESTOQUEMOVIMENTACAO.TIPO IN ('E','C'), QTD * PRECOCUSTO, 0))), 0) AS COMPRA,
                                  EXTRACT(MONTH FROM ESTOQUEMOVIMENTACAO.DATAINSERT) AS MES
                             from ESTOQUEMOVIMENTACAO
                             inner join PRODUTODETALHE on PRODUTODETALHE.CODIGO = ESTOQUEMOVIMENTACAO.CODIGOPRODUTODETALHE
                            where ESTOQUEMOVIMENTACAO.DATAINSERT BETWEEN @dataInicialDre" + m.ToString() + @" AND @dataFinalDre" + m.ToString() + @"
                              and PRODUTODETALHE.DATADELETE IS NULL
                            group by CODIGOPRODUTODETALHE, MES
                      ) as movmaior
                     inner join ESTOQUEMOVIMENTACAO mov on mov.CODIGO = movmaior.MAIORCODIGO
                     inner join PRODUTODETALHE pdet on pdet.CODIGO = mov.CODIGOPRODUTODETALHE
                     inner join PRODUTOS prod on prod.CODIGO = pdet.CODIGOPRODUTO
                     where pdet.ESTOQUECONTROLADO = 1
                       and pdet.DATADELETE IS NULL
                     ) as result GROUP BY MES;", pDataInicial, pDataFinal);
                    }

                    // Cost of goods sold per month is opening stock plus purchases minus closing
                    // stock. Opening stock is the DRE stock tagged MES-1, and closing stock is the
                    // month's own TOTALESTOQUE, written by the next month's pass. For example,
                    // 5,000 before March, 2,000 bought in March and 4,500 before April give a
                    // March cost of 2,500. SUM(DISTINCT) adds the stock figure once, beside the
                    // zero of a purchase row. MES 0 rows serve only as January's opening stock.
                    query = @"SELECT MES, 'CUSTO' AS GRUPO, 0 AS VALORRECEITA,
                    COALESCE((SELECT SUM(DISTINCT DREAUX.TOTALESTOQUE) FROM DRE AS DREAUX WHERE DREAUX.MES = DRE.MES-1),0) +
                    SUM(COMPRA) -
                    SUM(TOTALESTOQUE) AS VALORDESPESA
                    FROM DRE WHERE DRE.MES > 0 GROUP BY MES;";

                    // Runs inside the open transaction, so it sees the rows just inserted by the
                    // loop.
                    var agg = await db.Database.SqlQuery<ItemDRE>(query).ToListAsync();

                    // Committed only after the aggregate has been read back.
                    db.Database.CurrentTransaction.Commit();

                    // Ordem 6 holds the monthly cost of goods and takes only results whose GRUPO
                    // is CUSTO, the label the query above gives every row.
                    itemView = new DreItemView
                    {
                        Ordem = 6,
                        Grupo = "CUSTO",
                        ReceitaOuDespesa = "D",
                        Descricao = "\t" + DRERes.CustoDaMercadoriaVendida,
                        AnoMes01 = 0,
                        AnoMes02 = 0,
                        AnoMes03 = 0,
                        AnoMes04 = 0,
                        AnoMes05 = 0,
                        AnoMes06 = 0,
                        AnoMes07 = 0,
                        AnoMes08 = 0,
                        AnoMes09 = 0,
                        AnoMes10 = 0,
                        AnoMes11 = 0,
                        AnoMes12 = 0,
                        Total = 0,
                        Format = "",
                        Icon = 3,
                        Explicacao = DRERes.ASomaDoValorDeEstoqueInicialEDas + " \n\n " + DRERes.OEstoqueFinalSomenteSerAAtualizado
                    };
                    foreach (var item in agg)
                    {
                        AtribuiValorMes(item, ref itemView);
                    }
                    ListaDre.Add(itemView);

                    // Ordem 5 totals only row 6 and must be built after it; the gross profit below
                    // subtracts this row, not row 6.
                    itemView = new DreItemView
                    {
                        Ordem = 5,
                        Grupo = "TOTAL",
                        ReceitaOuDespesa = "",
                        Descricao = DRERes.Custos,
                        AnoMes01 = 0,
                        AnoMes02 = 0,
                        AnoMes03 = 0,
                        AnoMes04 = 0,
                        AnoMes05 = 0,
                        AnoMes06 = 0,
                        AnoMes07 = 0,
                        AnoMes08 = 0,
                        AnoMes09 = 0,
                        AnoMes10 = 0,
                        AnoMes11 = 0,
                        AnoMes12 = 0,
                        Total = 0,
                        Format = "N",
                        Icon = 2,
                        Explicacao = DRERes.SomaDeTodosOsCustos
                    };
                    // The subtraction list is empty here, so each month simply copies row 6.
                    LinhasSomar.Add(6);
                    TotalizaLinha(ListaDre, ref itemView, LinhasSomar, LinhasSubtrair, '+');
                    LinhasSomar.Clear();
                    LinhasSubtrair.Clear();
                    ListaDre.Add(itemView);

                    #endregion

                    #region Lucro/Prejuizo Bruto
                    // Ordem 7 is gross profit or loss, computed as row 4 minus row 5.
                    itemView = new DreItemView
                    {
                        Ordem = 7,
                        Grupo = "TOTAL",
                        ReceitaOuDespesa = "",
                        Descricao = DRERes.LucroPrejuIzoBruto,
                        AnoMes01 = 0,
                        AnoMes02 = 0,
                        AnoMes03 = 0,
                        AnoMes04 = 0,
                        AnoMes05 = 0,
                        AnoMes06 = 0,
                        AnoMes07 = 0,
                        AnoMes08 = 0,
                        AnoMes09 = 0,
                        AnoMes10 = 0,
                        AnoMes11 = 0,
                        AnoMes12 = 0,
                        Total = 0,
                        Format = "N",
                        Icon = 0,
                        Explicacao = DRERes.ResultadoDaReceitaOperacional
                    };
                    // For example, net operating revenue of 1,050 and costs of 2,500 in a month
                    // give -1,450.
                    LinhasSomar.Add(4);
                    LinhasSubtrair.Add(5);
                    TotalizaLinha(ListaDre, ref itemView, LinhasSomar, LinhasSubtrair, '+');
                    LinhasSomar.Clear();
                    LinhasSubtrair.Clear();
                    ListaDre.Add(itemView);
                    #endregion

                    #region Margem Bruta
                    // Ordem 8 is the gross margin: row 7 divided by row 0, times 100, using the
                    // percentage mode of TotalizaLinha.
                    itemView = new DreItemView
                    {
                        Ordem = 8,
                        Grupo = "TOTAL",
                        ReceitaOuDespesa = "",
                        Descricao = DRERes.MargemBruta,
                        AnoMes01 = 0,
                        AnoMes02 = 0,
                        AnoMes03 = 0,
                        AnoMes04 = 0,
                        AnoMes05 = 0,
                        AnoMes06 = 0,
                        AnoMes07 = 0,
                        AnoMes08 = 0,
                        AnoMes09 = 0,
                        AnoMes10 = 0,
                        AnoMes11 = 0,
                        AnoMes12 = 0,
                        Total = 0,
                        Format = "I",
                        Icon = 3,
                        Explicacao = DRERes.MargemBrutaDeLucroPrejuIzo
                    };
                    // For example, a gross profit of 300 on gross revenue of 1,200 gives 25 for
                    // that month.
                    LinhasSomar.Add(7);
                    LinhasSubtrair.Add(0);
                    TotalizaLinha(ListaDre, ref itemView, LinhasSomar, LinhasSubtrair, '%');
                    LinhasSomar.Clear();
                    LinhasSubtrair.Clear();
                    ListaDre.Add(itemView);
                    #endregion

                    #region Despesas Operacionais
                    // Ordem 9 takes bills in the OPERACIONAL group. It shares that Grupo with row
                    // 1, but the two are fed from different result lists, so receipts and bills do
                    // not mix.
                    itemView = new DreItemView
                    {
                        Ordem = 9,
                        Grupo = "OPERACIONAL",
                        ReceitaOuDespesa = "D",
                        Descricao = DRERes.DespesasOperacionais,
                        AnoMes01 = 0,
                        AnoMes02 = 0,
                        AnoMes03 = 0,
                        AnoMes04 = 0,
                        AnoMes05 = 0,
                        AnoMes06 = 0,
                        AnoMes07 = 0,
                        AnoMes08 = 0,
                        AnoMes09 = 0,
                        AnoMes10 = 0,
                        AnoMes11 = 0,
                        AnoMes12 = 0,
                        Total = 0,
                        Format = "N",
                        Icon = 2,
                        Explicacao = DRERes.DespesasGeradasaPartirDoMOduloFinanceiro
                    };
                    foreach (var item in resultDespesas)
                    {
                        AtribuiValorMes(item, ref itemView);
                    }
                    ListaDre.Add(itemView);
                    #endregion

                    #region Lucro/Prejuizo Operacional
                    // Ordem 10 is operating profit or loss, computed as row 7 minus row 9.
                    itemView = new DreItemView
                    {
                        Ordem = 10,
                        Grupo = "TOTAL",
                        ReceitaOuDespesa = "",
                        Descricao = DRERes.LucroPrejuizoOperacional,
                        AnoMes01 = 0,
                        AnoMes02 = 0,
                        AnoMes03 = 0,
                        AnoMes04 = 0,
                        AnoMes05 = 0,
                        AnoMes06 = 0,
                        AnoMes07 = 0,
                        AnoMes08 = 0,
                        AnoMes09 = 0,
                        AnoMes10 = 0,
                        AnoMes11 = 0,
                        AnoMes12 = 0,
                        Total = 0,
                        Format = "N",
                        Icon = 0,
                        Explicacao = DRERes.ResultadoDoLucroPrejuizoBruto
                    };
                    // For example, a gross profit of 300 and operating expenses of 100 give 200
                    // for the month.
                    LinhasSomar.Add(7);
                    LinhasSubtrair.Add(9);
                    TotalizaLinha(ListaDre, ref itemView, LinhasSomar, LinhasSubtrair, '+');
                    LinhasSomar.Clear();
                    LinhasSubtrair.Clear();
                    ListaDre.Add(itemView);
                    #endregion

                    #region Margem Operacional
                    // Ordem 11 is the operating margin: row 10 divided by row 0, times 100, with
                    // the same zero-revenue rule as the gross margin.
                    itemView = new DreItemView
                    {
                        Ordem = 11,
                        Grupo = "TOTAL",
                        ReceitaOuDespesa = "",
                        Descricao = DRERes.MargemOperacional,
                        AnoMes01 = 0,
                        AnoMes02 = 0,
                        AnoMes03 = 0,
                        AnoMes04 = 0,
                        AnoMes05 = 0,
                        AnoMes06 = 0,
                        AnoMes07 = 0,
                        AnoMes08 = 0,
                        AnoMes09 = 0,
                        AnoMes10 = 0,
                        AnoMes11 = 0,
                        AnoMes12 = 0,
                        Total = 0,
                        Format = "I",
                        Icon = 3,
                        Explicacao = DRERes.MargemOperacionalDeLucroPrejuizo
                    };
                    LinhasSomar.Add(10);
                    LinhasSubtrair.Add(0);
                    TotalizaLinha(ListaDre, ref itemView, LinhasSomar, LinhasSubtrair, '%');
                    LinhasSomar.Clear();
                    LinhasSubtrair.Clear();
                    ListaDre.Add(itemView);
                    #endregion

                    #region Resultado Financeiro
                    // Ordem 15 collects payment fees by month. Its Grupo, FINANCEIRO, matches the
                    // literal in the fee query below.
                    itemView = new DreItemView
                    {
                        Ordem = 15,
                        Grupo = "FINANCEIRO",
                        ReceitaOuDespesa = "D",
                        Descricao = "\tTaxas das Formas de Pagamentos",
                        AnoMes01 = 0,
                        AnoMes02 = 0,
                        AnoMes03 = 0,
                        AnoMes04 = 0,
                        AnoMes05 = 0,
                        AnoMes06 = 0,
                        AnoMes07 = 0,
                        AnoMes08 = 0,
                        AnoMes09 = 0,
                        AnoMes10 = 0,
                        AnoMes11 = 0,
                        AnoMes12 = 0,
                        Format = "",
                        Icon = 3,
                        Explicacao = "Despesas geradas à partir do cadastro de taxas atribuídas nas formas de pagamentos dos pedidos."
                    };

                    // The parameter names carry the suffix 3 to match the names written into the
                    // fee query.
                    pDataInicial = new FbParameter("@dataInicial3", dataInicial);
                    pDataFinal = new FbParameter("@dataFinal3", dataFinal);
                    // The fee per payment is VALOR minus its net truncated to two decimals, so the
                    // cent that truncation drops from the net lands in the fee: 10.00 at 3.33
                    // gives 10 - 9.66 = 0.34. A null PERCENTUALTAXA becomes 0 through COALESCE,
                    // giving a fee of 0 for amounts in whole cents. With no PEDIDOS join, payments
                    // of deleted orders and payments without an order both count here.
                    query = @"SELECT EXTRACT(MONTH FROM DATAPAGAMENTO) AS MES, 
                           'FINANCEIRO' AS GRUPO,
                           0 AS VALORRECEITA,
                           SUM(VALOR - TRUNC(VALOR - COALESCE(VALOR * (PERCENTUALTAXA / 100),0),2)) AS VALORDESPESA
                      FROM PAGAMENTOS
                     WHERE PAGAMENTOS.DATADELETE IS NULL
                       AND PAGAMENTOS.DATAPAGAMENTO BETWEEN @dataInicial3 AND @dataFinal3
                     GROUP BY MES, GRUPO;";
                    // Reuses the variable that held the order revenue, which has already been
                    // copied into row 1.
                    result = await db.Database.SqlQuery<ItemDRE>(query, pDataInicial, pDataFinal).ToListAsync();

                    foreach (var item in result)
                    {
                        AtribuiValorMes(item, ref itemView);
                    }
                    ListaDre.Add(itemView);

                    // Ordem 16 takes bills in the FINANCEIRO group. Rows 15 and 16 share that
                    // Grupo, so what each receives depends only on the list it loops over: fees
                    // for row 15 and bills for row 16.
                    itemView = new DreItemView
                    {
                        Ordem = 16,
                        Grupo = "FINANCEIRO",
                        ReceitaOuDespesa = "D",
                        Descricao = "\tOutras Despesas Financeiras",
                        AnoMes01 = 0,
                        AnoMes02 = 0,
                        AnoMes03 = 0,
                        AnoMes04 = 0,
                        AnoMes05 = 0,
                        AnoMes06 = 0,
                        AnoMes07 = 0,
                        AnoMes08 = 0,
                        AnoMes09 = 0,
                        AnoMes10 = 0,
                        AnoMes11 = 0,
                        AnoMes12 = 0,
                        Format = "",
                        Icon = 3,
                        Explicacao = "Despesas geradas à partir do módulo Financeiro > Contas à Pagar vinculadas às categorias do grupo FINANCEIRO. Somente contas pagas serão contabilizadas."
                    };
                    foreach (var item in resultDespesas)
                    {
                        AtribuiValorMes(item, ref itemView);
                    }
                    ListaDre.Add(itemView);

                    // Ordem 14 is total financial expense, the sum of rows 15 and 16, and is
                    // itself subtracted in the net result.
                    itemView = new DreItemView
                    {
                        Ordem = 14,
                        Grupo = "FINANCEIRO",
                        ReceitaOuDespesa = "D",
                        Descricao = DRERes.DespesasFinanceiras,
                        AnoMes01 = 0,
                        AnoMes02 = 0,
                        AnoMes03 = 0,
                        AnoMes04 = 0,
                        AnoMes05 = 0,
                        AnoMes06 = 0,
                        AnoMes07 = 0,
                        AnoMes08 = 0,
                        AnoMes09 = 0,
                        AnoMes10 = 0,
                        AnoMes11 = 0,
                        AnoMes12 = 0,
                        Total = 0,
                        Format = "N",
                        Icon = 2,
                        Explicacao = "A soma das despesas cadastradas no Financeiro > Contas à Pagar vinculadas às categorias do grupo Financeiro e das taxas cadastradas em formas de pagamento."
                    };
                    // Unlike the other totals, this row is added before TotalizaLinha fills it.
                    // The filled values therefore appear in the list only while DreItemView is a
                    // class.
                    ListaDre.Add(itemView);

                    // For example, fees of 20 and other financial bills of 30 give 50 for the
                    // month.
                    LinhasSomar.Add(15);
                    LinhasSomar.Add(16);
                    TotalizaLinha(ListaDre, ref itemView, LinhasSomar, LinhasSubtrair, '+');
                    LinhasSomar.Clear();
                    LinhasSubtrair.Clear();
                    #endregion

                    #region Outros
                    // Ordem 17 takes bills in the OUTRO group.
                    itemView = new DreItemView
                    {
                        Ordem = 17,
                        Grupo = "OUTRO",
                        ReceitaOuDespesa = "D",
                        Descricao = DRERes.OutrasDespesas,
                        AnoMes01 = 0,
                        AnoMes02 = 0,
                        AnoMes03 = 0,
                        AnoMes04 = 0,
                        AnoMes05 = 0,
                        AnoMes06 = 0,
                        AnoMes07 = 0,
                        AnoMes08 = 0,
                        AnoMes09 = 0,
                        AnoMes10 = 0,
                        AnoMes11 = 0,
                        AnoMes12 = 0,
                        Total = 0,
                        Format = "N",
                        Icon = 2,
                        Explicacao = DRERes.DespesasGeradasAPartirDoModuloFinanceiroContasAPagarVinculadas
                    };
                    foreach (var item in resultDespesas)
                    {
                        AtribuiValorMes(item, ref itemView);
                    }
                    ListaDre.Add(itemView);
                    #endregion

                    #region IR|CSLL
                    // Ordem 18 takes bills in the IR/CSLL group. The slash is part of the string
                    // that must equal GRUPODRE.DESCRICAO.
                    itemView = new DreItemView
                    {
                        Ordem = 18,
                        Grupo = "IR/CSLL",
                        ReceitaOuDespesa = "D",
                        Descricao = DRERes.IRCSLL,
                        AnoMes01 = 0,
                        AnoMes02 = 0,
                        AnoMes03 = 0,
                        AnoMes04 = 0,
                        AnoMes05 = 0,
                        AnoMes06 = 0,
                        AnoMes07 = 0,
                        AnoMes08 = 0,
                        AnoMes09 = 0,
                        AnoMes10 = 0,
                        AnoMes11 = 0,
                        AnoMes12 = 0,
                        Total = 0,
                        Format = "N",
                        Icon = 2,
                        Explicacao = DRERes.DespesasGeradasAPartirDoModuloFinanceiroContasaPagar
                    };
                    foreach (var item in resultDespesas)
                    {
                        AtribuiValorMes(item, ref itemView);
                    }
                    ListaDre.Add(itemView);

                    #endregion

                    #region Lucro/Prejuizo Liquido
                    // Ordem 19 is net profit or loss. It starts from row 10, which already has
                    // taxes removed through rows 4 and 7, so row 3 is not subtracted again.
                    itemView = new DreItemView
                    {
                        Ordem = 19,
                        Grupo = "TOTAL",
                        ReceitaOuDespesa = "",
                        Descricao = DRERes.LucroPrejuizoLiquido,
                        AnoMes01 = 0,
                        AnoMes02 = 0,
                        AnoMes03 = 0,
                        AnoMes04 = 0,
                        AnoMes05 = 0,
                        AnoMes06 = 0,
                        AnoMes07 = 0,
                        AnoMes08 = 0,
                        AnoMes09 = 0,
                        AnoMes10 = 0,
                        AnoMes11 = 0,
                        AnoMes12 = 0,
                        Total = 0,
                        Format = "N",
                        Icon = 0,
                        Explicacao = DRERes.ResultadoDoLucroPrejuizoOperacionalSubtraindo
                    };
                    // For example, an operating profit of 800 less financial expenses of 50, other
                    // expenses of 30 and IR/CSLL of 120 gives 600.
                    LinhasSomar.Add(10);
                    LinhasSubtrair.Add(14);
                    LinhasSubtrair.Add(17);
                    LinhasSubtrair.Add(18);
                    TotalizaLinha(ListaDre, ref itemView, LinhasSomar, LinhasSubtrair, '+');
                    LinhasSomar.Clear();
                    LinhasSubtrair.Clear();
                    ListaDre.Add(itemView);
                    #endregion

                    // Rows were appended in build order (1, 2, 0, 3, 4, 6, 5, 7 and so on).
                    // Sorting by Ordem gives display order 0 to 19, with no rows at 12 or 13.
                    return ListaDre.OrderBy(x => x.Ordem).ToList();
            }
            catch (Exception ex)
            {
                // Undoes the DRE inserts when a step after BeginTransaction fails, before the
                // exception is thrown on.
                db.Database.CurrentTransaction.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Sets every month column of itemView from rows already in listaDre, picked by Ordem. With
        /// '+', each month becomes the sum over linhasSomar minus the sum over linhasSubtrair. With
        /// '%', it becomes the first sum divided by the second, times 100, using 1 as the divisor
        /// when the second sum is 0: 300 over 1,200 gives 25, but 300 over 0 gives 30,000. Ordem
        /// values absent from the list add 0. Any other metodo leaves itemView unchanged.
        /// </summary>
        private void TotalizaLinha(List<DreItemView> listaDre, ref DreItemView itemView, List<int> linhasSomar, List<int> linhasSubtrair, char metodo = '+')
        {
            if (metodo == '+')
            {
                // Join pairs every matching row with every matching list entry, so an Ordem
                // repeated in the list, or shared by two rows, is counted that many times; each
                // line repeats the formula for its own month.
                itemView.AnoMes01 = listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes01) - listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes01);
                itemView.AnoMes02 = listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes02) - listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes02);
                itemView.AnoMes03 = listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes03) - listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes03);
                itemView.AnoMes04 = listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes04) - listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes04);
                itemView.AnoMes05 = listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes05) - listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes05);
                itemView.AnoMes06 = listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes06) - listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes06);
                itemView.AnoMes07 = listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes07) - listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes07);
                itemView.AnoMes08 = listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes08) - listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes08);
                itemView.AnoMes09 = listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes09) - listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes09);
                itemView.AnoMes10 = listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes10) - listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes10);
                itemView.AnoMes11 = listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes11) - listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes11);
                itemView.AnoMes12 = listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes12) - listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes12);
            }
            else if (metodo == '%')
            {
                // The subtracted-list sum is computed, replaced by 1 if it is 0, and only then
                // used as the divisor; the result is scaled to a percentage.
                itemView.AnoMes01 = (listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes01) / (listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes01) == 0 ? 1 : listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes01))) * 100;
                itemView.AnoMes02 = (listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes02) / (listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes02) == 0 ? 1 : listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes02))) * 100;
                itemView.AnoMes03 = (listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes03) / (listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes03) == 0 ? 1 : listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes03))) * 100;
                itemView.AnoMes04 = (listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes04) / (listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes04) == 0 ? 1 : listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes04))) * 100;
                itemView.AnoMes05 = (listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes05) / (listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes05) == 0 ? 1 : listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes05))) * 100;
                itemView.AnoMes06 = (listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes06) / (listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes06) == 0 ? 1 : listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes06))) * 100;
                itemView.AnoMes07 = (listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes07) / (listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes07) == 0 ? 1 : listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes07))) * 100;
                itemView.AnoMes08 = (listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes08) / (listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes08) == 0 ? 1 : listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes08))) * 100;
                itemView.AnoMes09 = (listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes09) / (listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes09) == 0 ? 1 : listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes09))) * 100;
                itemView.AnoMes10 = (listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes10) / (listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes10) == 0 ? 1 : listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes10))) * 100;
                itemView.AnoMes11 = (listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes11) / (listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes11) == 0 ? 1 : listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes11))) * 100;
                itemView.AnoMes12 = (listaDre.Join(linhasSomar, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes12) / (listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes12) == 0 ? 1 : listaDre.Join(linhasSubtrair, p => p.Ordem, i => i, (p, i) => p).ToList().Sum(x => x.AnoMes12))) * 100;
            }

        }

        /// <summary>
        /// Adds one ItemDRE into itemView when their Grupo strings are exactly equal, case and
        /// spacing included. Mes picks the month column, 1 to 12, and ReceitaOuDespesa picks the
        /// amount: VALORRECEITA for R, VALORDESPESA for D. Values accumulate, so two results for
        /// the same month and group add up. A different Grupo, a Mes outside 1 to 12 or any other
        /// ReceitaOuDespesa changes nothing.
        /// </summary>
        private void AtribuiValorMes(ItemDRE item, ref DreItemView itemView)
        {
            // GetRelatorioDREAsync passes whole result lists to several rows, and this test is
            // what routes each result to its row.
            if (item.Grupo == itemView.Grupo)
            {
                switch (item.Mes)
                {
                    // Months map to columns by calendar number, so a result for March adds into
                    // AnoMes03.
                    case 1:
                        {
                            if (itemView.ReceitaOuDespesa == "R")
                                itemView.AnoMes01 = itemView.AnoMes01 + item.ValorReceita;
                            if (itemView.ReceitaOuDespesa == "D")
                                itemView.AnoMes01 = itemView.AnoMes01 + item.ValorDespesa;
                            break;
                        }
                    case 2:
                        {

                            if (itemView.ReceitaOuDespesa == "R")
                                itemView.AnoMes02 = itemView.AnoMes02 + item.ValorReceita;
                            if (itemView.ReceitaOuDespesa == "D")
                                itemView.AnoMes02 = itemView.AnoMes02 + item.ValorDespesa;
                            break;
                        }
                    case 3:
                        {

                            if (itemView.ReceitaOuDespesa == "R")
                                itemView.AnoMes03 = itemView.AnoMes03 + item.ValorReceita;
                            if (itemView.ReceitaOuDespesa == "D")
                                itemView.AnoMes03 = itemView.AnoMes03 + item.ValorDespesa;
                            break;
                        }
                    case 4:
                        {

                            if (itemView.ReceitaOuDespesa == "R")
                                itemView.AnoMes04 = itemView.AnoMes04 + item.ValorReceita;
                            if (itemView.ReceitaOuDespesa == "D")
                                itemView.AnoMes04 = itemView.AnoMes04 + item.ValorDespesa;
                            break;
                        }
                    case 5:
                        {

                            if (itemView.ReceitaOuDespesa == "R")
                                itemView.AnoMes05 = itemView.AnoMes05 + item.ValorReceita;
                            if (itemView.ReceitaOuDespesa == "D")
                                itemView.AnoMes05 = itemView.AnoMes05 + item.ValorDespesa;
                            break;
                        }
                    case 6:
                        {

                            if (itemView.ReceitaOuDespesa == "R")
                                itemView.AnoMes06 = itemView.AnoMes06 + item.ValorReceita;
                            if (itemView.ReceitaOuDespesa == "D")
                                itemView.AnoMes06 = itemView.AnoMes06 + item.ValorDespesa;
                            break;
                        }
                    case 7:
                        {

                            if (itemView.ReceitaOuDespesa == "R")
                                itemView.AnoMes07 = itemView.AnoMes07 + item.ValorReceita;
                            if (itemView.ReceitaOuDespesa == "D")
                                itemView.AnoMes07 = itemView.AnoMes07 + item.ValorDespesa;
                            break;
                        }
                    case 8:
                        {

                            if (itemView.ReceitaOuDespesa == "R")
                                itemView.AnoMes08 = itemView.AnoMes08 + item.ValorReceita;
                            if (itemView.ReceitaOuDespesa == "D")
                                itemView.AnoMes08 = itemView.AnoMes08 + item.ValorDespesa;
                            break;
                        }
                    case 9:
                        {

                            if (itemView.ReceitaOuDespesa == "R")
                                itemView.AnoMes09 = itemView.AnoMes09 + item.ValorReceita;
                            if (itemView.ReceitaOuDespesa == "D")
                                itemView.AnoMes09 = itemView.AnoMes09 + item.ValorDespesa;
                            break;
                        }
                    case 10:
                        {

                            if (itemView.ReceitaOuDespesa == "R")
                                itemView.AnoMes10 = itemView.AnoMes10 + item.ValorReceita;
                            if (itemView.ReceitaOuDespesa == "D")
                                itemView.AnoMes10 = itemView.AnoMes10 + item.ValorDespesa;
                            break;
                        }
                    case 11:
                        {

                            if (itemView.ReceitaOuDespesa == "R")
                                itemView.AnoMes11 = itemView.AnoMes11 + item.ValorReceita;
                            if (itemView.ReceitaOuDespesa == "D")
                                itemView.AnoMes11 = itemView.AnoMes11 + item.ValorDespesa;
                            break;
                        }
                    case 12:
                        {
                            if (itemView.ReceitaOuDespesa == "R")
                                itemView.AnoMes12 = itemView.AnoMes12 + item.ValorReceita;
                            if (itemView.ReceitaOuDespesa == "D")
                                itemView.AnoMes12 = itemView.AnoMes12 + item.ValorDespesa;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Selects active payments with the payment-method description, the operator name (empty
        /// when there is none) and the order's opening date. The SQL ends inside its WHERE clause,
        /// so callers append further conditions that start with AND. A payment passes when it has
        /// no order, or when its order exists and is not deleted.
        /// </summary>
        public static string ViewPagamento = @"
SELECT  Pagamentos.*,
        FormasPagamento.Descricao,
        coalesce(OperadoraCartao.Nome, '') AS NomeOperadoraCartao,
        PEDIDOS.DATAABERTURA
FROM Pagamentos
    INNER JOIN FormasPagamento ON Pagamentos.CodigoFormaPagamento = FormasPagamento.Codigo
    LEFT JOIN PEDIDOS ON PAGAMENTOS.CODIGOPEDIDO = PEDIDOS.CODIGO
    LEFT JOIN OperadoraCartao ON Pagamentos.OperadoraCartao = OperadoraCartao.Codigo
WHERE Pagamentos.DATADELETE IS NULL 
    AND ((PEDIDOS.CODIGO IS NOT NULL AND PEDIDOS.DATADELETE IS NULL) OR PAGAMENTOS.CODIGOPEDIDO IS NULL)";

        /// <summary>
        /// Produces one row per active payment of each active order, joined with its payment method
        /// and the name of the order's collaborator, or 'Nao informado' when that is missing.
        /// Payments whose method code is 99 are left out. The INNER JOINs drop orders without
        /// payments, and GetRecebimentos groups these rows back into one row per order.
        /// </summary>
        public static string ViewFaturamento = @"
SELECT  Pedidos.Codigo,
        Pedidos.CodigoColaborador,
        Pedidos.DataAbertura,
        Pedidos.DataFechamento,
        Pedidos.Numero,
        Pedidos.Nome,
        Pedidos.SubtotalPago,
        Pedidos.TotalServico,
        Pedidos.ValorTotalItens,
        Pedidos.TotalDesconto,
        Pedidos.ValorEntrega,
        Pedidos.ValorTotal,
        Pedidos.CodigoContatoCliente,
        COALESCE(Contatos.Nome, 'Nao informado') NomeColaborador,
        FormasPagamento.Descricao,
        Pagamentos.DataPagamento,
        Pagamentos.Valor,
        Pagamentos.CodigoCaixa
FROM Pedidos
    INNER JOIN Pagamentos ON Pedidos.Codigo = Pagamentos.CodigoPedido
    INNER JOIN FormasPagamento ON FormasPagamento.Codigo = Pagamentos.CodigoFormaPagamento
    LEFT JOIN Contatos ON Pedidos.CodigoColaborador = Contatos.Codigo
WHERE Pagamentos.CodigoFormaPagamento <> 99 
    AND Pedidos.DATADELETE IS NULL 
    AND Pagamentos.DATADELETE IS NULL";
    }
}
