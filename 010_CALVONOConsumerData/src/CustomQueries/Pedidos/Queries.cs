/*
 * Computes sales and order statistics for reports by running hand-written Firebird SQL against the
 * order tables and views and mapping each result row onto a model object. Each public method
 * builds its SQL text, wraps its arguments in FbParameter objects and hands both to
 * Database.SqlQuery on the context given to the constructor. Column aliases in the SQL must match
 * the property names of the target model for the mapping to fill them. Apart from that context,
 * the methods share no state and can be called in any order. An order's value is recomputed in SQL
 * each time as items plus service plus delivery minus discount.
 */
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.CustomQueries.Pedidos.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;

namespace CALVONO.Consumer.Data.CustomQueries.Pedidos
{
    /// <summary>
    /// Groups the order report queries around one context. Every method reads through it and
    /// nothing is cached between calls.
    /// </summary>
    public class Queries
    {
        /// <summary>
        /// Set once by the constructor and used by every method; its lifetime and disposal stay
        /// with whoever created the context.
        /// </summary>
        private ConsumerContext db;

        public Queries(ConsumerContext consumerContext)
        {
            db = consumerContext;
        }


        /// <summary>
        /// Vendas diárias no periodo
        /// </summary>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <returns> Retrona uma lista do Tipo PedidosPorDia</returns>
        public List<PedidosPorDia> GetVendasDiariasPeriodo(DateTime dataInicial, DateTime dataFinal)
        {
            // The total per order is items plus service plus delivery minus discount. A NULL
            // service or discount counts as zero; if items or delivery is NULL the whole sum for
            // that order is NULL, and SUM then skips that order.
            var sql = @"SELECT CAST(VWPEDIDOS.DATAABERTURA AS DATE) AS Data, COALESCE(COUNT(DISTINCT VWPEDIDOS.CODIGO),0) AS Qtd, 
                            COALESCE(SUM(CAST((VALORTOTALITENS + COALESCE(TotalServico,0) + ValorEntrega - COALESCE(TotalDesconto,0)) AS DECIMAL(16, 4))),0) AS Valor
                            FROM VWPEDIDOS
                            WHERE VWPEDIDOS.DATAABERTURA BETWEEN @dataInicial AND @dataFinal
                            GROUP BY Data;";

            // BETWEEN includes both ends, so a dataFinal at midnight leaves out everything opened
            // later on that same day. The same holds for every date range in this class.
            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal); 

            // SqlQuery only builds the query; ToList runs it and maps each day's row onto
            // PedidosPorDia by alias. Days with no orders produce no row at all, so a caller
            // wanting a continuous series must fill the gaps.
            return db.Database.SqlQuery<PedidosPorDia>(sql, paramDataInicial, paramDataFinal).ToList();
        }

        /// <summary>
        /// Obem parâmetros da média de frequencia de uso dos clientes
        /// </summary>
        /// <returns>Retorna um/a ParametrosLTV</returns>
        public ParametrosLTV GetParametrosLTV()
        {
            // Per customer, Anos is the span in whole months between first and last order divided
            // by 12. Example: first order in January, last in July of the next year, so 18 months
            // and Anos 1.5; with 30 orders, MediaPedidosAno is 30 / 1.5 = 20. When Anos is 1 or
            // less, the raw order count is used as the yearly rate. Orders whose TAG is NULL also
            // drop out, since NOT IN on NULL is not true. Both final averages are raised to at
            // least 1.
            var sql = @"
with InfoPedido as
(
  select
    p.CODIGOCONTATOCLIENTE as CodigoCliente,
    count(p.CODIGO) AS QtdPedidos,
    min(p.DATAABERTURA) as Primeiro,
    max(p.DATAABERTURA) as Ultimo,
    datediff(month, min(p.DATAABERTURA), max(p.DATAABERTURA)) / cast(12 as decimal(16,4)) as Anos
  from PEDIDOS p
  where
  	p.TAG not in ('M-NV', 'M-C') and
  	p.DATADELETE is null and
  	p.CODIGOCONTATOCLIENTE is not null
  group by
    p.CODIGOCONTATOCLIENTE
)
select 
  iif (avg(Anos) > 1, avg(Anos), 1) as MediaAnos,
  iif (avg(MediaPedidosAno) > 1, avg(MediaPedidosAno), 1) as MediaPedidosAno
from
(
  select 
    CodigoCliente, QtdPedidos,
    Anos,
    iif (Anos > 1, QtdPedidos / Anos, QtdPedidos) as MediaPedidosAno
  from InfoPedido
) Temp;";

            // With no qualifying customers, AVG yields NULL, the IIF test NULL > 1 is not true,
            // and both fields come back as 1. The query has no GROUP BY, so it always returns one
            // row.
            return db.Database.SqlQuery<ParametrosLTV>(sql).FirstOrDefault();
        }

