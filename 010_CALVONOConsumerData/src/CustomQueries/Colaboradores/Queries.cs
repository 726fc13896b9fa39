/*
 * Produces two collaborator reports for orders opened within a date range, with both bounds
 * inclusive because the SQL uses BETWEEN. Each method runs raw Firebird SQL through the shared
 * context's Database.SqlQuery and materializes the rows with ToList. In both queries an inner
 * subquery totals QUANTIDADE × VALORUNITARIO over the non-deleted items of non-deleted orders. It
 * credits each item to the collaborator recorded on the item, or to the order's collaborator when
 * the item has none. The outer query joins CONTATOS again to read the commission percentage and
 * computes percentage / 100 × subtotal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.CustomQueries.Colaboradores.Models;

namespace CALVONO.Consumer.Data.CustomQueries.Colaboradores
{
    public class Queries
    {
        /// <summary>
        /// Context supplied by the constructor and used by both report methods.
        /// </summary>
        ConsumerContext db;

        public Queries(ConsumerContext consumerContext)
        {
            this.db = consumerContext;
        }

        /// <summary>
        /// Returns one row per order and credited collaborator, so an order whose items name two
        /// collaborators yields two rows. Example: order 10 with 2 × 5.00 from A and 1 × 8.00 from
        /// B gives subtotals 10.0000 and 8.0000, and if A's COMISSAOCOLABORADOR is 10, A's COMISSAO
        /// is 10 / 100 × 10 = 1.0000. Numero -2, -1 and 0 map to 'Caixa', 'Balcao' and 'Delivery',
        /// and any other number is shown as itself and as 'Mesa/Comanda n'. STATUS is 'Finalizado'
        /// when DataFechamento is set.
        /// </summary>
        public List<HistoricoDeAtendimento> GetHistoricoAtendimento(DateTime dataInicial, DateTime dataFinal)
        {
            string sql = @"SELECT tmp.CODIGOPEDIDO, tmp.DATAABERTURA, tmp.CODIGOCOLABORADOR, tmp.NomeColaborador, tmp.NUMERO, tmp.TIPO, tmp.STATUS, tmp.Subtotal,
  COALESCE(c3.COMISSAOCOLABORADOR, 0) AS COMISSAOCOLABORADOR, CAST(CAST(COALESCE(c3.COMISSAOCOLABORADOR, 0) AS DECIMAL(16, 4)) / 100 * Subtotal AS DECIMAL(16, 4)) COMISSAO
  FROM ( 
  SELECT
  p.CODIGO AS CODIGOPEDIDO, p.DATAABERTURA,
  COALESCE(c1.CODIGO, COALESCE(c2.CODIGO, null)) AS CODIGOCOLABORADOR,
  COALESCE(c1.NOME, COALESCE(c2.NOME, 'Nao Informado')) NomeColaborador,
  CASE
      WHEN p.Numero = -2 THEN 'Caixa'
      WHEN p.Numero = -1 THEN 'Balcao'
      WHEN p.Numero = 0  THEN 'Delivery'
      ELSE p.Numero
  END AS NUMERO,
  CASE
      WHEN p.Numero = -2 THEN 'Caixa'
      WHEN p.Numero = -1 THEN 'Balcao'
      WHEN p.Numero = 0  THEN 'Delivery'
      ELSE 'Mesa/Comanda' || ' ' || p.Numero
  END AS TIPO,   
  CASE
      WHEN p.DataFechamento IS NOT NULL THEN 'Finalizado'
      ELSE 'Aberto'
  END AS STATUS,
  CAST(SUM(i.QUANTIDADE * i.VALORUNITARIO) AS DECIMAL(16, 4)) Subtotal
  FROM
      PEDIDOS p
      INNER JOIN ITENSPEDIDO i ON p.CODIGO = i.CODIGOPEDIDO
     -- INNER JOIN PRODUTOS pr ON i.CODIGOPRODUTO = pr.CODIGO
      LEFT JOIN CONTATOS c1 ON c1.CODIGO = i.CODIGOCOLABORADOR
      LEFT JOIN CONTATOS c2 ON c2.CODIGO = p.CODIGOCOLABORADOR
  WHERE
      p.TAG NOT IN('M-NV', 'M-C') AND p.DATADELETE IS NULL AND i.DATADELETE IS NULL AND p.DATAABERTURA BETWEEN @dataInicial AND @dataFinal
                 
  GROUP BY
      CODIGOPEDIDO, DATAABERTURA, CODIGOCOLABORADOR, NomeColaborador, NUMERO, TIPO, STATUS ORDER BY CODIGOPEDIDO 
  ) as tmp LEFT JOIN CONTATOS c3 ON tmp.CODIGOCOLABORADOR = c3.CODIGO;";


            // The parameter names must match the @dataInicial and @dataFinal placeholders in the
            // SQL text.
            FbParameter parametro = new FbParameter("@dataInicial", dataInicial);
            FbParameter parametro2 = new FbParameter("@dataFinal", dataFinal);

            // Columns are mapped by name onto HistoricoDeAtendimento properties.
            return db.Database.SqlQuery<HistoricoDeAtendimento>(sql, parametro, parametro2).ToList();
        }

        /// <summary>
        /// Aggregates per credited collaborator: Atendimentos counts distinct orders, and
        /// TicketMedio divides the subtotal by that count. Example: 3 orders totalling 90 give
        /// TicketMedio 30.0000. Items with no collaborator on either the item or the order fall
        /// into one group named 'Nao Informado', and their commission is 0 because the C3 join
        /// finds no contact.
        /// </summary>
        public List<RankingColaboradores> GetRankingColaboradores(DateTime dataInicial, DateTime dataFinal)
        {
            string sql = @"SELECT CODIGOCOLABORADOR, NomeColaborador, Atendimentos, Subtotal, TicketMedio,
  COALESCE(c3.COMISSAOCOLABORADOR, 0) AS COMISSAOCOLABORADOR, CAST(CAST(COALESCE(c3.COMISSAOCOLABORADOR, 0) AS DECIMAL(16, 4)) / 100 * Subtotal AS DECIMAL(16, 4)) COMISSAO FROM (
  SELECT COALESCE(c1.CODIGO, COALESCE(c2.CODIGO, null)) AS CODIGOCOLABORADOR,
     COALESCE(c1.NOME, COALESCE(c2.NOME, 'Nao Informado')) NomeColaborador,
     COUNT(distinct p.CODIGO) Atendimentos,
     CAST(SUM(i.QUANTIDADE * i.VALORUNITARIO) AS DECIMAL(16, 4)) Subtotal,
     CAST(SUM(i.QUANTIDADE * i.VALORUNITARIO) / COUNT(distinct p.CODIGO) AS DECIMAL(16, 4)) TicketMedio
  FROM
      PEDIDOS p 
      INNER JOIN ITENSPEDIDO i ON p.CODIGO = i.CODIGOPEDIDO
    -- INNER JOIN PRODUTOS pr ON i.CODIGOPRODUTO = pr.CODIGO
      LEFT JOIN CONTATOS c1 ON c1.CODIGO = i.CODIGOCOLABORADOR
      LEFT JOIN CONTATOS c2 ON c2.CODIGO = p.CODIGOCOLABORADOR
  WHERE 
      p.TAG NOT IN('M-NV', 'M-C') AND p.DATADELETE IS NULL AND i.DATADELETE IS NULL AND p.DATAABERTURA BETWEEN @dataInicial AND @dataFinal
  GROUP BY
      CODIGOCOLABORADOR, NomeColaborador ORDER BY Atendimentos DESC
  ) as tmp LEFT JOIN CONTATOS c3 ON tmp.CODIGOCOLABORADOR = c3.CODIGO;";

            FbParameter parametro = new FbParameter("@dataInicial", dataInicial);
            FbParameter parametro2 = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<RankingColaboradores>(sql, parametro, parametro2).ToList();
        }
    }
}
