/*
 * Computes loyalty-campaign dashboard figures from campaign participants (CAMPANHACONTATO), their
 * ledger entries (CAMPANHAEXTRATO, holding VALORCREDITO/VALORDEBITO and an optional order item)
 * and campaigns (CAMPANHA). Each query method builds Firebird SQL text and appends optional
 * filters on campaign type and campaign deletion. It binds the date range as parameters and
 * returns either a single-value Card or a list. GetTipoCampanhaString supplies the quoted IN list
 * for the type filter. The return rate and the average-visits figures are computed in C# on top of
 * GetExtratoPorContato and GetTotalParticipantes, so each of those calls runs several queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common;
using CALVONO.Consumer.Data.Context;

namespace CALVONO.Consumer.Data.CustomQueries.Fidelidade
{
    public class Queries
    {
        /// <summary>
        /// Context supplied by the constructor and shared by every query.
        /// </summary>
        ConsumerContext db;

        public Queries(ConsumerContext consumerContext)
        {
            this.db = consumerContext;
        }

        /// <summary>
        /// Returns the quoted value list for a SQL IN clause: one literal for Cashback and two for
        /// Pontos. Any other value yields "", and callers test for "" to leave out the type filter
        /// entirely.
        /// </summary>
        private string GetTipoCampanhaString(TipoCampanha tipo)
        {
            if (tipo == TipoCampanha.Cashback)
                return "'Cashback'";
            else if (tipo == TipoCampanha.Pontos)
                return "'Pontos', 'Carimbos'";
            else
                return "";
        }

        /// <summary>
        /// Counts distinct contacts with at least one non-deleted ledger entry tied to an order
        /// item and inserted within the range. The optional filters are appended after the date
        /// condition.
        /// </summary>
        public Card GetTotalParticipantes(DateTime dataInicial, DateTime dataFinal, TipoCampanha tipo, bool ocultarCampanhasExcluidas)
        {
            string sql = @"SELECT COUNT(DISTINCT CC.CODIGOCONTATO) AS Valor
                            FROM CAMPANHACONTATO CC 
                            INNER JOIN CAMPANHAEXTRATO CE ON CC.CODIGO = CE.CODIGOCAMPANHACONTATO
                            INNER JOIN CAMPANHA C ON CC.CODIGOCAMPANHA = C.CODIGO
                            WHERE CE.DATADELETE IS NULL AND CE.CODIGOITEMPEDIDO IS NOT NULL AND CE.DATAINSERT BETWEEN @dataInicial AND @dataFinal";

            string subsql = GetTipoCampanhaString(tipo);

            if (subsql != "")
                sql += " AND C.TIPO IN (" + subsql + ")";

            if (ocultarCampanhasExcluidas)
                sql += " AND C.DATADELETE IS NULL ";

            FbParameter parametro = new FbParameter("@dataInicial", dataInicial);
            FbParameter parametro2 = new FbParameter("@dataFinal", dataFinal);

            // An aggregate without GROUP BY returns exactly one row, so FirstOrDefault reads that
            // row.
            return db.Database.SqlQuery<Card>(sql, parametro, parametro2).FirstOrDefault();
        }

        /// <summary>
        /// Sums the payments of orders that contain at least one item linked to a qualifying ledger
        /// entry. The inner GROUP BY P.CODIGO reduces the subquery to one row per order, so a
        /// payment is not repeated. Example: an order with two linked items and a 50.00 payment
        /// adds 50.00, not 100.00.
        /// </summary>
        public Card GetFaturamentoParticipantes(DateTime dataInicial, DateTime dataFinal, TipoCampanha tipo, bool ocultarCampanhasExcluidas)
        {
            string subsql = "";
            if (GetTipoCampanhaString(tipo) != "")
                subsql += " AND C.TIPO IN (" + GetTipoCampanhaString(tipo) + ")";

            string subsql2 = "";
            if (ocultarCampanhasExcluidas)
                subsql2 = " AND C.DATADELETE IS NULL ";

            // Both optional filters are spliced into the inner WHERE before its GROUP BY. Their
            // leading spaces keep them apart from the date condition.
            string sql = @"SELECT COALESCE(SUM(PG.VALOR), 0) AS Valor FROM PAGAMENTOS PG INNER JOIN (
                            SELECT P.CODIGO
	                            FROM CAMPANHACONTATO CC 
                                INNER JOIN CAMPANHA C ON CC.CODIGOCAMPANHA = C.CODIGO
	                            INNER JOIN CAMPANHAEXTRATO CE ON CC.CODIGO = CE.CODIGOCAMPANHACONTATO                            
	                            INNER JOIN ITENSPEDIDO IP ON CE.CODIGOITEMPEDIDO = IP.CODIGO
  	                            INNER JOIN PEDIDOS P ON P.CODIGO = IP.CODIGOPEDIDO
                            WHERE CE.DATADELETE IS NULL AND CE.CODIGOITEMPEDIDO IS NOT NULL
	                            AND CE.DATAINSERT BETWEEN @dataInicial AND @dataFinal " + subsql + subsql2 +
                            " GROUP BY P.CODIGO) AS TMP ON PG.CODIGOPEDIDO = TMP.CODIGO"
                            + @"
	                            WHERE PG.DATADELETE IS NULL";


            FbParameter parametro = new FbParameter("@dataInicial", dataInicial);
            FbParameter parametro2 = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<Card>(sql, parametro, parametro2).FirstOrDefault();
        }


        /// <summary>
        /// Sums item quantities of redemptions, meaning entries with VALORDEBITO set. No
        /// campaign-type filter is applied here.
        /// </summary>
        public Card GetTotalPremios(DateTime dataInicial, DateTime dataFinal, bool ocultarCampanhasExcluidas)
        {
            string subsql = "";
            if (ocultarCampanhasExcluidas)
                subsql = " AND C.DATADELETE IS NULL ";

            string sql = @"SELECT COALESCE(SUM(I.QUANTIDADE), 0) AS Valor
                            FROM ITENSPEDIDO I
                            INNER JOIN CAMPANHAEXTRATO CE ON I.CODIGO = CE.CODIGOITEMPEDIDO
                            INNER JOIN CAMPANHACONTATO CC ON CC.CODIGO = CE.CODIGOCAMPANHACONTATO
                            INNER JOIN CAMPANHA C ON CC.CODIGOCAMPANHA = C.CODIGO
                            WHERE CE.VALORDEBITO IS NOT NULL AND CE.DATADELETE IS NULL " + subsql + @" AND CE.DATAINSERT BETWEEN @dataInicial AND @dataFinal";

            FbParameter parametro = new FbParameter("@dataInicial", dataInicial);
            FbParameter parametro2 = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<Card>(sql, parametro, parametro2).FirstOrDefault();
        }

        /// <summary>
        /// Redemption cost is quantity × PRECOCUSTO of the item's product detail. Example: 3 units
        /// at 4.50 add 13.50. Items without a matching PRODUTODETALHE row are dropped by the inner
        /// join.
        /// </summary>
        public Card GetCustoPremios(DateTime dataInicial, DateTime dataFinal, bool ocultarCampanhasExcluidas)
        {
            string subsql = "";
            if (ocultarCampanhasExcluidas)
                subsql = " AND C.DATADELETE IS NULL ";

            string sql = @"SELECT COALESCE(SUM(I.QUANTIDADE * PD.PRECOCUSTO), 0) AS Valor
                            FROM ITENSPEDIDO I
                            	INNER JOIN PRODUTODETALHE  PD ON PD.CODIGO = I.CODIGOPRODUTODETALHE
                                INNER JOIN CAMPANHAEXTRATO CE ON I.CODIGO = CE.CODIGOITEMPEDIDO
                                INNER JOIN CAMPANHACONTATO CC ON CC.CODIGO = CE.CODIGOCAMPANHACONTATO
                                INNER JOIN CAMPANHA C ON CC.CODIGOCAMPANHA = C.CODIGO


                            WHERE CE.VALORDEBITO IS NOT NULL AND CE.DATADELETE IS NULL " + subsql + @" AND CE.DATAINSERT BETWEEN @dataInicial AND @dataFinal";

            FbParameter parametro = new FbParameter("@dataInicial", dataInicial);
            FbParameter parametro2 = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<Card>(sql, parametro, parametro2).FirstOrDefault();
        }

        /// <summary>
        /// Returns one row per contact per calendar day, with summed credits, summed debits and the
        /// count of entries. Only for Pontos does subsql2 add the requirement that entries be
        /// non-deleted and linked to an order item. Its trailing "AND " lets the date condition
        /// follow directly after WHERE.
        /// </summary>
        public List<ContatoExtrato> GetExtratoPorContato(DateTime dataInicial, DateTime dataFinal, TipoCampanha tipo, bool ocultarCampanhasExcluidas)
        {
            string subsql = "";
            if (GetTipoCampanhaString(tipo) != "")
                subsql += " AND C.TIPO IN (" + GetTipoCampanhaString(tipo) + ")";

            string subsql2 = "";
            if (tipo == TipoCampanha.Pontos)
                subsql2 = " CE.DATADELETE IS NULL AND CE.CODIGOITEMPEDIDO IS NOT NULL AND ";

            string subsql3 = "";
            if (ocultarCampanhasExcluidas)
                subsql3 = " AND C.DATADELETE IS NULL ";

            // CAST to DATE collapses timestamps to days, and GROUP BY DATA refers to that alias.
            // The spliced filters end with a space so that GROUP BY stays a separate token.
            string sql = @"SELECT 
                              CC.CODIGOCONTATO,
                              CAST(CE.DATAINSERT AS DATE) AS DATA,
                              COALESCE(SUM(CE.VALORCREDITO), 0) AS TOTALPONTUADO,
                              COALESCE(SUM( CE.VALORDEBITO), 0) AS TOTALRESGATADO,    
                              COUNT(CE.CODIGO) AS QTDERESGATESOUPONTUACOES    
                          FROM CAMPANHACONTATO CC 
                          INNER JOIN CAMPANHA C ON CC.CODIGOCAMPANHA = C.CODIGO
                          INNER JOIN CAMPANHAEXTRATO CE ON CC.CODIGO = CE.CODIGOCAMPANHACONTATO
                          WHERE " + subsql2 + " CE.DATAINSERT BETWEEN @dataInicial AND @dataFinal " + subsql + subsql3 +
                          "GROUP BY CC.CODIGOCONTATO, DATA";

            FbParameter parametro = new FbParameter("@dataInicial", dataInicial);
            FbParameter parametro2 = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<ContatoExtrato>(sql, parametro, parametro2).ToList();
        }


        /// <summary>
        /// Same filters as GetExtratoPorContato, but grouped by day only. COUNT of a column skips
        /// NULLs, so QTDEPONTUACOES counts entries with a credit and QTDERESGATES counts entries
        /// with a debit.
        /// </summary>
        public List<ExtratoDiario> GetExtratoDiario(DateTime dataInicial, DateTime dataFinal, TipoCampanha tipo, bool ocultarCampanhasExcluidas)
        {
            string subsql = "";
            if (GetTipoCampanhaString(tipo) != "")
                subsql += " AND C.TIPO IN (" + GetTipoCampanhaString(tipo) + ")";

            string subsql2 = "";
            if (tipo == TipoCampanha.Pontos)
                subsql2 = " CE.DATADELETE IS NULL AND CE.CODIGOITEMPEDIDO IS NOT NULL AND ";

            string subsql3 = "";
            if (ocultarCampanhasExcluidas)
                subsql3 = " AND C.DATADELETE IS NULL ";

            string sql = @"SELECT
	                            CAST(CE.DATAINSERT AS DATE) AS DATA,
                                COALESCE(SUM(CE.VALORCREDITO), 0) AS TOTALPONTUADO,
                                COALESCE(SUM(CE.VALORDEBITO), 0) AS TOTALRESGATADO,    
                                COUNT(CE.VALORCREDITO) AS QTDEPONTUACOES,
                                COUNT(CE.VALORDEBITO) AS QTDERESGATES      
                            FROM CAMPANHAEXTRATO CE
                            INNER JOIN CAMPANHACONTATO CC ON CE.CODIGOCAMPANHACONTATO = CC.CODIGO
                            INNER JOIN CAMPANHA C ON CC.CODIGOCAMPANHA = C.CODIGO
                            WHERE " + subsql2 + " CE.DATAINSERT BETWEEN @dataInicial AND @dataFinal " + subsql + subsql3 +
                           "GROUP BY DATA";

            FbParameter parametro = new FbParameter("@dataInicial", dataInicial);
            FbParameter parametro2 = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<ExtratoDiario>(sql, parametro, parametro2).ToList();
        }

        /// <summary>
        /// Counts the rows GetExtratoPorContato returns for each contact, which is the number of
        /// distinct days that contact had entries. Example: entries on three different days give
        /// Quantidade 3.
        /// </summary>
        public List<TotalRetornos> GetTotalRetornosPorContato(DateTime dataInicial, DateTime dataFinal, TipoCampanha tipo, bool ocultarCampanhasExcluidas)
        {
            var lista = (from extratos in GetExtratoPorContato(dataInicial, dataFinal, tipo, ocultarCampanhasExcluidas) group extratos by extratos.CodigoContato into t select new TotalRetornos { CodigoContato = t.Key, Quantidade = t.Count() })
                            .ToList();
            return lista;
        }

        /// <summary>
        /// Return rate as a percentage: contacts active on more than one day, divided by the
        /// participant count from GetTotalParticipantes and rounded to one decimal. Example: 3 of 8
        /// participants gives 37.5. With no participants the card is returned without Valor being
        /// set.
        /// </summary>
        public Card GetTaxaRetorno(DateTime dataInicial, DateTime dataFinal, TipoCampanha tipo, bool ocultarCampanhasExcluidas)
        {
            Card card = new Card();

            var contatosRetornaram = GetTotalRetornosPorContato(dataInicial, dataFinal, tipo, ocultarCampanhasExcluidas).Where(w => w.Quantidade > 1).Count();

            var totalParticipantes = CALVONO.Common.Helper.ToInt32(GetTotalParticipantes(dataInicial, dataFinal, tipo, ocultarCampanhasExcluidas).Valor);


            if (totalParticipantes > 0)
            {
                // Multiplying by 100m makes the division decimal. Integer division would truncate,
                // for example 300 / 8 to 37.
                decimal valor = (contatosRetornaram * 100m) / totalParticipantes;
                card.Valor = decimal.Round(valor, 1);
            }

            return card;
        }

        /// <summary>
        /// Average number of active days per contact, rounded to one decimal. Example: contacts
        /// with 1, 2 and 4 days give 2.333…, which becomes 2.3. The Count check is needed because
        /// Average throws on an empty sequence, so an empty result gives 0.
        /// </summary>
        public Card GetMediaVisitas(DateTime dataInicial, DateTime dataFinal, TipoCampanha tipo, bool ocultarCampanhasExcluidas)
        {
            Card card = new Card();
            var contatos = GetTotalRetornosPorContato(dataInicial, dataFinal, tipo, ocultarCampanhasExcluidas);
            decimal media = 0;
            if (contatos.Count > 0)
                media = CALVONO.Common.Helper.ToDecimal(contatos.Average(a => a.Quantidade));

            card.Valor = decimal.Round(media, 1);

            return card;

        }


        /// <summary>
        /// Ranks redeemed products by quantity. The display name joins personalized description,
        /// product name and size description, with missing parts as '' and the result trimmed. The
        /// type filter is always Pontos, whatever the caller's campaign type.
        /// </summary>
        public List<ProdutoCampanha> GetProdutosMaisResgatados(DateTime dataInicial, DateTime dataFinal, bool ocultarCampanhasExcluidas)
        {
            string subsql = "";
            if (ocultarCampanhasExcluidas)
                subsql = " AND C.DATADELETE IS NULL ";

            string sql = @"SELECT  TRIM(COALESCE(PP.DESCRICAO, '') || ' ' || P.NOME || ' ' || COALESCE(PT.DESCRICAO, '')) AS NOMEPRODUTO,
	                            SUM(I.QUANTIDADE) AS QUANTIDADE
                            FROM ITENSPEDIDO I
                                INNER JOIN PRODUTODETALHE  PD ON PD.CODIGO = I.CODIGOPRODUTODETALHE
                                INNER JOIN CAMPANHAEXTRATO CE ON I.CODIGO  = CE.CODIGOITEMPEDIDO

                                INNER JOIN CAMPANHACONTATO CC ON CE.CODIGOCAMPANHACONTATO = CC.CODIGO
                                INNER JOIN CAMPANHA C ON CC.CODIGOCAMPANHA = C.CODIGO

                                INNER JOIN PRODUTOS P ON P.CODIGO = PD.CODIGOPRODUTO
                                LEFT JOIN PRODUTOTAMANHO PT ON PD.CODIGOPRODUTOTAMANHO = PT.CODIGO
                                LEFT JOIN PRODUTOPERSONALIZADO PP ON PT.CODIGOPRODUTOPERSONALIZADO = PP.CODIGO
                            WHERE CE.VALORDEBITO IS NOT NULL AND CE.DATADELETE IS NULL " + subsql + " AND CE.DATAINSERT BETWEEN @dataInicial AND @dataFinal AND C.TIPO IN (" + GetTipoCampanhaString(TipoCampanha.Pontos) + @")
                            GROUP BY NOMEPRODUTO ORDER BY QUANTIDADE DESC";

           
            FbParameter parametro = new FbParameter("@dataInicial", dataInicial);
            FbParameter parametro2 = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<ProdutoCampanha>(sql, parametro, parametro2).ToList();
        }

        /// <summary>
        /// Ranks products by quantity on credited entries (VALORCREDITO set), with the same naming
        /// and the same fixed Pontos filter. subsql ends with a space, and the empty case leaves a
        /// double space, so "AND" stays a separate token either way.
        /// </summary>
        public List<ProdutoCampanha> GetProdutosMaisPontuam(DateTime dataInicial, DateTime dataFinal, bool ocultarCampanhasExcluidas)
        {
            string subsql = "";
            if (ocultarCampanhasExcluidas)
                subsql = " AND C.DATADELETE IS NULL ";

            string sql = @"SELECT  TRIM(COALESCE(PP.DESCRICAO, '') || ' ' || P.NOME || ' ' || COALESCE(PT.DESCRICAO, '')) AS NOMEPRODUTO,
	                            SUM(I.QUANTIDADE) AS QUANTIDADE
                            FROM ITENSPEDIDO I
                                INNER JOIN PRODUTODETALHE  PD ON PD.CODIGO = I.CODIGOPRODUTODETALHE
                                INNER JOIN CAMPANHAEXTRATO CE ON I.CODIGO  = CE.CODIGOITEMPEDIDO
                                INNER JOIN PRODUTOS P ON P.CODIGO = PD.CODIGOPRODUTO

                                INNER JOIN CAMPANHACONTATO CC ON CE.CODIGOCAMPANHACONTATO = CC.CODIGO
                                INNER JOIN CAMPANHA C ON CC.CODIGOCAMPANHA = C.CODIGO

                                LEFT JOIN PRODUTOTAMANHO PT ON PD.CODIGOPRODUTOTAMANHO = PT.CODIGO
                                LEFT JOIN PRODUTOPERSONALIZADO PP ON PT.CODIGOPRODUTOPERSONALIZADO = PP.CODIGO
                            WHERE CE.VALORCREDITO IS NOT NULL AND CE.DATADELETE IS NULL  " + subsql + "AND CE.DATAINSERT BETWEEN @dataInicial AND @dataFinal AND C.TIPO IN (" + GetTipoCampanhaString(TipoCampanha.Pontos) + @")       
                            GROUP BY NOMEPRODUTO ORDER BY QUANTIDADE DESC";

            FbParameter parametro = new FbParameter("@dataInicial", dataInicial);
            FbParameter parametro2 = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<ProdutoCampanha>(sql, parametro, parametro2).ToList();
        }

        /// <summary>
        /// Lists each distinct contact with a ledger entry in the range. Deleted entries are not
        /// excluded here. IDADE is the difference in months divided by 12, cast to DECIMAL(5,1),
        /// and it is bucketed into age bands. A null birth date gives a null IDADE, which falls to
        /// 'N/I'. BAIRRO becomes 'N/I' when it is empty and is cut to 20 characters.
        /// </summary>
        public List<PerfilParticipante> GetPerfilParticipante(DateTime dataInicial, DateTime dataFinal, bool ocultarCampanhasExcluidas)
        {
            string subsql = "";
            // The campaign alias is CP here because C already names CONTATOS in this query.
            if (ocultarCampanhasExcluidas)
                subsql = " AND CP.DATADELETE IS NULL ";

            string sql = @"SELECT CODIGO, NOME, DATANASCIMENTO, SEXO, LEFT(CASE WHEN COALESCE(BAIRRO, '') = '' THEN 'N/I' ELSE BAIRRO END, 20) AS BAIRRO, COALESCE(IDADE, 'N/I') AS IDADE,
                            CASE
	                            WHEN IDADE <= 17 THEN '17-'
                                WHEN IDADE >= 18 AND IDADE < 25 THEN '18 a 24'
                                WHEN IDADE >= 25 AND IDADE < 35 THEN '25 a 34'
                                WHEN IDADE >= 35 AND IDADE < 45 THEN '35 a 44'
                                WHEN IDADE >= 45 AND IDADE < 55 THEN '45 a 54'
                                WHEN IDADE >= 55 AND IDADE < 65 THEN '55 a 64'
                                WHEN IDADE >= 65 THEN '65+'        
                                ELSE 'N/I'
                            END AS FAIXAETARIA 
                            FROM (SELECT C.CODIGO, C.NOME, C.DATANASCIMENTO, C.SEXO, C.BAIRRO,
                                CAST((DATEDIFF(MONTH FROM C.DATANASCIMENTO TO CURRENT_TIMESTAMP) / 12) AS DECIMAL(5, 1)) AS IDADE
                                FROM CAMPANHACONTATO CC 
                                INNER JOIN CAMPANHA CP ON CC.CODIGOCAMPANHA = CP.CODIGO
                                INNER JOIN CAMPANHAEXTRATO CE ON CC.CODIGO = CE.CODIGOCAMPANHACONTATO
                                INNER JOIN CONTATOS C ON CC.CODIGOCONTATO = C.CODIGO
                                WHERE CE.DATAINSERT BETWEEN @dataInicial AND @dataFinal " + subsql + @" GROUP BY C.CODIGO, C.NOME, C.DATANASCIMENTO, C.SEXO, C.BAIRRO, IDADE)";

            FbParameter parametro = new FbParameter("@dataInicial", dataInicial);
            FbParameter parametro2 = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<PerfilParticipante>(sql, parametro, parametro2).ToList();
        }


        /// <summary>
        /// Averages SALDOATUAL over non-deleted participant records. NULLIF returns NULL when
        /// DATAUPDATE equals DATAINSERT or is NULL, so only records updated at a time different
        /// from insertion can pass the date range, and they are matched on DATAUPDATE.
        /// </summary>
        public Card GetSaldoCashbacktParticipantes(DateTime dataInicial, DateTime dataFinal, TipoCampanha tipo, bool ocultarCampanhasExcluidas)
        {
            string subsql = "";
            if (ocultarCampanhasExcluidas)
                subsql = " AND C.DATADELETE IS NULL ";

            string sql = @"SELECT COALESCE(AVG(CC.SALDOATUAL), 0) AS Valor
                            FROM CAMPANHACONTATO CC 
                            INNER JOIN CAMPANHA C ON CC.CODIGOCAMPANHA = C.CODIGO
                            WHERE CC.DATADELETE IS NULL  AND  NULLIF(CC.DATAUPDATE, CC.DATAINSERT) BETWEEN @dataInicial AND @dataFinal" + subsql;

            // The type filter is appended after the deletion filter, so both join the same WHERE
            // with AND.
            string subsql2 = GetTipoCampanhaString(tipo);

            if (subsql2 != "")
                sql += " AND C.TIPO IN (" + subsql2 + ")";

            FbParameter parametro = new FbParameter("@dataInicial", dataInicial);
            FbParameter parametro2 = new FbParameter("@dataFinal", dataFinal);

            return db.Database.SqlQuery<Card>(sql, parametro, parametro2).FirstOrDefault();
        }
    }
}