        /// <summary>
        /// Retorna a qtde de pedidos abertos, ticket médio, vvalor serviço, valor desconto, valor médio 
        /// por periodo junto com a quantidade media de itens por pedido
        /// </summary>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <returns>Retorna um/a TotalPedidos</returns>
        public TotalPedidos GetTotalPedidos(DateTime dataInicial, DateTime dataFinal)
        {
            // Unlike the per-day queries, every part of the order total is coalesced here, so an
            // order with a NULL item or delivery value still counts with that part as 0.
            // ValorMedio is the average of that total per order. QuantidadeMediaItensPorPedido is
            // returned as a placeholder 0 and filled in by the second query below.
            var sql = @"SELECT COALESCE(COUNT(DISTINCT PEDIDOS.CODIGO), 0) AS Qtd, 0 AS QuantidadeMediaItensPorPedido, 
                            COALESCE(SUM(CAST((COALESCE(VALORTOTALITENS,0) + COALESCE(TotalServico,0) + COALESCE(ValorEntrega,0) - COALESCE(TotalDesconto,0)) AS DECIMAL(16, 4))),0) AS Valor,
                            COALESCE(SUM(CAST((COALESCE(TotalServico,0)) AS DECIMAL(16, 4))),0) AS ValorServico, 
                            COALESCE(SUM(CAST((COALESCE(TotalDesconto,0)) AS DECIMAL(16, 4))),0) AS ValorDesconto,  
                            COALESCE(AVG(CAST((COALESCE(VALORTOTALITENS,0) + COALESCE(TotalServico,0) + COALESCE(ValorEntrega,0) - COALESCE(TotalDesconto,0)) AS DECIMAL(16, 4))),0) AS ValorMedio,
                            COUNT(DISTINCT CASE WHEN PEDIDOS.DATADELETE IS NOT NULL THEN PEDIDOS.codigo END) AS QtdePedidosExcluidos
                           FROM PEDIDOS
                           WHERE PEDIDOS.DATAABERTURA BETWEEN @dataInicial AND @dataFinal AND PEDIDOS.DATADELETE IS NULL;";

            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            // An aggregate query with no GROUP BY returns one row even when no orders match, so
            // totalPedidos is populated and its sums fall back to 0 through COALESCE.
            TotalPedidos totalPedidos = db.Database.SqlQuery<TotalPedidos>(sql, paramDataInicial, paramDataFinal).FirstOrDefault();

            // Divides non-deleted item rows by the orders that have at least one such item,
            // because the inner join drops orders with no items. Example: three orders with 2, 3
            // and 0 items give 5 / 2 = 2.5, not 5 / 3. NULLIF turns a zero divisor into NULL, so
            // the result becomes 0 instead of a division error.
            sql = @"SELECT COALESCE((CAST(COUNT(DISTINCT ITENSPEDIDO.CODIGO) AS DECIMAL(16, 4))) / (NULLIF((CAST(COUNT(DISTINCT PEDIDOS.CODIGO) AS DECIMAL(16, 4))),0)),0) AS QuantidadeMediaItensPorPedido
                    FROM PEDIDOS
                    INNER JOIN ITENSPEDIDO ON PEDIDOS.Codigo = ITENSPEDIDO.CodigoPedido AND ITENSPEDIDO.DATADELETE IS NULL
                    WHERE PEDIDOS.DATAABERTURA BETWEEN @dataInicial AND @dataFinal AND PEDIDOS.DATADELETE IS NULL;";

            // New parameter objects are built for the second command instead of reusing the ones
            // already passed with the first.
            paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            // FirstOrDefault on a decimal gives 0 if no row comes back, matching the COALESCE
            // fallback inside the SQL.
            var mediaItensPorPedido = db.Database.SqlQuery<decimal>(sql, paramDataInicial, paramDataFinal).FirstOrDefault();

            // Merges the second query's result into the first query's row, so the returned object
            // carries both.
            totalPedidos.QuantidadeMediaItensPorPedido = mediaItensPorPedido;

            return totalPedidos;
        }

        /// <summary>
        /// Média de presença dos clientes
        /// </summary>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <returns>Retorna um TempoPermanenciaClientesInLoco</returns>
        public TempoPermanenciaClientesInLoco GetTempoPermanenciaClientesInLoco(DateTime dataInicial, DateTime dataFinal)
        {
            // DATEDIFF counts whole minutes from opening to closing. Orders still open have a NULL
            // DATAFECHAMENTO, so their difference is NULL and AVG, MIN and MAX skip them. If
            // nothing qualifies, all three values are 0. Rows with NUMERO 0 are excluded from this
            // view.
            var sql = @"SELECT COALESCE(AVG(DATEDIFF(MINUTE FROM VWPEDIDOS.DATAABERTURA TO VWPEDIDOS.DATAFECHAMENTO)),0) AS TempoMedio, 
                            COALESCE(MIN(DATEDIFF(MINUTE FROM VWPEDIDOS.DATAABERTURA TO VWPEDIDOS.DATAFECHAMENTO)),0) AS MenorTempo, 
                            COALESCE(MAX(DATEDIFF(MINUTE FROM VWPEDIDOS.DATAABERTURA TO VWPEDIDOS.DATAFECHAMENTO)),0) AS MaiorTempo
                            FROM VWPEDIDOS
                            WHERE VWPEDIDOS.NUMERO <> 0 AND VWPEDIDOS.DATAABERTURA BETWEEN @dataInicial AND @dataFinal;";

            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<TempoPermanenciaClientesInLoco>(sql, paramDataInicial, paramDataFinal).FirstOrDefault();
        }

