/*
 * Builds an activity timeline for a date range and reads the database server clock, both through
 * raw SQL run on one shared Entity Framework context. GetLinhaDoTempo joins nine event selects
 * with UNION and maps each row by column alias onto LinhaDoTempo. It then sorts the rows newest
 * first in memory. ObterDataHoraServidor returns the server's current timestamp instead of the
 * local machine's.
 */
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.CustomQueries.Geral.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALVONO.Consumer.Data.CustomQueries.Geral
{
    public class Queries
    {
        /// <summary>
        /// Context passed in by the caller and used by both methods; this class never disposes it.
        /// </summary>
        private ConsumerContext db;

        public Queries(ConsumerContext consumerContext)
        {
            this.db = consumerContext;
        }

        /// <summary>
        /// Both bounds are inclusive because every branch filters with BETWEEN. A row whose event
        /// date is NULL fails BETWEEN, so no row reaches the non-nullable DataEvento without a
        /// value.
        /// </summary>
        public List<LinhaDoTempo> GetLinhaDoTempo(DateTime dataInicial, DateTime dataFinal)
        {
            // Each branch must produce the same nine aliases in the same order: UNION matches
            // columns by position, and the mapping to LinhaDoTempo matches them by name. UNION,
            // not UNION ALL, drops rows that are identical in every column, so two equal events at
            // the same instant appear once. The CASE on NUMERO repeats the rule in
            // PedidosLista.Tipo: -2 is Caixa, -1 is Balcão, 0 is Delivery, and anything else is
            // Mesa/Comanda. Item text is the quantity, 'x ' and the product name, and for
            // additions also ' R$ ' and the unit price. A NULL in any of these parts makes the
            // whole text NULL.
            var query = @"SELECT 'Abertura de Pedido' AS Evento, VWPEDIDOS.DATAABERTURA AS DataEvento, VWPEDIDOS.NOMECOLABORADOR AS Colaborador, 
'Tipo' AS Detalhe1, CASE VWPEDIDOS.NUMERO		
		WHEN -2 THEN 'Caixa'
		WHEN -1 THEN 'Balcão'
		WHEN 0 THEN 'Delivery'
		ELSE 'Mesa/Comanda'		
        END
 	   AS Detalhe1Desc, 'Cód. Ped.' AS Detalhe2, VWPEDIDOS.CODIGO AS Detalhe2Desc,
'' AS Detalhe3, '' AS Detalhe3Desc
FROM VWPEDIDOS
WHERE VWPEDIDOS.DATAABERTURA BETWEEN @dataInicial AND @dataFinal
UNION
SELECT 'Item Adicionado' AS Evento, ITENSPEDIDO.DATAHORACADASTRO AS DataEvento, CONTATOS.NOME AS Colaborador, 
'Item' AS Detalhe1, (ITENSPEDIDO.QUANTIDADE || 'x ' || ITENSPEDIDO.NOMEPRODUTO || ' R$ ' || ITENSPEDIDO.VALORUNITARIO) AS Detalhe1Desc,
'Cód. Ped.' AS Detalhe2, ITENSPEDIDO.CODIGOPEDIDO AS Detalhe2Desc,
'' AS Detalhe3, '' AS Detalhe3Desc
FROM ITENSPEDIDO
LEFT JOIN CONTATOS ON CONTATOS.CODIGO = ITENSPEDIDO.CODIGOCOLABORADOR
WHERE ITENSPEDIDO.DATAHORACADASTRO BETWEEN @dataInicial AND @dataFinal
UNION
SELECT 'Item Excluído' AS Evento, ITENSPEDIDO.DATADELETE AS DataEvento, VWUSUARIOS.NOME  AS Colaborador, 
'Item' AS Detalhe1, (ITENSPEDIDO.QUANTIDADE || 'x ' || ITENSPEDIDO.NOMEPRODUTO) AS Detalhe1Desc,
'Cód. Ped.' AS Detalhe2, ITENSPEDIDO.CODIGOPEDIDO AS Detalhe2Desc,
'Motivo' AS Detalhe3, LOG.MOTIVO AS Detalhe3Desc
FROM ITENSPEDIDO
INNER JOIN LOG ON LOG.CODIGOITEMPEDIDO = ITENSPEDIDO.CODIGO
INNER JOIN VWUSUARIOS ON VWUSUARIOS.CODIGO = LOG.CODIGOUSUARIOLOGIN
WHERE ITENSPEDIDO.DATADELETE BETWEEN @dataInicial AND @dataFinal
UNION
SELECT 'Item Adicionado' AS Evento, VWITENSPEDIDO.DATAHORACADASTRO AS DataEvento, VWITENSPEDIDO.NOMECOLABORADOR AS Colaborador, 
'Item' AS Detalhe1, (VWITENSPEDIDO.QUANTIDADE || 'x ' || VWITENSPEDIDO.NOME || ' R$ ' || VWITENSPEDIDO.VALORUNITARIO) AS Detalhe1Desc,
'Cód. Ped.' AS Detalhe2, VWITENSPEDIDO.CODIGOPEDIDO AS Detalhe2Desc,
'' AS Detalhe3, '' AS Detalhe3Desc
FROM VWITENSPEDIDO
WHERE VWITENSPEDIDO.DATAHORACADASTRO BETWEEN @dataInicial AND @dataFinal
UNION
SELECT 'Item Excluído' AS Evento, ITENSPEDIDO.DATADELETE AS DataEvento, VWUSUARIOS.NOME  AS Colaborador, 
'Item' AS Detalhe1, (ITENSPEDIDO.QUANTIDADE || 'x ' || PRODUTOS.NOME) AS Detalhe1Desc,
'Cód. Ped.' AS Detalhe2, ITENSPEDIDO.CODIGOPEDIDO AS Detalhe2Desc,
'Motivo' AS Detalhe3, LOG.MOTIVO AS Detalhe3Desc
FROM ITENSPEDIDO
INNER JOIN PRODUTOS ON ITENSPEDIDO.CodigoProduto = PRODUTOS.Codigo
INNER JOIN LOG ON LOG.CODIGOITEMPEDIDO = ITENSPEDIDO.CODIGO
INNER JOIN VWUSUARIOS ON VWUSUARIOS.CODIGO = LOG.CODIGOUSUARIOLOGIN
WHERE ITENSPEDIDO.DATADELETE BETWEEN @dataInicial AND @dataFinal
UNION
SELECT 'Pedido Excluído' AS Evento, PEDIDOS.DATADELETE AS DataEvento, VWUSUARIOS.NOME  AS Colaborador, 
'Motivo' AS Detalhe1, LOG.MOTIVO AS Detalhe1Desc, 'Cód. Ped.' AS Detalhe2, PEDIDOS.CODIGO AS Detalhe2Desc,
'' AS Detalhe3, '' AS Detalhe3Desc
FROM PEDIDOS
INNER JOIN LOG ON LOG.CODIGOPEDIDO = PEDIDOS.CODIGO
INNER JOIN VWUSUARIOS ON VWUSUARIOS.CODIGO = LOG.CODIGOUSUARIOLOGIN
WHERE PEDIDOS.DATADELETE BETWEEN @dataInicial AND @dataFinal
UNION
SELECT 'Fechamento de Pedido' AS Evento, VWPEDIDOS.DATAFECHAMENTO AS DataEvento, VWPEDIDOS.NOMECOLABORADOR AS Colaborador, 
'Tipo' AS Detalhe1, CASE VWPEDIDOS.NUMERO		
		WHEN -2 THEN 'Caixa'
		WHEN -1 THEN 'Balcão'
		WHEN 0 THEN 'Delivery'
		ELSE 'Mesa/Comanda'		
        END
 	   AS Detalhe1Desc, 'Cód. Ped.' AS Detalhe2, VWPEDIDOS.CODIGO AS Detalhe2Desc,
'' AS Detalhe3, '' AS Detalhe3Desc
FROM VWPEDIDOS
WHERE VWPEDIDOS.DATAFECHAMENTO BETWEEN @dataInicial AND @dataFinal
UNION
SELECT 'Abertura de Caixa' AS Evento, CAIXA.DATAABERTURA AS DataEvento, VWUSUARIOS.NOME AS Colaborador, 
'Obs.' AS Detalhe1, CAIXA.OBSERVACAO AS Detalhe1Desc, 'Saldo Inicial' AS Detalhe2, CAIXA.SALDOINICIAL AS Detalhe2Desc,
'' AS Detalhe3, '' AS Detalhe3Desc
FROM CAIXA
INNER JOIN VWUSUARIOS ON VWUSUARIOS.CODIGO = CAIXA.CODIGOUSUARIO
WHERE CAIXA.DATAABERTURA BETWEEN @dataInicial AND @dataFinal
UNION
SELECT 'Fechamento de Caixa' AS Evento, CAIXA.DATAFECHAMENTO AS DataEvento, VWUSUARIOS.NOME AS Colaborador, 
'Obs.' AS Detalhe1, CAIXA.OBSERVACAO AS Detalhe1Desc, 'Saldo Final' AS Detalhe2, CAIXA.SALDOFINAL AS Detalhe2Desc,
'' AS Detalhe3, '' AS Detalhe3Desc
FROM CAIXA
INNER JOIN VWUSUARIOS ON VWUSUARIOS.CODIGO = CAIXA.CODIGOUSUARIO
WHERE CAIXA.DATAFECHAMENTO BETWEEN @dataInicial AND @dataFinal;";

            // All nine WHERE clauses in the SQL refer to these two parameter names.
            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            // The SQL has no ORDER BY, so sorting happens here after ToList has loaded every row.
            // OrderByDescending in LINQ to Objects is stable, so rows with equal DataEvento keep
            // the order the database returned them in.
            return db.Database.SqlQuery<LinhaDoTempo>(query, paramDataInicial, paramDataFinal).ToList().OrderByDescending(l => l.DataEvento).ToList();
        }

        /// <summary>
        /// Returns the database server's current timestamp rather than the local machine's clock.
        /// </summary>
        public DateTime ObterDataHoraServidor()
        {
            // CURRENT_TIMESTAMP yields one value per Config row; the table serves only as a row
            // source.
            var query = @"SELECT CURRENT_TIMESTAMP as DataHora FROM Config;";
            // FirstOrDefault takes a single row. If Config is empty, it returns default(DateTime),
            // which is DateTime.MinValue, rather than throwing.
            return db.Database.SqlQuery<DateTime>(query).FirstOrDefault();
        }
    }
}
