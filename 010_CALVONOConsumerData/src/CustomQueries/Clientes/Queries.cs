/*
 * Runs the customer report queries against the Firebird database through the injected context.
 * Each method holds a fixed SQL text, binds its date bounds as named FbParameter values, and turns
 * the rows into the matching model list with SqlQuery and ToList. The class keeps no state beyond
 * the context, so the methods can be called in any order.
 */
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.CustomQueries.Clientes.Models;
using CALVONO.Consumer.Data.Entities;
using System.Collections.Generic;
using System.Linq;
using System;

namespace CALVONO.Consumer.Data.CustomQueries.Clientes
{
    public class Queries
    {
        /// <summary>
        /// Every query uses this context, which is set once in the constructor.
        /// </summary>
        private ConsumerContext db;

        public Queries(ConsumerContext consumerContext)
        {
            db = consumerContext;
        }

        #region Clientes
        /// <summary>
        /// Counts distinct contacts of type CF by the day they were inserted. Both bounds are
        /// inclusive, so if DATAINSERT carries a time of day, a dataFinal at midnight leaves out
        /// later inserts on that last day. Days with no inserts give no row.
        /// </summary>
        public List<ClientesPorDia> GetClientesPorDia(DateTime dataInicial, DateTime dataFinal)
        {
            var query = @"SELECT CAST(CONTATOS.DATAINSERT AS DATE) AS Data, COALESCE(COUNT(DISTINCT CONTATOS.CODIGO),0) AS Qtd
FROM CONTATOS
WHERE CONTATOS.DATAINSERT BETWEEN @dataInicial AND @dataFinal AND CONTATOS.TIPO = 'CF'
GROUP BY Data;";

            // The names match the @ placeholders, so the dates reach the SQL as parameters rather
            // than as text.
            var p0 = new FbParameter("@dataInicial", dataInicial);
            var p1 = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<ClientesPorDia>(query, p0, p1).ToList();
        }

        /// <summary>
        /// Ages come from DATEDIFF in years up to today. Only values from 2 to 149 are kept, so an
        /// age of 1 or 150 is dropped, and rows are grouped and sorted ascending by age.
        /// </summary>
        public List<ClientesPorIdade> GetClientesPorIdade()
        {
            var query = @"SELECT DateDiff(Year, CONTATOS.DATANASCIMENTO, Current_Date) Idade, 
COUNT(DISTINCT CONTATOS.CODIGO) AS Qtd
FROM CONTATOS
WHERE CONTATOS.TIPO = 'CF' 
AND CONTATOS.DATANASCIMENTO IS NOT NULL
AND DateDiff(Year, CONTATOS.DATANASCIMENTO, Current_Date) > 1 AND DateDiff(Year, CONTATOS.DATANASCIMENTO, Current_Date) < 150
GROUP BY Idade
ORDER BY Idade;";

            return db.Database.SqlQuery<ClientesPorIdade>(query).ToList();
        }

        /// <summary>
        /// Gives the same age buckets, but only for contacts inserted within the inclusive range.
        /// Age is still measured to today, not to the range.
        /// </summary>
        public List<ClientesPorIdade> GetClientesPorIdade(DateTime dataInicial, DateTime dataFinal)
        {
            var query = @"SELECT DateDiff(Year, CONTATOS.DATANASCIMENTO, Current_Date) Idade, 
COUNT(DISTINCT CONTATOS.CODIGO) AS Qtd
FROM CONTATOS
WHERE CONTATOS.TIPO = 'CF' 
AND CONTATOS.DATANASCIMENTO IS NOT NULL
AND DateDiff(Year, CONTATOS.DATANASCIMENTO, Current_Date) > 1 AND DateDiff(Year, CONTATOS.DATANASCIMENTO, Current_Date) < 150
AND CONTATOS.DATAINSERT BETWEEN @dataInicial AND @dataFinal
GROUP BY Idade
ORDER BY Idade;";

            var p0 = new FbParameter("@dataInicial", dataInicial);
            var p1 = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<ClientesPorIdade>(query, p0, p1).ToList();
        }