        /// <summary>
        /// Média de tempo delivery
        /// </summary>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <returns>Retorna um TempoDelivery</returns>
        public TempoDelivery GetTempoDelivery(DateTime dataInicial, DateTime dataFinal)
        {
            // Same minute arithmetic as the on-site query, but read from the delivery view and
            // without the NUMERO filter. Open deliveries are skipped, and an empty range gives 0
            // for all three values.
            var sql = @"SELECT COALESCE(AVG(DATEDIFF(MINUTE FROM VWPEDIDOSDELIVERY.DATAABERTURA TO VWPEDIDOSDELIVERY.DATAFECHAMENTO)),0) AS TempoMedio, 
                            COALESCE(MIN(DATEDIFF(MINUTE FROM VWPEDIDOSDELIVERY.DATAABERTURA TO VWPEDIDOSDELIVERY.DATAFECHAMENTO)),0) AS MenorTempo, 
                            COALESCE(MAX(DATEDIFF(MINUTE FROM VWPEDIDOSDELIVERY.DATAABERTURA TO VWPEDIDOSDELIVERY.DATAFECHAMENTO)),0) AS MaiorTempo
                            FROM VWPEDIDOSDELIVERY
                            WHERE VWPEDIDOSDELIVERY.DATAABERTURA BETWEEN @dataInicial AND @dataFinal;";

            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<TempoDelivery>(sql, paramDataInicial, paramDataFinal).FirstOrDefault();
        }

        /// <summary>
        /// Retona a média de pessoas por pedidos, valor médio por pessoa, total de pessoas atendidas, 
        /// total de pessoas vinculadas e total de pessoas no periodo
        /// </summary>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <returns>Retorna um PessoasPorPedido</returns>
        public PessoasPorPedido GetPessoasPorPedido(DateTime dataInicial, DateTime dataFinal)
        {
            // TotalPessoasAtendidas counts distinct customers, using the negated order code as a
            // one-off key for orders without a customer, then adds the extra people beyond the
            // first on each order. Example: order 10 for customer 5 with 2 people, order 11 for
            // customer 5 with 1 person, and order 12 with no customer and 3 people give keys {5,
            // -12} = 2, plus 1+0+2 = 3, so 5 in total. TotalPessoasVinculadas counts orders with a
            // customer, here 2, not distinct customers. NULLIF keeps a zero people total from
            // dividing by zero.
            var sql = @"SELECT COALESCE(CAST(SUM(PEDIDOS.QUANTIDADEPESSOAS) AS DECIMAL(16, 4)) / NULLIF(CAST(COUNT(DISTINCT PEDIDOS.CODIGO) AS DECIMAL(16, 4)),0),0) AS MediaDePessoasPorPedido,
                            COALESCE(CAST(SUM(CAST((VALORTOTALITENS + COALESCE(TotalServico,0) + ValorEntrega - COALESCE(TotalDesconto,0)) AS DECIMAL(16, 4))) AS DECIMAL(16, 4)) / NULLIF(CAST(SUM(PEDIDOS.QUANTIDADEPESSOAS) AS DECIMAL(16, 4)),0),0) AS ValorMedioPorPessoa,
                            COALESCE(COUNT(DISTINCT COALESCE(PEDIDOS.CODIGOCONTATOCLIENTE, PEDIDOS.CODIGO*-1)), 0) + COALESCE(SUM(PEDIDOS.QUANTIDADEPESSOAS-1),0) AS TotalPessoasAtendidas,
                            COALESCE(COUNT(PEDIDOS.CODIGOCONTATOCLIENTE), 0) AS TotalPessoasVinculadas,
                            COALESCE(SUM(PEDIDOS.QUANTIDADEPESSOAS), 0) AS TotalPessoas
                            FROM PEDIDOS
                            WHERE PEDIDOS.DATAABERTURA BETWEEN @dataInicial AND @dataFinal AND PEDIDOS.DATADELETE IS NULL;";

            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<PessoasPorPedido>(sql, paramDataInicial, paramDataFinal).FirstOrDefault();
        }

        /// <summary>
        /// Retorna uma lista do tipo PedidosPorDiaSemana no periodo
        /// </summary>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <returns>Retorna uma lista do tipo PedidosPorDiaSemana</returns>
        public List<PedidosPorDiaSemana> GetPedidosPorDiaSemana(DateTime dataInicial, DateTime dataFinal)
        {
            // In Firebird, EXTRACT(WEEKDAY) returns 0 for Sunday through 6 for Saturday, which is
            // the order the CASE labels follow. Grouping is on the number, so at most seven rows
            // come back, one for each weekday that has orders.
            var sql = @"SELECT 
                            EXTRACT(WEEKDAY FROM VWPEDIDOS.DATAABERTURA) AS DiaNumero,
                            CASE EXTRACT(WEEKDAY FROM VWPEDIDOS.DATAABERTURA)
		                            WHEN 0 THEN 'Domingo'
		                            WHEN 1 THEN 'Segunda'
		                            WHEN 2 THEN 'Terça-feira'
		                            WHEN 3 THEN 'Quarta-feira'
		                            WHEN 4 THEN 'Quinta-feira'
		                            WHEN 5 THEN 'Sexta'
		                            WHEN 6 THEN 'Sábado'
                                    END
 	                               AS Dia, 
                             COALESCE(COUNT(DISTINCT VWPEDIDOS.CODIGO),0) AS Qtd, 
                             COALESCE(SUM(CAST((VALORTOTALITENS + COALESCE(TotalServico,0) + ValorEntrega - COALESCE(TotalDesconto,0)) AS DECIMAL(16, 4))),0) AS Valor
                            FROM VWPEDIDOS
                            WHERE VWPEDIDOS.DATAABERTURA BETWEEN @dataInicial AND @dataFinal
                            GROUP BY DiaNumero;";

            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<PedidosPorDiaSemana>(sql, paramDataInicial, paramDataFinal).ToList();
        }

        /// <summary>
        /// Retorna uma lista do tipo PedidosPorHoraDia no periodo
        /// </summary>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <returns>Retorna uma lista do tipo PedidosPorHoraDia</returns>
        public List<PedidosPorHoraDia> GetPedidosPorHoraDia(DateTime dataInicial, DateTime dataFinal)
        {
            // HoraNumero is the opening hour from 0 to 23, and Hora is the same number with 'h'
            // appended, e.g. 14 becomes '14h'. Hours with no orders have no row.
            var sql = @"SELECT 
                            EXTRACT(HOUR FROM VWPEDIDOS.DATAABERTURA) AS HoraNumero,
                            (EXTRACT(HOUR FROM VWPEDIDOS.DATAABERTURA)||'h') AS Hora, 
                            COALESCE(COUNT(DISTINCT VWPEDIDOS.CODIGO),0) AS Qtd, 
                            COALESCE(SUM(CAST((VALORTOTALITENS + COALESCE(TotalServico,0) + ValorEntrega - COALESCE(TotalDesconto,0)) AS DECIMAL(16, 4))),0) AS Valor
                            FROM VWPEDIDOS
                            WHERE VWPEDIDOS.DATAABERTURA BETWEEN @dataInicial AND @dataFinal
                            GROUP BY HoraNumero;";

            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<PedidosPorHoraDia>(sql, paramDataInicial, paramDataFinal).ToList();
        }

        /// <summary>
        /// Retorna uma lista do tipo PedidosPorTipo no periodo
        /// </summary>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <returns>Retorna uma lista do tipo PedidosPorTipo</returns>
        public List<PedidosPorTipo> GetPedidosPorTipo(DateTime dataInicial, DateTime dataFinal)
        {
            // Unlike the other range queries, this one filters on closing time, so orders still
            // open are left out. The CASE is tested top to bottom: NUMERO -2 is 'Caixa', -1 is
            // 'Balcão', and 0 with a matching Delivery row is 'Delivery'. Anything else, including
            // NUMERO 0 with no Delivery row, falls into 'Mesa/Comanda'. Valor has no COALESCE, so
            // a group whose every total is NULL returns NULL.
            var sql = @"SELECT 
                             CASE
                                WHEN PEDIDOS.NUMERO = -2 THEN 'Caixa'
                                WHEN PEDIDOS.NUMERO = -1 THEN 'Balcão'
                                WHEN (PEDIDOS.NUMERO = 0 AND Delivery.CODIGOPEDIDO IS NOT NULL) THEN 'Delivery'
                                ELSE 'Mesa/Comanda'
                             END AS Tipo, 
                             COALESCE(COUNT(DISTINCT PEDIDOS.CODIGO),0) AS Qtd, 
                             sum(cast(PEDIDOS.VALORTOTALITENS + coalesce(PEDIDOS.TotalServico, 0) + PEDIDOS.ValorEntrega - coalesce(PEDIDOS.TotalDesconto, 0) as decimal(16, 4))) as Valor
                            FROM PEDIDOS
                            LEFT JOIN Delivery ON PEDIDOS.Codigo = Delivery.CodigoPedido
                            WHERE PEDIDOS.DATAFECHAMENTO BETWEEN @dataInicial AND @dataFinal AND PEDIDOS.DATADELETE IS NULL
                            GROUP BY Tipo;";

            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<PedidosPorTipo>(sql, paramDataInicial, paramDataFinal).ToList();
        }

        /// <summary>
        /// Retorna uma lista do tipo PedidosPorStatus no periodo
        /// </summary>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <returns>Retorna uma lista do tipo PedidosPorStatus</returns>
        public List<PedidosPorStatus> GetPedidosPorStatus(DateTime dataInicial, DateTime dataFinal)
        {
            // The fiado test comes first, so an order with CODIGOCONTATOFIADO set is reported as
            // 'Finalizado Fiado' even when it also has a closing date. Only orders with neither
            // value are 'Em Aberto'.
            var sql = @"SELECT 
                             CASE
                               WHEN VWPEDIDOS.CODIGOCONTATOFIADO IS NOT NULL THEN 'Finalizado Fiado'
                               WHEN VWPEDIDOS.DATAFECHAMENTO IS NOT NULL THEN 'Finalizado Pago'
                               ELSE 'Em Aberto'
                            END AS Status,
                             COALESCE(COUNT(DISTINCT VWPEDIDOS.CODIGO),0) AS Qtd, 
                             COALESCE(SUM(CAST((VWPEDIDOS.VALORTOTALITENS + COALESCE(VWPEDIDOS.TOTALSERVICO,0) + VWPEDIDOS.VALORENTREGA - COALESCE(VWPEDIDOS.TOTALDESCONTO,0)) AS DECIMAL(16, 4))),0) AS Valor
                            FROM VWPEDIDOS
                            WHERE VWPEDIDOS.DATAABERTURA BETWEEN @dataInicial AND @dataFinal
                            GROUP BY Status;";

            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<PedidosPorStatus>(sql, paramDataInicial, paramDataFinal).ToList();
        }