        /// <summary>
        /// UNION drops the duplicate row when one order reaches a contact by both links, and COUNT
        /// DISTINCT then counts that order once. Deleted contacts and deleted orders are ignored.
        /// </summary>
        public List<ClientesTop> GetClientesTop(DateTime dataInicial, DateTime dataFinal)
        {
            // Orders are counted through two links: directly on the order, and through DELIVERY.
            // Both links are merged before grouping, so each contact appears once with all its
            // orders in the range.
            var query = @"SELECT T.CODIGO, T.NOME, T.FONEPRINCIPAL, COUNT(DISTINCT T.CODIGOPEDIDO) AS QtdPedidos FROM
(SELECT CONTATOS.CODIGO, CONTATOS.NOME, CONTATOS.FONEPRINCIPAL, PEDIDOS.CODIGO AS CODIGOPEDIDO 
FROM CONTATOS
INNER JOIN PEDIDOS ON PEDIDOS.CODIGOCONTATOCLIENTE = CONTATOS.CODIGO AND PEDIDOS.DATADELETE IS NULL
WHERE CONTATOS.DATADELETE IS NULL AND PEDIDOS.DATAABERTURA BETWEEN @dataInicial AND @dataFinal
UNION
SELECT CONTATOS.CODIGO, CONTATOS.NOME, CONTATOS.FONEPRINCIPAL, PEDIDOS.CODIGO AS CODIGOPEDIDO 
FROM CONTATOS
INNER JOIN DELIVERY ON DELIVERY.CODIGOCONTATO = CONTATOS.CODIGO
INNER JOIN PEDIDOS ON PEDIDOS.CODIGO = DELIVERY.CODIGOPEDIDO AND PEDIDOS.DATADELETE IS NULL
WHERE CONTATOS.DATADELETE IS NULL AND PEDIDOS.DATAABERTURA BETWEEN @dataInicial AND @dataFinal
) T
GROUP BY T.CODIGO, T.NOME, T.FONEPRINCIPAL
ORDER BY QtdPedidos DESC;";

            var p0 = new FbParameter("@dataInicial", dataInicial);
            var p1 = new FbParameter("@dataFinal", dataFinal);

            // Take(100) keeps the 100 contacts with the most orders, and ties at the cut come in
            // no set order.
            return db.Database.SqlQuery<ClientesTop>(query, p0, p1).Take(100).ToList();
        }

        /// <summary>
        /// Orders are not limited by date before grouping, so QtdPedidos counts every non-deleted
        /// order of the contact. For example, a last order 100 days ago inside the range is kept,
        /// while one exactly 90 days ago is not. The newest last order comes first.
        /// </summary>
        public List<ClientesInativos> GetClientesInativos(DateTime dataInicial, DateTime dataFinal)
        {
            // Each row's ULTIMOPEDIDO is the latest order through either link. A row is kept when
            // that order is more than 90 days before today and falls within the inclusive range.
            var query = @"SELECT * FROM
(SELECT T.CODIGO, T.NOME, T.FONEPRINCIPAL, COUNT(DISTINCT T.CODIGOPEDIDO) AS QtdPedidos, MAX(T.DATAABERTURA) AS ULTIMOPEDIDO FROM
(SELECT CONTATOS.CODIGO, CONTATOS.NOME, CONTATOS.FONEPRINCIPAL, PEDIDOS.CODIGO AS CODIGOPEDIDO, PEDIDOS.DATAABERTURA 
FROM CONTATOS
INNER JOIN PEDIDOS ON PEDIDOS.CODIGOCONTATOCLIENTE = CONTATOS.CODIGO AND PEDIDOS.DATADELETE IS NULL
WHERE CONTATOS.DATADELETE IS NULL
UNION
SELECT CONTATOS.CODIGO, CONTATOS.NOME, CONTATOS.FONEPRINCIPAL, PEDIDOS.CODIGO AS CODIGOPEDIDO, PEDIDOS.DATAABERTURA 
FROM CONTATOS
INNER JOIN DELIVERY ON DELIVERY.CODIGOCONTATO = CONTATOS.CODIGO
INNER JOIN PEDIDOS ON PEDIDOS.CODIGO = DELIVERY.CODIGOPEDIDO AND PEDIDOS.DATADELETE IS NULL
WHERE CONTATOS.DATADELETE IS NULL 
) T
GROUP BY T.CODIGO, T.NOME, T.FONEPRINCIPAL
) I
WHERE DATEDIFF(DAY FROM ULTIMOPEDIDO TO CURRENT_DATE) > 90 AND ULTIMOPEDIDO BETWEEN @dataInicial AND @dataFinal
ORDER BY ULTIMOPEDIDO DESC;";

            var p0 = new FbParameter("@dataInicial", dataInicial);
            var p1 = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<ClientesInativos>(query, p0, p1).ToList();
        }
        #endregion
    }
}