        /// <summary>
        /// Retorna a quantidade de itens e pedidos excluídos no periodo
        /// </summary>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <returns>Retorna um PedidosItensPedidoExcluidos</returns>
        public PedidosItensPedidoExcluidos GetPedidosItensPedidoExcluidos(DateTime dataInicial, DateTime dataFinal)
        {
            

            // Starts from LOG rows, so only deletions that were logged can be counted. The WHERE
            // on the left-joined columns keeps a log row only if it links to an order deleted in
            // range or an item deleted in range. An item deletion also counts its log row's
            // CODIGOPEDIDO toward QtdPedidosExcluidos. Counts are distinct, so several log rows
            // for the same order or item count once.
            var sql = @"SELECT 
                            COALESCE(COUNT(DISTINCT LOG.CODIGOPEDIDO),0) AS QtdPedidosExcluidos, 
                            COALESCE(COUNT(DISTINCT LOG.CODIGOITEMPEDIDO),0) AS QtdItensPedidoExcluidos
                            FROM LOG
                            LEFT JOIN PEDIDOS ON PEDIDOS.CODIGO = LOG.CODIGOPEDIDO
                            LEFT JOIN ITENSPEDIDO ON ITENSPEDIDO.CODIGO = LOG.CODIGOITEMPEDIDO
                            WHERE ((PEDIDOS.DATADELETE BETWEEN @dataInicial AND @dataFinal) OR (ITENSPEDIDO.DATADELETE BETWEEN @dataInicial AND @dataFinal));";

            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<PedidosItensPedidoExcluidos>(sql, paramDataInicial, paramDataFinal).FirstOrDefault();
        }

        /// <summary>
        /// Retorna lista de pedidos no periodo
        /// </summary>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <returns>Retorna uma lista do tipo PedidosLista</returns>
        public List<PedidosLista> GetPedidosLista(DateTime dataInicial, DateTime dataFinal)
        {
            // One row per non-deleted order opened in the range. The GROUP BY repeats every
            // non-aggregated column so that SUM can total the item quantities per order. The item
            // join is a LEFT JOIN that skips deleted items and item types 2, 3 and 6, so an order
            // with no remaining items still appears, with QtdItens NULL. The NOME columns are NULL
            // when the order has no customer or colleague.
            var sql = @"SELECT
                            PEDIDOS.CODIGO AS Codigo,
                            PEDIDOS.NUMERO AS Numero,
                            PEDIDOS.CODIGOCONTATOFIADO AS CodigoContatoFiado,
                            col.NOME AS NomeColaborador,
                            cli.NOME AS NomeCliente,
                            PEDIDOS.DATAABERTURA AS DataAbertura,
                            PEDIDOS.DATAFECHAMENTO AS DataFechamento,
                            PEDIDOS.DATADELETE AS DataDelete,
                            PEDIDOS.VALORENTREGA AS ValorEntrega,
                            PEDIDOS.VALORTOTALITENS AS ValorTotalItens,
                            PEDIDOS.TOTALDESCONTO AS TotalDesconto,
                            PEDIDOS.TOTALSERVICO AS TotalServico,
                            SUM(ITENSPEDIDO.QUANTIDADE) AS QtdItens

                            FROM PEDIDOS
                            LEFT JOIN CONTATOS cli ON cli.CODIGO = PEDIDOS.CODIGOCONTATOCLIENTE
                            LEFT JOIN CONTATOS col ON col.CODIGO = PEDIDOS.CODIGOCOLABORADOR
                            LEFT JOIN ITENSPEDIDO ON ITENSPEDIDO.CODIGOPEDIDO = PEDIDOS.CODIGO 
	                            AND ITENSPEDIDO.CODIGOITEMPEDIDOTIPO NOT IN (2, 3, 6) AND ITENSPEDIDO.DATADELETE IS NULL 
                            WHERE 
                             PEDIDOS.DATADELETE IS NULL 
                             AND Pedidos.DataAbertura BETWEEN @dataInicial AND @dataFinal
                            GROUP BY Codigo, Numero, CodigoContatoFiado, NomeColaborador, NomeCliente, DataAbertura, DataFechamento, DataDelete, ValorEntrega, ValorTotalItens, TotalDesconto, TotalServico;";

            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<PedidosLista>(sql, paramDataInicial, paramDataFinal).ToList();
        }

        /// <summary>
        /// Retorna lista de pedidos excluídos no periodo
        /// </summary>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <returns>Retorna uma lista do tipo PedidosLista</returns>
        public List<PedidosLista> GetPedidosListaExcluidos(DateTime dataInicial, DateTime dataFinal)
        {
            // Same columns and grouping as GetPedidosLista, but only for deleted orders. The item
            // join does not filter on the item's own DATADELETE, so items deleted with or before
            // the order are still summed in QtdItens.
            var sql = @"SELECT
                            PEDIDOS.CODIGO AS Codigo,
                            PEDIDOS.NUMERO AS Numero,
                            PEDIDOS.CODIGOCONTATOFIADO AS CodigoContatoFiado,
                            col.NOME AS NomeColaborador,
                            cli.NOME AS NomeCliente,
                            PEDIDOS.DATAABERTURA AS DataAbertura,
                            PEDIDOS.DATAFECHAMENTO AS DataFechamento,
                            PEDIDOS.DATADELETE AS DataDelete,
                            PEDIDOS.VALORENTREGA AS ValorEntrega,
                            PEDIDOS.VALORTOTALITENS AS ValorTotalItens,
                            PEDIDOS.TOTALDESCONTO AS TotalDesconto,
                            PEDIDOS.TOTALSERVICO AS TotalServico,
                            SUM(ITENSPEDIDO.QUANTIDADE) AS QtdItens

                            FROM PEDIDOS
                            LEFT JOIN CONTATOS cli ON cli.CODIGO = PEDIDOS.CODIGOCONTATOCLIENTE
                            LEFT JOIN CONTATOS col ON col.CODIGO = PEDIDOS.CODIGOCOLABORADOR
                            LEFT JOIN ITENSPEDIDO ON ITENSPEDIDO.CODIGOPEDIDO = PEDIDOS.CODIGO 
	                            AND ITENSPEDIDO.CODIGOITEMPEDIDOTIPO NOT IN (2, 3, 6)  

                            WHERE 
                             PEDIDOS.DATADELETE IS NOT NULL 
                             AND Pedidos.DataAbertura BETWEEN @dataInicial AND @dataFinal
                            GROUP BY Codigo, Numero, CodigoContatoFiado, NomeColaborador, NomeCliente, DataAbertura, DataFechamento, DataDelete, ValorEntrega, ValorTotalItens, TotalDesconto, TotalServico;";

            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<PedidosLista>(sql, paramDataInicial, paramDataFinal).ToList();
        }

        /// <summary>
        /// Retorna lista do tipo ItensPedidoProduto no periodo referente a CodigoProdutoOuProdutoDetalhe 
        /// considerando CodigoProdutoDetalhe 
        /// </summary>
        /// <param name="codigoProdutoOuProdutoDetalhe"></param>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <param name="utilizarProdutoDetalhe"></param>
        /// <returns>Retorna uma lista do tipo ItensPedidoProduto</returns>
        public List<ItensPedidoProduto> GetItensPedidosItensPorProdutoPeriodo(int codigoProdutoOuProdutoDetalhe, DateTime dataInicial, DateTime dataFinal, bool utilizarProdutoDetalhe = true)
        {
            // Faz isso para poder passar o nome da coluna como parâmetro
            string colunaUtilizada = utilizarProdutoDetalhe ? "CodigoProdutoDetalhe" : "CodigoProduto";

            // The column name is spliced into the SQL text because a parameter can stand only for
            // a value, not for a column. It can only ever be one of the two literals chosen above,
            // while the product code and dates still go in as parameters. Each row is one sold
            // item with quantity above zero. Example: quantity 2, unit price 10, cost 6 gives
            // TotalCusto 12, TotalVenda 20 and LucroLiquido 8. Items with no type are labelled
            // 'Produto'.
            var sql = @"SELECT 
                          Pedidos.Codigo AS CodigoPedido, DataAbertura, Quantidade, ValorUnitario, PrecoCusto,
                          CAST(Quantidade * PrecoCusto AS DECIMAL(16, 4)) AS TotalCusto, 
                          CAST(Quantidade * ValorUnitario AS DECIMAL(16, 4)) AS TotalVenda, 
                          CAST(Quantidade * (ValorUnitario - PrecoCusto) AS DECIMAL(16, 4)) AS LucroLiquido,
                          IIF(ItensPedido.CodigoItemPedidoTipo IS NULL, 'Produto', ItemPedidoTipo.Descricao) AS TipoDeItem,
                          ItensPedido.TEMPOENTREGAMINUTOS, ItensPedido.TEMPOPRODUCAOMINUTOS
                      FROM Pedidos 
                      INNER JOIN ItensPedido ON Pedidos.Codigo = ItensPedido.CodigoPedido 
                      LEFT JOIN ItemPedidoTipo ON ItemPedidoTipo.Codigo = ItensPedido.CodigoItemPedidoTipo
                      WHERE 
                          ItensPedido." + colunaUtilizada + @" = @codigoProdutoOuProdutoDetalhe
                          AND DataAbertura BETWEEN @dataInicial AND @dataFinal
                          AND Pedidos.DataDelete IS NULL
                          AND ItensPedido.DataDelete IS NULL and
                          ItensPedido.Quantidade > 0
                      ORDER BY 
                          Pedidos.Codigo, ItensPedido.Codigo";

            // The names given here must match the @ placeholders in the SQL text for the provider
            // to bind them.
            var paramProduto = new FbParameter("@codigoProdutoOuProdutoDetalhe", codigoProdutoOuProdutoDetalhe);
            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<ItensPedidoProduto>(sql, paramProduto, paramDataInicial, paramDataFinal).ToList();
        }

        /// <summary>
        /// retorna lista do tipo ItensPedidoProduto no periodo dos ingredientes vinculados
        /// ao Insumo específico através das fichas técnicas vinculadas
        /// </summary>
        /// <param name="codigoProdutoDetalhe"></param>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <returns>Retorna uma lista do tipo ItensPedidoProduto</returns>
        public List<ItensPedidoProduto> GetItensPedidosVinculadosInsumoEspecificoPeriodo(int codigoProdutoDetalhe, DateTime dataInicial, DateTime dataFinal)
        {
            // Finds sold items whose product detail has a technical-sheet row in PRODUTOFICHA
            // naming the given detail as a component. The rows describe the sold items themselves,
            // not quantities of the component. Unlike the per-product query, items with zero or
            // negative quantity are not filtered out.
            var sql = @"SELECT 
                            Pedidos.Codigo AS CodigoPedido, Pedidos.DataAbertura, ItensPedido.Quantidade, ItensPedido.ValorUnitario, ItensPedido.PrecoCusto,
                            CAST(ItensPedido.Quantidade * ItensPedido.PrecoCusto AS DECIMAL(16, 4)) AS TotalCusto, 
                            CAST(ItensPedido.Quantidade * ItensPedido.ValorUnitario AS DECIMAL(16, 4)) AS TotalVenda, 
                            CAST(ItensPedido.Quantidade * (ValorUnitario - PrecoCusto) AS DECIMAL(16, 4)) AS LucroLiquido,
                            IIF(ItensPedido.CodigoItemPedidoTipo IS NULL, 'Produto', ItemPedidoTipo.Descricao) AS TipoDeItem
                        FROM Pedidos 
                          INNER JOIN ItensPedido ON Pedidos.Codigo = ItensPedido.CodigoPedido 
                          LEFT JOIN ItemPedidoTipo ON ItemPedidoTipo.Codigo = ItensPedido.CodigoItemPedidoTipo
                          INNER JOIN PRODUTOFICHA ON PRODUTOFICHA.CODIGOPRODUTODETALHE = ITENSPEDIDO.CODIGOPRODUTODETALHE AND PRODUTOFICHA.CODIGOPRODUTODETALHEITEM = @codigoProdutoDetalhe
                        WHERE DataAbertura BETWEEN @dataInicial AND @dataFinal
                            AND Pedidos.DataDelete IS NULL
                            AND ItensPedido.DataDelete IS NULL
                        ORDER BY Pedidos.Codigo, ItensPedido.Codigo;";

            var paramCodProduto = new FbParameter("@codigoProdutoDetalhe", codigoProdutoDetalhe);
            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<ItensPedidoProduto>(sql, paramCodProduto, paramDataInicial, paramDataFinal).ToList();
        }

        /// <summary>
        /// retorna lista do tipo ItensPedidoProduto no periodo 
        /// os combos vendidos junto a CodigoProdutoOuProdutoDetalhe 
        /// </summary>
        /// <param name="codigoProdutoOuProdutoDetalhe"></param>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <returns>Retorna uma lista do tipo ItensPedidoProduto</returns>
        public List<ItensPedidoProduto> GetItensPedidosItensPorComboPeriodo(int codigoProdutoOuProdutoDetalhe, DateTime dataInicial, DateTime dataFinal)
        {
            // The derived table totals, for each parent item, its type-4 child rows that have
            // positive quantity, are not deleted and belong to orders opened in the range. Each
            // parent item of the requested product detail is then reported as quantity 1 with
            // those child totals. Example: children of 2 × (value 5, cost 3) and 1 × (value 4,
            // cost 1) give CustoTotal 7, LucroBruto 14 and LucroLiquido 7, and ValorUnitario and
            // PrecoCusto repeat LucroBruto and CustoTotal. Parents without qualifying children or
            // without an item type drop out through the inner joins.
            var sql = @"SELECT 
                          Pedidos.Codigo AS CodigoPedido, DataAbertura, 1 AS Quantidade, ItensCombo.LucroBruto AS ValorUnitario, ItensCombo.CustoTotal AS PrecoCusto,

                          ItensCombo.CustoTotal AS TotalCusto, 
                          ItensCombo.LucroBruto AS TotalVenda, 
                          ItensCombo.LucroLiquido AS LucroLiquido,
                          ItemPedidoTipo.Descricao AS TipoDeItem
                      FROM Pedidos 
                        INNER JOIN ItensPedido ON Pedidos.Codigo = ItensPedido.CodigoPedido 
                        INNER JOIN ItemPedidoTipo ON ItemPedidoTipo.Codigo = ItensPedido.CodigoItemPedidoTipo
                        INNER JOIN
                        (SELECT 
                        ITENSPEDIDO.CODIGOPAI, 
                        CAST(AVG(ItensPedido.PrecoCusto) AS DECIMAL(16, 4)) AS CustoMedio,
                        CAST(SUM(ItensPedido.Quantidade * ItensPedido.PrecoCusto) AS DECIMAL(16, 4)) AS CustoTotal,
                        CAST(SUM(ItensPedido.Quantidade * ItensPedido.ValorUnitario) AS DECIMAL(16, 4)) AS LucroBruto,
                        CAST(SUM(ItensPedido.Quantidade * (ItensPedido.ValorUnitario - ItensPedido.PrecoCusto)) AS DECIMAL(16, 4)) AS LucroLiquido
                        FROM ITENSPEDIDO
                        INNER JOIN PEDIDOS ON PEDIDOS.CODIGO = ITENSPEDIDO.CODIGOPEDIDO
                        WHERE ITENSPEDIDO.CODIGOITEMPEDIDOTIPO = 4 AND ITENSPEDIDO.CODIGOPAI IS NOT NULL
                        AND ITENSPEDIDO.QUANTIDADE > 0 AND ITENSPEDIDO.DATADELETE IS NULL
                        AND PEDIDOS.DATAABERTURA BETWEEN @dataInicial AND @dataFinal
                        GROUP BY ITENSPEDIDO.CODIGOPAI
                        ) AS ItensCombo ON ItensCombo.CodigoPai = ITENSPEDIDO.CODIGO
                      WHERE 
                          ItensPedido.CodigoProdutoDetalhe = @codigoProdutoOuProdutoDetalhe
                          AND DataAbertura BETWEEN @dataInicial AND @dataFinal
                          AND Pedidos.DataDelete IS NULL
                          AND ItensPedido.DataDelete IS NULL
                      ORDER BY Pedidos.Codigo, ItensPedido.Codigo";

            var paramProduto = new FbParameter("@codigoProdutoOuProdutoDetalhe", codigoProdutoOuProdutoDetalhe);
            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<ItensPedidoProduto>(sql, paramProduto, paramDataInicial, paramDataFinal).ToList();
        }

        /// <summary>
        /// Retorna a quantidade de itens por pedido no periodo
        /// </summary>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <returns>Retorna um ItensPorPedido</returns>
        public ItensPorPedido GetItensPorPedidoMedia(DateTime dataInicial, DateTime dataFinal)
        {
            // Both counts are integers, so Firebird performs integer division and truncates.
            // Example: 7 items over 2 orders gives MediaItensPed 3, not 3.5. Deleted items are
            // excluded by the join, but the order's own DATADELETE is not checked here. NULLIF
            // with COALESCE turns an empty range into 0 instead of a division error.
            var sql = @"SELECT COUNT(ite.CODIGO) as QtdeItens, COUNT(DISTINCT ped.CODIGO) as QtdePedidos, 
                            COALESCE(COUNT(ite.CODIGO) / NULLIF(COUNT(DISTINCT ped.CODIGO), 0), 0) as MediaItensPed
                           FROM Pedidos ped
                            INNER JOIN ItensPedido ite ON ped.Codigo = ite.CodigoPedido AND ite.DataDelete Is Null
                           WHERE ped.DATAABERTURA BETWEEN @dataInicial AND @dataFinal;";



            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);



            return db.Database.SqlQuery<ItensPorPedido>(sql, paramDataInicial, paramDataFinal).FirstOrDefault();
        }

        /// <summary>
        /// retorna total de pedidos cancelados
        /// </summary>
        /// <param name="dataInicial"></param>
        /// <param name="dataFinal"></param>
        /// <returns>Retorna um TotalPedidos</returns>
        public TotalPedidos GetTotalPedidosCancelados(DateTime dataInicial, DateTime dataFinal)
        {
            // Returns the TotalPedidos shape with constant zeros in every column but the count of
            // deleted orders opened in the range. This lets the same model type carry the
            // cancelled total. COUNT with no GROUP BY gives one row, with 0 when nothing matches.
            var sql = @"SELECT 0 AS Qtd, 0 AS QuantidadeMediaItensPorPedido, 0 AS Valor,
                            0 AS ValorServico, 0 AS ValorDesconto, 0 AS ValorMedio,
                            COUNT(Pedidos.codigo) AS QtdePedidosExcluidos
                           FROM PEDIDOS
                           WHERE PEDIDOS.DATAABERTURA BETWEEN @dataInicial AND @dataFinal AND PEDIDOS.DATADELETE IS NOT NULL;";

            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<TotalPedidos>(sql, paramDataInicial, paramDataFinal).FirstOrDefault();
        }

        /// <summary>
        /// Returns each day's closed-order value per order type, using the same type rules as
        /// GetPedidosPorTipo, over the 30 days ending at dataFinal.
        /// </summary>
        public List<PedidosPorTipoPorDia> GetPedidosPorTipoPorDia(DateTime dataInicial, DateTime dataFinal)
        {
            // The caller's dataInicial is replaced, so the window is always from 30 days before
            // dataFinal up to dataFinal, whatever start was passed in.
            dataInicial = dataFinal.AddDays(-30);

            // DiaMes pads day and month to two digits by prefixing '00' and keeping the last two
            // characters, e.g. day 5 gives '005' and then '05', giving text like '05/03'. Rows are
            // grouped and sorted on that text and the type, and filtered by closing time, so open
            // orders are left out.
            var sql = @"SELECT 
                                CASE
                                WHEN VWPEDIDOS.NUMERO = -2 THEN 'Caixa'
                                WHEN VWPEDIDOS.NUMERO = -1 THEN 'Balcão'
                                WHEN (VWPEDIDOS.NUMERO = 0 AND Delivery.CODIGOPEDIDO IS NOT NULL) THEN 'Delivery'
                                ELSE 'Mesa/Comanda'
                                END AS Tipo,
                                RIGHT('00' || EXTRACT(Day FROM VWPEDIDOS.DATAFECHAMENTO), 2) || '/' || RIGHT('00' || EXTRACT(MONTH FROM VWPEDIDOS.DATAFECHAMENTO), 2) AS DiaMes,
                                sum(cast(VWPEDIDOS.VALORTOTALITENS + coalesce(VWPEDIDOS.TotalServico, 0) + VWPEDIDOS.ValorEntrega - coalesce(VWPEDIDOS.TotalDesconto, 0) as decimal(16, 4))) as Valor
                            FROM VWPEDIDOS
                            LEFT JOIN Delivery ON VWPEDIDOS.Codigo = Delivery.CodigoPedido
                            WHERE VWPEDIDOS.DATAFECHAMENTO BETWEEN @dataInicial AND @dataFinal
                            GROUP BY DiaMes, Tipo
                            Order By DiaMes, Tipo;";

            
            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<PedidosPorTipoPorDia>(sql, paramDataInicial, paramDataFinal).ToList();
        }
    }
}
