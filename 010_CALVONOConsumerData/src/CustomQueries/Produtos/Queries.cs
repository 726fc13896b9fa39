/*
 * Runs raw Firebird SQL reports over products, order items, stock movements and product settings
 * through the Entity Framework context passed to the constructor. Each report builds its SQL text,
 * binds any dates or single codes as FbParameter values, and maps the result set onto a report
 * model with Database.SqlQuery. ToList reads every result at once, so no reader stays open after a
 * call returns. The category and ranking reports count order items that reach a product two ways,
 * through a product detail or directly by product code, and merge both with UNION ALL. Lists of
 * product type codes are written into the text as IN lists. The shared context is the only state,
 * so calls can come in any order.
 */
using System;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Collections.Generic;
using System.Data.SqlClient;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.CustomQueries.Produtos.Models;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common;

namespace CALVONO.Consumer.Data.CustomQueries.Produtos
{
    /// <summary>
    /// Holds nothing besides the context, so one instance can serve many report calls. Any query a
    /// method runs is fully read before that method returns.
    /// </summary>
    public class Queries
    {
        /// <summary>
        /// Context whose Database.SqlQuery runs every report. It is set once in the constructor and
        /// never disposed here, so its lifetime belongs to whoever created it.
        /// </summary>
        private ConsumerContext db;

        /// <summary>
        /// Stores the given context without checking it. A null context only shows up as a
        /// NullReferenceException on the first report call, when db.Database is read.
        /// </summary>
        public Queries(ConsumerContext consumerContext)
        {
            // All report methods share this one context.
            db = consumerContext;
        }

        /// <summary>
        /// Totals the units sold per category (ETIQUETAS) for orders opened in the period, biggest
        /// first. The inner UNION ALL counts order items through their product detail link in one
        /// half and through their direct product link in the other, each half already grouped per
        /// category. The outer query adds the two halves, so a category sold both ways gets one
        /// row. Example: 7 units via details and 3 direct units in the same category give Qtd 10.
        /// </summary>
        public List<ProdtuosVendidosPorCategoriaQtd> GetProdutosAgrupadosPorCategoriaQtd(DateTime dataInicial, DateTime dataFinal, int[] codigosTipo = null)
        {
            // Null means product types 1 and 5. Pass an explicit array to report on other types.
            if (codigosTipo == null)
                codigosTipo = new int[] { 1, 5 };

            // The types go into the SQL text rather than a parameter because IN needs a literal
            // list: {1, 5} becomes "1,5" and the clause reads IN (1,5). An empty array would leave
            // IN () with nothing inside, which the database cannot parse, so callers must pass at
            // least one code.
            string codigosTipoStr = string.Join(",", codigosTipo);

            // Both halves drop soft-deleted items and orders (DATADELETE set) and items whose
            // quantity is zero or negative. BETWEEN includes both ends, so a dataFinal at midnight
            // keeps only the orders opened at that exact instant on the last day; pass the end of
            // the day to include the whole day. The outer GROUP BY uses the alias
            // DescricaoCategoriaOuProduto, because SqlQuery fills model properties by matching
            // column names.
            var query = $@"SELECT Codigo, DescricaoCategoria AS DescricaoCategoriaOuProduto, SUM(Qtd) AS Qtd FROM
(SELECT
ETIQUETAS.CODIGO AS Codigo,
ETIQUETAS.DESCRICAO AS DescricaoCategoria,
SUM(ITENSPEDIDO.QUANTIDADE) AS Qtd 
FROM ITENSPEDIDO
INNER JOIN PEDIDOS ON PEDIDOS.CODIGO = ITENSPEDIDO.CODIGOPEDIDO
INNER JOIN PRODUTODETALHE ON PRODUTODETALHE.CODIGO = ITENSPEDIDO.CODIGOPRODUTODETALHE
INNER JOIN PRODUTOS ON PRODUTODETALHE.CODIGOPRODUTO = PRODUTOS.CODIGO
INNER JOIN ETIQUETAS ON ETIQUETAS.CODIGO = PRODUTOS.CODIGOETIQUETA
WHERE ITENSPEDIDO.DATADELETE IS NULL AND ITENSPEDIDO.QUANTIDADE > 0
AND PEDIDOS.DATADELETE IS NULL AND PRODUTOS.CODIGOPRODUTOTIPO IN ({codigosTipoStr})
AND Pedidos.DataAbertura BETWEEN @dataInicial AND @dataFinal
GROUP BY Codigo, DescricaoCategoria

UNION ALL

SELECT
ETIQUETAS.CODIGO AS Codigo,
ETIQUETAS.DESCRICAO AS DescricaoCategoria,
SUM(ITENSPEDIDO.QUANTIDADE) AS Qtd 
FROM ITENSPEDIDO
INNER JOIN PEDIDOS ON PEDIDOS.CODIGO = ITENSPEDIDO.CODIGOPEDIDO
INNER JOIN PRODUTOS ON ITENSPEDIDO.CODIGOPRODUTO = PRODUTOS.CODIGO
INNER JOIN ETIQUETAS ON ETIQUETAS.CODIGO = PRODUTOS.CODIGOETIQUETA
WHERE ITENSPEDIDO.DATADELETE IS NULL AND ITENSPEDIDO.QUANTIDADE > 0
AND PEDIDOS.DATADELETE IS NULL AND PRODUTOS.CODIGOPRODUTOTIPO IN ({codigosTipoStr})
AND Pedidos.DataAbertura BETWEEN @dataInicial AND @dataFinal
GROUP BY Codigo, DescricaoCategoria
) GROUP BY Codigo, DescricaoCategoriaOuProduto ORDER BY Qtd DESC;";

            // The names must match the @ placeholders in the text. Renaming one side alone breaks
            // the query.
            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            // SqlQuery maps each column onto the model property of the same name, and ToList runs
            // the query immediately. The returned list is therefore complete, and it is empty when
            // nothing matched.
            var lista = db.Database.SqlQuery<ProdtuosVendidosPorCategoriaQtd>(query, paramDataInicial, paramDataFinal).ToList();
            return lista;
        }
        /// <summary>
        /// Uses the same two-way sum as the category version, narrowed to one category. Both halves
        /// require PRODUTOS.CODIGOETIQUETA = codigoEtiqueta and group per product, so Codigo is the
        /// product code and the description is the product name. Passing the Codigo of a row from
        /// GetProdutosAgrupadosPorCategoriaQtd lists the products behind that category total.
        /// </summary>
        public List<ProdtuosVendidosPorCategoriaQtd> GetProdutosPorCategoriaQtd(DateTime dataInicial, DateTime dataFinal, int codigoEtiqueta, int[] codigosTipo = null)
        {
            if (codigosTipo == null)
                codigosTipo = new int[] { 1, 5 };

            string codigosTipoStr = string.Join(",", codigosTipo);

            // Neither half joins ETIQUETAS, because the category is fixed by its code. A product
            // whose CODIGOETIQUETA has no ETIQUETAS row can therefore appear here even though the
            // grouped category report, which inner-joins ETIQUETAS, leaves it out.
            var query = $@"SELECT Codigo, DescricaoProduto AS DescricaoCategoriaOuProduto, SUM(Qtd) AS Qtd FROM
(SELECT
PRODUTOS.CODIGO AS Codigo,
PRODUTOS.NOME AS DescricaoProduto,
SUM(ITENSPEDIDO.QUANTIDADE) AS Qtd 
FROM ITENSPEDIDO
INNER JOIN PEDIDOS ON PEDIDOS.CODIGO = ITENSPEDIDO.CODIGOPEDIDO
INNER JOIN PRODUTODETALHE ON PRODUTODETALHE.CODIGO = ITENSPEDIDO.CODIGOPRODUTODETALHE
INNER JOIN PRODUTOS ON PRODUTODETALHE.CODIGOPRODUTO = PRODUTOS.CODIGO

WHERE ITENSPEDIDO.DATADELETE IS NULL AND ITENSPEDIDO.QUANTIDADE > 0
AND PEDIDOS.DATADELETE IS NULL AND PRODUTOS.CODIGOPRODUTOTIPO IN ({codigosTipoStr})
AND Pedidos.DataAbertura BETWEEN @dataInicial AND @dataFinal
AND PRODUTOS.CODIGOETIQUETA = @codigoEtiqueta
GROUP BY Codigo, DescricaoProduto

UNION ALL

SELECT
PRODUTOS.CODIGO AS Codigo,
PRODUTOS.NOME AS DescricaoProduto,
SUM(ITENSPEDIDO.QUANTIDADE) AS Qtd 
FROM ITENSPEDIDO
INNER JOIN PEDIDOS ON PEDIDOS.CODIGO = ITENSPEDIDO.CODIGOPEDIDO
INNER JOIN PRODUTOS ON ITENSPEDIDO.CODIGOPRODUTO = PRODUTOS.CODIGO

WHERE ITENSPEDIDO.DATADELETE IS NULL AND ITENSPEDIDO.QUANTIDADE > 0
AND PEDIDOS.DATADELETE IS NULL AND PRODUTOS.CODIGOPRODUTOTIPO IN ({codigosTipoStr})
AND Pedidos.DataAbertura BETWEEN  @dataInicial AND @dataFinal
AND PRODUTOS.CODIGOETIQUETA = @codigoEtiqueta
GROUP BY Codigo, DescricaoProduto
) GROUP BY Codigo, DescricaoCategoriaOuProduto ORDER BY Qtd DESC;";

            // Only the dates and the category are bound as values. The type list is already part
            // of the text.
            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);
            // This third parameter exists only in the per-product variants. It fills
            // @codigoEtiqueta in both halves of the union.
            var paramCodigoEtiqueta = new FbParameter("@codigoEtiqueta", codigoEtiqueta);

            var lista = db.Database.SqlQuery<ProdtuosVendidosPorCategoriaQtd>(query, paramDataInicial, paramDataFinal, paramCodigoEtiqueta).ToList();
            return lista;
        }
         
        /// <summary>
        /// Money version of the category report. Each half sums Quantidade × ValorUnitario per
        /// category, cast to DECIMAL(16, 4). The outer query adds the halves and sorts by Valor,
        /// largest first. Example: 2 items at 12.50 and 5 at 3.00 in one category give 25.00 +
        /// 15.00 = 40.0000.
        /// </summary>
        public List<ProdtuosVendidosPorCategoriaValor> GetProdutosAgrupadosPorCategoriaValor(DateTime dataInicial, DateTime dataFinal, int[] codigosTipo = null)
        {
            if (codigosTipo == null)
                codigosTipo = new int[] { 1, 5 };

            string codigosTipoStr = string.Join(",", codigosTipo);

            // Valor uses ValorUnitario, the amount stored on each order item, not the product's
            // current PRECOVENDA. Later price changes therefore do not alter past totals.
            var query = $@"SELECT Codigo, DescricaoCategoria AS DescricaoCategoriaOuProduto, SUM(Valor) AS Valor FROM
(SELECT
ETIQUETAS.CODIGO AS Codigo,
ETIQUETAS.DESCRICAO AS DescricaoCategoria,
CAST(SUM(ItensPedido.Quantidade * ItensPedido.ValorUnitario) AS DECIMAL(16, 4)) AS Valor 
FROM ITENSPEDIDO
INNER JOIN PEDIDOS ON PEDIDOS.CODIGO = ITENSPEDIDO.CODIGOPEDIDO
INNER JOIN PRODUTODETALHE ON PRODUTODETALHE.CODIGO = ITENSPEDIDO.CODIGOPRODUTODETALHE
INNER JOIN PRODUTOS ON PRODUTODETALHE.CODIGOPRODUTO = PRODUTOS.CODIGO
INNER JOIN ETIQUETAS ON ETIQUETAS.CODIGO = PRODUTOS.CODIGOETIQUETA
WHERE ITENSPEDIDO.DATADELETE IS NULL AND ITENSPEDIDO.QUANTIDADE > 0
AND PEDIDOS.DATADELETE IS NULL AND PRODUTOS.CODIGOPRODUTOTIPO IN ({codigosTipoStr})
AND Pedidos.DataAbertura BETWEEN @dataInicial AND @dataFinal
GROUP BY Codigo, DescricaoCategoria

UNION ALL

SELECT
ETIQUETAS.CODIGO AS Codigo,
ETIQUETAS.DESCRICAO AS DescricaoCategoria,
CAST(SUM(ItensPedido.Quantidade * ItensPedido.ValorUnitario) AS DECIMAL(16, 4)) AS Valor 
FROM ITENSPEDIDO
INNER JOIN PEDIDOS ON PEDIDOS.CODIGO = ITENSPEDIDO.CODIGOPEDIDO
INNER JOIN PRODUTOS ON ITENSPEDIDO.CODIGOPRODUTO = PRODUTOS.CODIGO
INNER JOIN ETIQUETAS ON ETIQUETAS.CODIGO = PRODUTOS.CODIGOETIQUETA
WHERE ITENSPEDIDO.DATADELETE IS NULL AND ITENSPEDIDO.QUANTIDADE > 0
AND PEDIDOS.DATADELETE IS NULL AND PRODUTOS.CODIGOPRODUTOTIPO IN ({codigosTipoStr})
AND Pedidos.DataAbertura BETWEEN @dataInicial AND @dataFinal
GROUP BY Codigo, DescricaoCategoria)
GROUP BY Codigo, DescricaoCategoriaOuProduto ORDER BY Valor DESC;";

            // Only the dates are bound here; the types are already in the text.
            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            // Categories with no sale in the period do not appear at all, because every half
            // starts from sold items.
            var lista = db.Database.SqlQuery<ProdtuosVendidosPorCategoriaValor>(query, paramDataInicial, paramDataFinal).ToList();
            return lista;
        }
        /// <summary>
        /// Money version per product inside one category. It pairs with
        /// GetProdutosAgrupadosPorCategoriaValor in the same way the quantity variants pair.
        /// </summary>
        public List<ProdtuosVendidosPorCategoriaValor> GetProdutosPorCategoriaValor(DateTime dataInicial, DateTime dataFinal, int codigoEtiqueta, int[] codigosTipo = null)
        {
            if (codigosTipo == null)
                codigosTipo = new int[] { 1, 5 };

            string codigosTipoStr = string.Join(",", codigosTipo);

            // Rows with the same product code and name from both halves merge in the outer GROUP
            // BY. Two products sharing a name keep separate rows, because Codigo is part of the
            // key. Example: a product sold 2 × 5.00 via its detail and 1 × 5.00 directly shows
            // Valor 15.0000.
            var query = $@"SELECT Codigo, DescricaoProduto AS DescricaoCategoriaOuProduto, SUM(Valor) AS Valor FROM
(SELECT
PRODUTOS.CODIGO AS Codigo,
PRODUTOS.NOME AS DescricaoProduto,
CAST(SUM(ItensPedido.Quantidade * ItensPedido.ValorUnitario) AS DECIMAL(16, 4)) AS Valor 
FROM ITENSPEDIDO
INNER JOIN PEDIDOS ON PEDIDOS.CODIGO = ITENSPEDIDO.CODIGOPEDIDO
INNER JOIN PRODUTODETALHE ON PRODUTODETALHE.CODIGO = ITENSPEDIDO.CODIGOPRODUTODETALHE
INNER JOIN PRODUTOS ON PRODUTODETALHE.CODIGOPRODUTO = PRODUTOS.CODIGO

WHERE ITENSPEDIDO.DATADELETE IS NULL AND ITENSPEDIDO.QUANTIDADE > 0
AND PEDIDOS.DATADELETE IS NULL AND PRODUTOS.CODIGOPRODUTOTIPO IN ({codigosTipoStr})
AND Pedidos.DataAbertura BETWEEN @dataInicial AND @dataFinal
AND PRODUTOS.CODIGOETIQUETA = @codigoEtiqueta
GROUP BY Codigo, DescricaoProduto

UNION ALL

SELECT
PRODUTOS.CODIGO AS Codigo,
PRODUTOS.NOME AS DescricaoProduto,
CAST(SUM(ItensPedido.Quantidade * ItensPedido.ValorUnitario) AS DECIMAL(16, 4)) AS Valor 
FROM ITENSPEDIDO
INNER JOIN PEDIDOS ON PEDIDOS.CODIGO = ITENSPEDIDO.CODIGOPEDIDO
INNER JOIN PRODUTOS ON ITENSPEDIDO.CODIGOPRODUTO = PRODUTOS.CODIGO

WHERE ITENSPEDIDO.DATADELETE IS NULL AND ITENSPEDIDO.QUANTIDADE > 0
AND PEDIDOS.DATADELETE IS NULL AND PRODUTOS.CODIGOPRODUTOTIPO IN ({codigosTipoStr})
AND Pedidos.DataAbertura BETWEEN  @dataInicial AND @dataFinal
AND PRODUTOS.CODIGOETIQUETA = @codigoEtiqueta
GROUP BY Codigo, DescricaoProduto
) GROUP BY Codigo, DescricaoCategoriaOuProduto ORDER BY Valor DESC;";

            // Binding matches the quantity variant. A codigoEtiqueta with no sold products yields
            // an empty list, not an error.
            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);
            var paramCodigoEtiqueta = new FbParameter("@codigoEtiqueta", codigoEtiqueta);

            var lista = db.Database.SqlQuery<ProdtuosVendidosPorCategoriaValor>(query, paramDataInicial, paramDataFinal, paramCodigoEtiqueta).ToList();
            return lista;
        }

        /// <summary>
        /// Builds a sales ranking per product for the period. The SQL depends on which type codes
        /// are present, and afterwards each row gets a 1-based position in Ordem. The default {1,
        /// 5}, or any array that holds 3, uses the priced-items query. Otherwise an array holding 2
        /// uses the ingredient-usage query through technical sheets, and one holding 4 uses the
        /// combo query. Anything else, such as {1} alone or {5}, returns an empty list without
        /// touching the database.
        /// </summary>
        public List<ProdutosVenda> GetRankingProdutos(DateTime dataInicial, DateTime dataFinal,  string orderBy = "QuantidadeVendida", int[] codigosTipo = null)
        {
            // Null means types 1 and 5, which selects the first query.
            if (codigosTipo == null)
                codigosTipo = new int[] { 1, 5 };

            // orderBy is pasted into ORDER BY, so it is accepted only when it is made of letters,
            // digits and underscores. "LucroBruto" passes, while "Nome DESC", "" or null fall back
            // to QuantidadeVendida. The word must still be a column alias of the chosen query,
            // otherwise the database rejects the statement.
            if (string.IsNullOrWhiteSpace(orderBy) || !orderBy.All(ch => char.IsLetterOrDigit(ch) || ch == '_'))
                orderBy = "QuantidadeVendida";

            // Joined the same way as in the category reports; for example, {2} becomes "2".
            string codigosTipoStr = string.Join(",", codigosTipo);

            // The query stays empty only on the path that returns early, so every query that
            // reaches SqlQuery has been set by one branch.
            var query = string.Empty;

            // The order of the tests matters. {1, 5, 2} matches this first branch and never
            // reaches the ingredient query. {2, 4} takes the ingredient branch, not the combo one,
            // and {3} alone takes this branch.
            if ((codigosTipo.Contains(1) && codigosTipo.Contains(5)) || codigosTipo.Contains(3))
            {
                // The first half counts items sold through a detail and appends the size to the
                // name when PRODUTOTAMANHO matches. A missing size gives a NULL code, and NULL > 0
                // is not true, so the plain name is used. The second half counts items linked only
                // by CODIGOPRODUTO and requires CODIGOPRODUTODETALHE IS NULL, so no item counts in
                // both halves; its rows carry CodigoProdutoDetalhe 0. CustoTotal is Σ qty × cost,
                // LucroBruto is Σ qty × ValorUnitario, and LucroLiquido is Σ qty × (ValorUnitario
                // − cost). For 3 sold at 10.00 with cost 4.00, these give 12, 30 and 18.
                query = $@"SELECT 
Codigo,
ItemPorKg,
IIF(ItemPorKg = 'N', 'Item Unitário', 'Item Por Kg/Lt') as ItemPorKgDescricao,
CodigoProdutoDetalhe,
CodigoPersonalizado,
Nome,
DescricaoCategoria,
EstoqueAtual,
EstoqueMinimo,
PrecoCusto,
PrecoVenda,
EstoqueControlado,
AVG(CustoEstoque) AS CustoEstoque,
AVG(CustoMedio) AS CustoMedio,
SUM(CustoTotal) AS CustoTotal,
SUM(QuantidadeVendida) AS QuantidadeVendida,
SUM(LucroBruto) AS LucroBruto,
SUM(LucroLiquido) AS LucroLiquido,
0 AS MargemLucroBruta,
0 AS Ordem,
avg(TempoMedioEntrega) as TempoMedioEntrega,
avg(TempoMedioProducao) as TempoMedioProducao

FROM
(
    SELECT
    PRODUTOS.CODIGO AS Codigo,
    PRODUTOS.ITEMPORKG,
    PRODUTODETALHE.CODIGO AS CodigoProdutoDetalhe,
    PRODUTOS.CODIGOPERSONALIZADO AS CodigoPersonalizado,
    IIF(PRODUTOTAMANHO.CODIGO > 0, (PRODUTOS.NOME || ' ' || PRODUTOTAMANHO.DESCRICAO), PRODUTOS.NOME) AS Nome,
    ETIQUETAS.DESCRICAO AS DescricaoCategoria,
    PRODUTODETALHE.ESTOQUEATUAL AS EstoqueAtual,
    PRODUTODETALHE.ESTOQUEMINIMO AS EstoqueMinimo,
    PRODUTODETALHE.PRECOCUSTO AS PrecoCusto,
    PRODUTODETALHE.PRECOVENDA AS PrecoVenda,
    IIF(PRODUTODETALHE.ESTOQUECONTROLADO = 0, 'N', 'S') AS EstoqueControlado,

    CAST(PRODUTODETALHE.PRECOCUSTO * CAST(PRODUTODETALHE.ESTOQUEATUAL AS DOUBLE PRECISION) AS DOUBLE PRECISION) AS CustoEstoque,
    CAST(AVG(ItensPedido.PrecoCusto) AS DECIMAL(18, 4)) AS CustoMedio,
    CAST(SUM(ItensPedido.Quantidade * ItensPedido.PrecoCusto) AS DECIMAL(18, 4)) AS CustoTotal,
    CAST(SUM(ItensPedido.Quantidade) AS DECIMAL(18, 4)) AS QuantidadeVendida,
    CAST(SUM(ItensPedido.Quantidade * ItensPedido.ValorUnitario) AS DECIMAL(18, 4)) AS LucroBruto,
    CAST(SUM(ItensPedido.Quantidade * (ItensPedido.ValorUnitario - ItensPedido.PrecoCusto)) AS DECIMAL(18, 4)) AS LucroLiquido,
    cast(avg(ItensPedido.TEMPOENTREGAMINUTOS) as integer) as TempoMedioEntrega,
    cast(avg(ItensPedido.TEMPOPRODUCAOMINUTOS) as integer) as TempoMedioProducao

    FROM ITENSPEDIDO
    INNER JOIN PEDIDOS ON PEDIDOS.CODIGO = ITENSPEDIDO.CODIGOPEDIDO
    INNER JOIN PRODUTODETALHE ON PRODUTODETALHE.CODIGO = ITENSPEDIDO.CODIGOPRODUTODETALHE
    LEFT JOIN PRODUTOTAMANHO ON PRODUTOTAMANHO.CODIGO = PRODUTODETALHE.CODIGOPRODUTOTAMANHO
    INNER JOIN PRODUTOS ON PRODUTODETALHE.CODIGOPRODUTO = PRODUTOS.CODIGO
    INNER JOIN ETIQUETAS ON ETIQUETAS.CODIGO = PRODUTOS.CODIGOETIQUETA
    WHERE ITENSPEDIDO.DATADELETE IS NULL AND ITENSPEDIDO.QUANTIDADE > 0
    AND PEDIDOS.DATADELETE IS NULL AND PRODUTOS.CODIGOPRODUTOTIPO IN ({codigosTipoStr})
    AND Pedidos.DataAbertura BETWEEN @dataInicial AND @dataFinal
    GROUP BY Codigo, ItemPorKg, CodigoProdutoDetalhe, CodigoPersonalizado, Nome, DescricaoCategoria, EstoqueAtual, EstoqueMinimo, PrecoCusto, PrecoVenda, EstoqueControlado

    UNION ALL

    SELECT
    PRODUTOS.CODIGO AS Codigo,
    PRODUTOS.ITEMPORKG,
    0 AS CodigoProdutoDetalhe,
    PRODUTOS.CODIGOPERSONALIZADO AS CodigoPersonalizado,
    PRODUTOS.NOME AS Nome,
    ETIQUETAS.DESCRICAO AS DescricaoCategoria,
    PRODUTOS.ESTOQUEATUAL AS EstoqueAtual,
    PRODUTOS.ESTOQUEMINIMO AS EstoqueMinimo,
    PRODUTOS.PRECOCUSTO AS PrecoCusto,
    PRODUTOS.PRECOVENDA AS PrecoVenda,
    PRODUTOS.ESTOQUECONTROLADO AS EstoqueControlado,

    CAST(PRODUTOS.PRECOCUSTO * CAST(PRODUTOS.ESTOQUEATUAL AS DOUBLE PRECISION) AS DOUBLE PRECISION) AS CustoEstoque,
    CAST(AVG(ItensPedido.PrecoCusto) AS DECIMAL(16, 4)) AS CustoMedio,
    CAST(SUM(ItensPedido.Quantidade * ItensPedido.PrecoCusto) AS DECIMAL(16, 4)) AS CustoTotal,
    CAST(SUM(ItensPedido.Quantidade) AS DECIMAL(18, 4)) AS QuantidadeVendida,
    CAST(SUM(ItensPedido.Quantidade * ItensPedido.ValorUnitario) AS DECIMAL(16, 4)) AS LucroBruto,
    CAST(SUM(ItensPedido.Quantidade * (ItensPedido.ValorUnitario - ItensPedido.PrecoCusto)) AS DECIMAL(16, 4)) AS LucroLiquido,
    cast(avg(ItensPedido.TEMPOENTREGAMINUTOS) as integer) as TempoMedioEntrega,
    cast(avg(ItensPedido.TEMPOPRODUCAOMINUTOS) as integer) as TempoMedioProducao

    FROM ITENSPEDIDO
    INNER JOIN PEDIDOS ON PEDIDOS.CODIGO = ITENSPEDIDO.CODIGOPEDIDO
    INNER JOIN PRODUTOS ON ITENSPEDIDO.CODIGOPRODUTO = PRODUTOS.CODIGO
    INNER JOIN ETIQUETAS ON ETIQUETAS.CODIGO = PRODUTOS.CODIGOETIQUETA
    WHERE ITENSPEDIDO.DATADELETE IS NULL AND ITENSPEDIDO.QUANTIDADE > 0
    AND PEDIDOS.DATADELETE IS NULL AND PRODUTOS.CODIGOPRODUTOTIPO IN ({codigosTipoStr})
    AND Pedidos.DataAbertura BETWEEN @dataInicial AND @dataFinal
    AND ITENSPEDIDO.CODIGOPRODUTODETALHE IS NULL
    GROUP BY Codigo, ItemPorKg, CodigoProdutoDetalhe, CodigoPersonalizado, Nome, DescricaoCategoria, EstoqueAtual, EstoqueMinimo, PrecoCusto, PrecoVenda, EstoqueControlado

)
GROUP BY Codigo, ItemPorKg, ItemPorKgDescricao, CodigoProdutoDetalhe, CodigoPersonalizado, Nome, DescricaoCategoria, EstoqueAtual, EstoqueMinimo, PrecoCusto, PrecoVenda, EstoqueControlado
ORDER BY {orderBy} DESC, DescricaoCategoria ASC, Nome ASC;";
            }
            else if (codigosTipo.Contains(2))
            {
                // Ingredient usage starts from the ingredient's PRODUTODETALHE. It follows the
                // PRODUTOFICHA rows where that detail is the item (CODIGOPRODUTODETALHEITEM) to
                // the detail owning the sheet, then to the order items of that detail.
                // QuantidadeVendida is Σ item qty × sheet qty, so 4 pizzas each needing 0.25 of
                // cheese give 1.0. CustoTotal multiplies that usage by the ingredient's current
                // PRECOCUSTO, not the cost stored on the order item. The type filter applies to
                // the ingredient product, and the profit columns are fixed at 0.
                query = $@"SELECT 
Codigo,
CodigoProdutoDetalhe,
CodigoPersonalizado,
Nome,
UnidadeComercializacao,
DescricaoCategoria,
EstoqueAtual,
EstoqueMinimo,
PrecoCusto,
PrecoVenda,
EstoqueControlado,
AVG(CustoEstoque) AS CustoEstoque,
0 AS CustoMedio,
SUM(CustoTotal) AS CustoTotal,
SUM(QuantidadeVendida) AS QuantidadeVendida,
0 AS LucroBruto,
0 AS LucroLiquido,
0 AS MargemLucroBruta,
0 AS Ordem
FROM
(SELECT
PRODUTOS.CODIGO AS Codigo,
PRODUTODETALHE.CODIGO AS CodigoProdutoDetalhe,
PRODUTOS.CODIGOPERSONALIZADO AS CodigoPersonalizado,
PRODUTOS.NOME AS Nome,
uc.SIGLA as UnidadeComercializacao,
ETIQUETAS.DESCRICAO AS DescricaoCategoria,
PRODUTODETALHE.ESTOQUEATUAL AS EstoqueAtual,
PRODUTODETALHE.ESTOQUEMINIMO AS EstoqueMinimo,
PRODUTODETALHE.PRECOCUSTO AS PrecoCusto,
PRODUTODETALHE.PRECOVENDA AS PrecoVenda,
IIF(PRODUTODETALHE.ESTOQUECONTROLADO = 0, 'N', 'S') AS EstoqueControlado,

COALESCE(CAST(PRODUTODETALHE.PRECOCUSTO * CAST(PRODUTODETALHE.ESTOQUEATUAL AS DOUBLE PRECISION) AS DOUBLE PRECISION), 0) AS CustoEstoque,
0 AS CustoMedio,
COALESCE(CAST(SUM(ItensPedido.Quantidade * PRODUTOFICHA.QUANTIDADE * PRODUTODETALHE.PRECOCUSTO) AS DECIMAL(16, 4)), 0) AS CustoTotal,
COALESCE(CAST((SUM(ItensPedido.Quantidade * PRODUTOFICHA.QUANTIDADE)) AS DECIMAL(16, 4)), 0) AS QuantidadeVendida,
0 AS LucroBruto,
0 AS LucroLiquido

FROM PRODUTODETALHE
INNER JOIN PRODUTOS ON PRODUTOS.CODIGO = PRODUTODETALHE.CODIGOPRODUTO
INNER JOIN ETIQUETAS ON ETIQUETAS.CODIGO = PRODUTOS.CODIGOETIQUETA
inner join UNIDADECOMERCIALIZACAO uc on uc.CODIGO = Produtos.CODIGOUNIDADECOMERCIAL
INNER JOIN PRODUTOFICHA ON PRODUTOFICHA.CODIGOPRODUTODETALHEITEM = PRODUTODETALHE.CODIGO
INNER JOIN ITENSPEDIDO ON ITENSPEDIDO.CODIGOPRODUTODETALHE = PRODUTOFICHA.CODIGOPRODUTODETALHE

INNER JOIN PEDIDOS ON PEDIDOS.CODIGO = ITENSPEDIDO.CODIGOPEDIDO

WHERE ITENSPEDIDO.DATADELETE IS NULL AND ITENSPEDIDO.QUANTIDADE > 0
AND PEDIDOS.DATADELETE IS NULL AND PRODUTOS.CODIGOPRODUTOTIPO IN ({codigosTipoStr})
AND PEDIDOS.DATAABERTURA BETWEEN @dataInicial AND @dataFinal

GROUP BY Codigo, CodigoProdutoDetalhe, CodigoPersonalizado, Nome, uc.SIGLA, DescricaoCategoria, EstoqueAtual, EstoqueMinimo, PrecoCusto, PrecoVenda, EstoqueControlado
)
GROUP BY Codigo, CodigoProdutoDetalhe, CodigoPersonalizado, Nome, UnidadeComercializacao, DescricaoCategoria, EstoqueAtual, EstoqueMinimo, PrecoCusto, PrecoVenda, EstoqueControlado
ORDER BY {orderBy} DESC, DescricaoCategoria ASC, Nome ASC;";
            }
            else if (codigosTipo.Contains(4))
            {
                // Combo ranking: the ItensCombo subquery sums the child items
                // (CODIGOITEMPEDIDOTIPO 4 with a CODIGOPAI) per parent item, and the inner join
                // attaches those sums to the parent item row. A combo item with no such children
                // in the period is left out. QuantidadeVendida counts distinct parent order items
                // rather than summing their quantity. CustoMedio averages the per-parent cost
                // totals, so two combos costing 8 and 10 give CustoMedio 9 and CustoTotal 18.
                query = $@"SELECT 
Codigo,
CodigoProdutoDetalhe,
CodigoPersonalizado,
Nome,
DescricaoCategoria,
EstoqueAtual,
EstoqueMinimo,
PrecoCusto,
PrecoVenda,
EstoqueControlado,
AVG(CustoEstoque) AS CustoEstoque,
AVG(CustoMedio) AS CustoMedio,
SUM(CustoTotal) AS CustoTotal,
SUM(QuantidadeVendida) AS QuantidadeVendida,
SUM(LucroBruto) AS LucroBruto,
SUM(LucroLiquido) AS LucroLiquido,
0 AS MargemLucroBruta,
0 AS Ordem
FROM
(SELECT
PRODUTOS.CODIGO AS Codigo,
PRODUTODETALHE.CODIGO AS CodigoProdutoDetalhe,
PRODUTOS.CODIGOPERSONALIZADO AS CodigoPersonalizado,
PRODUTOS.NOME AS Nome,
ETIQUETAS.DESCRICAO AS DescricaoCategoria,
PRODUTODETALHE.ESTOQUEATUAL AS EstoqueAtual,
PRODUTODETALHE.ESTOQUEMINIMO AS EstoqueMinimo,
PRODUTODETALHE.PRECOCUSTO AS PrecoCusto,
PRODUTODETALHE.PRECOVENDA AS PrecoVenda,
IIF(PRODUTODETALHE.ESTOQUECONTROLADO = 0, 'N', 'S') AS EstoqueControlado,
CAST(PRODUTODETALHE.PRECOCUSTO * CAST(PRODUTODETALHE.ESTOQUEATUAL AS DOUBLE PRECISION) AS DOUBLE PRECISION) AS CustoEstoque,
AVG(ItensCombo.CustoTotal) AS CustoMedio,
SUM(ItensCombo.CustoTotal) AS CustoTotal,
CAST(COUNT(DISTINCT ITENSPEDIDO.CODIGO) AS DECIMAL(16, 4)) AS QuantidadeVendida,
SUM(ItensCombo.LucroBruto) AS LucroBruto,
SUM(ItensCombo.LucroLiquido) AS LucroLiquido

FROM ITENSPEDIDO
INNER JOIN PEDIDOS ON PEDIDOS.CODIGO = ITENSPEDIDO.CODIGOPEDIDO
INNER JOIN PRODUTODETALHE ON PRODUTODETALHE.CODIGO = ITENSPEDIDO.CODIGOPRODUTODETALHE
INNER JOIN PRODUTOS ON PRODUTODETALHE.CODIGOPRODUTO = PRODUTOS.CODIGO
INNER JOIN ETIQUETAS ON ETIQUETAS.CODIGO = PRODUTOS.CODIGOETIQUETA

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

WHERE ITENSPEDIDO.DATADELETE IS NULL 
AND PEDIDOS.DATADELETE IS NULL AND PRODUTOS.CODIGOPRODUTOTIPO IN ({codigosTipoStr})
AND PEDIDOS.DATAABERTURA BETWEEN @dataInicial AND @dataFinal

GROUP BY Codigo, CodigoProdutoDetalhe, CodigoPersonalizado, Nome, DescricaoCategoria, EstoqueAtual, EstoqueMinimo, PrecoCusto, PrecoVenda, EstoqueControlado
)
GROUP BY Codigo, CodigoProdutoDetalhe, CodigoPersonalizado, Nome, DescricaoCategoria, EstoqueAtual, EstoqueMinimo, PrecoCusto, PrecoVenda, EstoqueControlado
ORDER BY {orderBy} DESC, DescricaoCategoria ASC, Nome ASC;";
            }
            else
                return new List<ProdutosVenda>();

            // Only the dates are bound. The type list and orderBy are already in the text.
            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            // Rows arrive sorted by the chosen column, then by category and name, and that order
            // drives the numbering below. CustoEstoque is the current cost × current stock, for
            // example 2.50 × 40 = 100. The first query also returns the average delivery and
            // production times in whole minutes.
            var listaProdutos = db.Database.SqlQuery<ProdutosVenda>(query, paramDataInicial, paramDataFinal).ToList();

            // Two separate counters let weighable items (ItemPorKg "S") and unit items each be
            // ranked from 1.
            int countOrdem = 0;
            int countOrdemKg = 0;

            // Walks the list in database order, so the positions follow the ORDER BY. Example:
            // rows flagged S, N, S, N get Ordem 1, 1, 2, 2.
            foreach (var item in listaProdutos)
            {
                // Only a value that converts to exactly "S" goes to the by-weight counter.
                // Anything else, "N" included, goes to the unit counter.
                if (Helper.ToStringOrEmptyString(item.ItemPorKg) == "S")
                    item.Ordem = ++countOrdemKg;
                else
                    item.Ordem = ++countOrdem;
            }

            // Ordem is the only field changed after the query. Every other value is exactly as the
            // database returned it.
            return listaProdutos;
        }

        /// <summary>
        /// Lists every non-discontinued product detail of the given types with lifetime sales
        /// figures; there is no date filter. The LEFT JOIN to ITENSPEDIDO keeps products that were
        /// never sold, and their sums come back NULL. Deleted and zero-quantity items are excluded
        /// inside the join condition rather than in WHERE, so the product row survives even when
        /// all of its items are filtered out.
        /// </summary>
        public List<ProdutosVenda> GetListaProdutos(int[] codigosTipo = null)
        {
            // Null means types 1, 4 and 5, so combos appear here by default, unlike the period
            // reports, whose default is 1 and 5.
            if (codigosTipo == null)
                codigosTipo = new int[] { 1, 4, 5 };

            string codigosTipoStr = string.Join(",", codigosTipo);

            // Nome gets the size description appended when a PRODUTOTAMANHO row matches, so
            // "Pizza" with size "Grande" becomes "Pizza Grande". The outer WHERE keeps only rows
            // with a positive CodigoProdutoDetalhe, which gives one row per product detail, sorted
            // by category and then name. MargemLucroBruta comes back as 0, and no Ordem column is
            // selected.
            var query = $@"SELECT 
Codigo,
CodigoProdutoDetalhe,
CodigoPersonalizado,
Nome,
DescricaoCategoria,
EstoqueAtual,
EstoqueMinimo,
PrecoCusto,
PrecoVenda,
EstoqueControlado,
AVG(CustoEstoque) AS CustoEstoque,
AVG(CustoMedio) AS CustoMedio,
SUM(CustoTotal) AS CustoTotal,
SUM(QuantidadeVendida) AS QuantidadeVendida,
SUM(LucroBruto) AS LucroBruto,
SUM(LucroLiquido) AS LucroLiquido,
0 AS MargemLucroBruta
FROM
(
SELECT
PRODUTOS.CODIGO AS Codigo,
PRODUTODETALHE.CODIGO AS CodigoProdutoDetalhe,
PRODUTOS.CODIGOPERSONALIZADO AS CodigoPersonalizado,
IIF(PRODUTOTAMANHO.CODIGO > 0, (PRODUTOS.NOME || ' ' || PRODUTOTAMANHO.DESCRICAO), PRODUTOS.NOME) AS Nome,
ETIQUETAS.DESCRICAO AS DescricaoCategoria,
PRODUTODETALHE.ESTOQUEATUAL AS EstoqueAtual,
PRODUTODETALHE.ESTOQUEMINIMO AS EstoqueMinimo,
PRODUTODETALHE.PRECOCUSTO AS PrecoCusto,
PRODUTODETALHE.PRECOVENDA AS PrecoVenda,
IIF(PRODUTODETALHE.ESTOQUECONTROLADO = 0, 'N', 'S') AS EstoqueControlado,

CAST(PRODUTODETALHE.PRECOCUSTO * CAST(PRODUTODETALHE.ESTOQUEATUAL AS DOUBLE PRECISION) AS DOUBLE PRECISION) AS CustoEstoque,
CAST(AVG(ItensPedido.PrecoCusto) AS DECIMAL(16, 4)) AS CustoMedio,
CAST(SUM(ItensPedido.Quantidade * ItensPedido.PrecoCusto) AS DECIMAL(16, 4)) AS CustoTotal,
SUM(ItensPedido.Quantidade) AS QuantidadeVendida,
CAST(SUM(ItensPedido.Quantidade * ItensPedido.ValorUnitario) AS DECIMAL(16, 4)) AS LucroBruto,
CAST(SUM(ItensPedido.Quantidade * (ItensPedido.ValorUnitario - ItensPedido.PrecoCusto)) AS DECIMAL(16, 4)) AS LucroLiquido

FROM PRODUTODETALHE
INNER JOIN PRODUTOS ON PRODUTODETALHE.CODIGOPRODUTO = PRODUTOS.CODIGO
INNER JOIN ETIQUETAS ON ETIQUETAS.CODIGO = PRODUTOS.CODIGOETIQUETA
LEFT JOIN PRODUTOTAMANHO ON PRODUTOTAMANHO.CODIGO = PRODUTODETALHE.CODIGOPRODUTOTAMANHO
LEFT JOIN ITENSPEDIDO ON ITENSPEDIDO.CODIGOPRODUTODETALHE = PRODUTODETALHE.CODIGO AND ITENSPEDIDO.DATADELETE IS NULL AND ITENSPEDIDO.QUANTIDADE > 0

WHERE PRODUTOS.CODIGOPRODUTOTIPO IN ({ codigosTipoStr})
AND PRODUTOS.DESCONTINUADO = 'N'
GROUP BY Codigo, CodigoProdutoDetalhe, CodigoPersonalizado, Nome, DescricaoCategoria, EstoqueAtual, EstoqueMinimo, PrecoCusto, PrecoVenda, EstoqueControlado


UNION ALL

SELECT
PRODUTOS.CODIGO AS Codigo,
0 AS CodigoProdutoDetalhe,
PRODUTOS.CODIGOPERSONALIZADO AS CodigoPersonalizado,
PRODUTOS.NOME AS Nome,
ETIQUETAS.DESCRICAO AS DescricaoCategoria,
PRODUTOS.ESTOQUEATUAL AS EstoqueAtual,
PRODUTOS.ESTOQUEMINIMO AS EstoqueMinimo,
PRODUTOS.PRECOCUSTO AS PrecoCusto,
PRODUTOS.PRECOVENDA AS PrecoVenda,
PRODUTOS.ESTOQUECONTROLADO AS EstoqueControlado,

CAST(PRODUTOS.PRECOCUSTO * CAST(PRODUTOS.ESTOQUEATUAL AS DOUBLE PRECISION) AS DOUBLE PRECISION) AS CustoEstoque,
CAST(AVG(ItensPedido.PrecoCusto) AS DECIMAL(16, 4)) AS CustoMedio,
CAST(SUM(ItensPedido.Quantidade * ItensPedido.PrecoCusto) AS DECIMAL(16, 4)) AS CustoTotal,
SUM(ItensPedido.Quantidade) AS QuantidadeVendida,
CAST(SUM(ItensPedido.Quantidade * ItensPedido.ValorUnitario) AS DECIMAL(16, 4)) AS LucroBruto,
CAST(SUM(ItensPedido.Quantidade * (ItensPedido.ValorUnitario - ItensPedido.PrecoCusto)) AS DECIMAL(16, 4)) AS LucroLiquido

FROM PRODUTOS
INNER JOIN ETIQUETAS ON ETIQUETAS.CODIGO = PRODUTOS.CODIGOETIQUETA
LEFT JOIN ITENSPEDIDO ON ITENSPEDIDO.CODIGOPRODUTO = PRODUTOS.CODIGO AND ITENSPEDIDO.DATADELETE IS NULL AND ITENSPEDIDO.QUANTIDADE > 0

WHERE PRODUTOS.CODIGOPRODUTOTIPO IN ({ codigosTipoStr})
AND PRODUTOS.DESCONTINUADO = 'N'
GROUP BY Codigo, CodigoProdutoDetalhe, CodigoPersonalizado, Nome, DescricaoCategoria, EstoqueAtual, EstoqueMinimo, PrecoCusto, PrecoVenda, EstoqueControlado
)
WHERE CodigoProdutoDetalhe > 0
GROUP BY Codigo, CodigoProdutoDetalhe, CodigoPersonalizado, Nome, DescricaoCategoria, EstoqueAtual, EstoqueMinimo, PrecoCusto, PrecoVenda, EstoqueControlado
ORDER BY DescricaoCategoria, Nome";

            // No parameters are bound; the type codes are the only inputs and they are already in
            // the text.
            var listaProdutos = db.Database.SqlQuery<ProdutosVenda>(query).ToList();

            return listaProdutos;
        }

        /// <summary>
        /// Reports the stock position of every controlled, non-deleted detail of non-discontinued
        /// products of types 1 and 2. Each row gets a status label and a percentage against the
        /// minimum. Rows are sorted by that percentage ascending, so the details furthest below
        /// their minimum come first.
        /// </summary>
        public List<ProdutosEstoque> GetListaProdutosEstoque()
        {
            // DiferencaPercentualEstoqueMin is (current − minimum) / minimum × 100 when the
            // minimum is positive, and 100 otherwise, so there is no division by zero. For
            // example, 5 in stock with minimum 20 gives −75, and 30 with minimum 20 gives 50.
            // EstoqueStatus tests its cases in order: stock 0 with minimum 10 reads 'Estoque
            // insuficiente', 8 reads 'Estoque abaixo do mínimo', and 12 reads 'Estoque regular'.
            var query = $@"SELECT
PRODUTOS.CODIGO AS Codigo,
PRODUTODETALHE.CODIGO AS CodigoProdutoDetalhe,
PRODUTOS.CODIGOPERSONALIZADO AS CodigoPersonalizado,
PRODUTOS.NOME AS Nome,
ETIQUETAS.DESCRICAO AS DescricaoCategoria,
PRODUTOTIPO.DESCRICAO AS DescricaoTipoProduto,
uc.SIGLA as UnidadeComercializacao,
PRODUTODETALHE.ESTOQUEMINIMO AS EstoqueMinimo,
PRODUTODETALHE.ESTOQUEATUAL AS EstoqueAtual,
PRODUTODETALHE.PRECOCUSTO AS PrecoCusto,
PRODUTODETALHE.PRECOVENDA AS PrecoVenda,

CAST(PRODUTODETALHE.PRECOCUSTO * CAST(PRODUTODETALHE.ESTOQUEATUAL AS DECIMAL(16, 4)) AS DECIMAL(16, 4))  CustoEstoque,

IIF(PRODUTODETALHE.ESTOQUEMINIMO > 0, 
 (((CAST(PRODUTODETALHE.ESTOQUEATUAL AS DECIMAL(16, 4)) - (CAST(PRODUTODETALHE.ESTOQUEMINIMO AS DECIMAL(16, 4)))) / (CAST(PRODUTODETALHE.ESTOQUEMINIMO AS DECIMAL(16, 4))) * 100)), 100
) AS DiferencaPercentualEstoqueMin,

case 
   when (CAST(PRODUTODETALHE.ESTOQUEATUAL AS DECIMAL(16, 4)) <= 0) then 'Estoque insuficiente'
   when (CAST(PRODUTODETALHE.ESTOQUEATUAL AS DECIMAL(16, 4)) < (CAST(PRODUTODETALHE.ESTOQUEMINIMO AS DECIMAL(16, 4)))) then 'Estoque abaixo do mínimo'
   else 'Estoque regular'
 end AS EstoqueStatus

FROM PRODUTODETALHE

INNER JOIN PRODUTOS ON PRODUTODETALHE.CODIGOPRODUTO = PRODUTOS.CODIGO
INNER JOIN ETIQUETAS ON ETIQUETAS.CODIGO = PRODUTOS.CODIGOETIQUETA
INNER JOIN PRODUTOTIPO ON PRODUTOTIPO.CODIGO = PRODUTOS.CODIGOPRODUTOTIPO
inner join UNIDADECOMERCIALIZACAO uc on uc.CODIGO = PRODUTOS.CODIGOUNIDADECOMERCIAL

WHERE PRODUTOS.DESCONTINUADO = 'N' AND PRODUTODETALHE.DATADELETE IS NULL
AND PRODUTODETALHE.ESTOQUECONTROLADO > 0 AND PRODUTOS.CODIGOPRODUTOTIPO IN (1,2)

GROUP BY Codigo, CodigoProdutoDetalhe, Nome, CodigoPersonalizado, DescricaoCategoria, DescricaoTipoProduto, uc.SIGLA, EstoqueAtual, EstoqueMinimo, PrecoCusto, PrecoVenda

ORDER BY DiferencaPercentualEstoqueMin;";


            // The percentage and status are computed in SQL; nothing is adjusted afterwards in C#.
            var listaProdutos = db.Database.SqlQuery<ProdutosEstoque>(query).ToList();

            return listaProdutos;
        }

        /// <summary>
        /// Returns one row per sold order item of product types 1, 3, 4 or 5 that is linked through
        /// a product detail, with item, product, fiscal, invoice and order data side by side.
        /// tipoFiltro "A" filters the period by the order's opening date. Any other value, null
        /// included, filters by the item's registration timestamp, so an item added today to an
        /// order opened yesterday falls into different periods under each choice.
        /// </summary>
        public List<ItensVendidos> GetItensVendidosPeriodo(DateTime dataInicial, DateTime dataFinal, string tipoFiltro)
        {
            // TIPOPEDIDO maps Numero −2 to 'Caixa' and −1 to 'Balcão'; 0 with a DELIVERY row is
            // 'Delivery', and everything else is 'Mesa/Comanda', including 0 without a delivery.
            // NUMEROMESACOMANDA is NULL for numbers ≤ 0. STATUSPEDIDO tests the fiado contact
            // before the close date, so a closed fiado order still reads 'Finalizado Fiado'. The
            // ICMS join uses the product's own config when USACONFIGICMS is 0, the shared one when
            // it is 1, and none for type 3. NFCE rows join only with SITUACAONFCE 1.
            var query = $@"SELECT 
ITENSPEDIDO.DATAHORACADASTRO AS DATAHORAINSERTITEMPEDIDO,
ITENSPEDIDO.PRECOCUSTO AS PRECOCUSTOUNITARIOITEMPEDIDO,
(ITENSPEDIDO.QUANTIDADE * ITENSPEDIDO.PRECOCUSTO) AS PRECOCUSTOTOTALITEMPEDIDO,
ITENSPEDIDO.QUANTIDADE AS QUANTIDADEITEMPEDIDO,
ITENSPEDIDO.VALORUNITARIO AS VALORUNITARIOITEMPEDIDO,
cast(ITENSPEDIDO.QUANTIDADE * ITENSPEDIDO.VALORUNITARIO as decimal(16, 2)) as VALORTOTALITEMPEDIDO,
COALESCE(CONTATOATENDENTEITEMPEDIDO.NOME, CONTATOUSUARIOPEDIDO.NOME) AS NOMEATENDENTEITEMPEDIDO,
ITEMPEDIDOTIPO.DESCRICAO AS DESCRICAOTIPOITEM, ITENSPEDIDO.DETALHES,
ITENSPEDIDO.DATAHORAENTREGUE, ITENSPEDIDO.TEMPOENTREGAMINUTOS,
ITENSPEDIDO.DATAHORAPRODUZIDO,ITENSPEDIDO.TEMPOPRODUCAOMINUTOS,
COLPRODUZIDO.NOME PRODUZIDOPOR,
COLENTREGUE.NOME ENTREGUEPOR,

PRODUTOS.CODIGO AS CODIGOPRODUTO,
PRODUTOS.CODIGOPERSONALIZADO AS CODIGOPERSONALIZADOPRODUTO,
TRIM(COALESCE(PRODUTOPERSONALIZADO.DESCRICAO, '') || ' ' || PRODUTOS.NOME || ' ' || COALESCE(PRODUTOTAMANHO.DESCRICAO, '')) AS NOMEPRODUTO,
PRODUTOTIPO.DESCRICAO AS TIPOPRODUTO,
ETIQUETAS.DESCRICAO AS CATEGORIAPRODUTO,
uc.SIGLA as UNIDADECOMERCIALIZACAO,
PRODUTODETALHE.PRECOCUSTO AS PRECOCUSTOATUALPRODUTO,
PRODUTODETALHE.PRECOVENDA AS PRECOVENDAATUALPRODUTO,
IIF(PRODUTODETALHE.ESTOQUECONTROLADO = 0, 'N', 'S') AS ESTOQUECONTROLADO,
PRODUTODETALHE.ESTOQUEMINIMO,
PRODUTODETALHE.ESTOQUEATUAL,

PRODUTOS.NCM AS NCMPRODUTO,
PRODUTOS.CEST AS CESTPRODUTO,
PRODUTOS.ALIQUOTATRANSPARENCIA AS ALIQUOTATRANSPARENCIAPRODUTO,
PRODUTOS.ALIQUOTACOFINS AS ALIQUOTACOFINSPRODUTO,
PRODUTOS.ALIQUOTAPIS AS ALIQUOTAPISPRODUTO,
cfgicms.CFOP AS CFOPPRODUTO,
--cfgicms.CODIGOMODALIDADEBCICMS AS MODALIDADEBCICMSPRODUTO,
cfgicms.PERCENTUALREDUCAOBCICMS AS PERCENTUALREDUCAOBCICMSPRODUTO,
cfgicms.SITUACAOTRIBUTARIA AS SITUACAOTRIBUTARIAPRODUTO,
PRODUTOS.SITUACAOTRIBUTARIACOFINS AS SITUACAOTRIBUTARIACOFINSPRODUTO,
PRODUTOS.SITUACAOTRIBUTARIAPIS AS SITUACAOTRIBUTARIAPISPRODUTO,
PRODUTOS.TIPOALIQUOTACOFINS AS TIPOALIQUOTACOFINSPRODUTO,
PRODUTOS.TIPOALIQUOTAPIS AS TIPOALIQUOTAPISPRODUTO,

NFCE.CODIGO AS CODIGONF,
NFCE.CHAVEACESSO AS CHAVECESSONF,
NFCE.DATAHORAEMISSAO AS DATAHORAEMISSAONF,
NFCE.SERIE AS SERIENF,
NFCE.NUMERO AS NUMERONF,
PEDIDOS.NUMERODOCUMENTODESTINATARIO AS NUMERODOCUMENTONF,
SITUACAONFCE.DESCRICAO AS SITUACAONF,

PEDIDOS.CODIGO AS CODIGOPEDIDO,
IIF(PEDIDOS.NUMERO > 0, PEDIDOS.NUMERO, NULL) AS NUMEROMESACOMANDA,
PEDIDOS.DATAABERTURA AS DATAABERTURAPEDIDO,
PEDIDOS.DATAFECHAMENTO AS DATAFECHAMENTOPEDIDO,
CONTATOUSUARIOPEDIDO.NOME AS NOMEUSUARIOPEDIDO,
CONTATOCLIENTE.NOME AS NOMECLIENTEPEDIDO,
CASE
       WHEN PEDIDOS.Numero = -2 THEN 'Caixa' 
       WHEN PEDIDOS.Numero = -1 THEN 'Balcão'
       WHEN (PEDIDOS.Numero = 0 AND DELIVERY.CodigoPedido IS NOT NULL) THEN 'Delivery' 
       ELSE 'Mesa/Comanda'
    END AS TIPOPEDIDO, 

CASE
   WHEN PEDIDOS.CodigoContatoFiado IS NOT NULL THEN 'Finalizado Fiado'
   WHEN PEDIDOS.DataFechamento IS NOT NULL THEN 'Finalizado Pago' 
   ELSE 'Em Aberto'
END AS STATUSPEDIDO,

PEDIDOORIGEM.DESCRICAO AS PEDIDOORIGEM,

DELIVERY.ENTREGAPREVISTAEM

FROM PRODUTODETALHE
INNER JOIN PRODUTOS ON PRODUTOS.CODIGO = PRODUTODETALHE.CODIGOPRODUTO
INNER JOIN PRODUTOTIPO ON PRODUTOTIPO.CODIGO = Produtos.CODIGOPRODUTOTIPO
INNER JOIN ETIQUETAS ON ETIQUETAS.CODIGO = PRODUTOS.CODIGOETIQUETA
inner join UNIDADECOMERCIALIZACAO uc on uc.CODIGO = Produtos.CODIGOUNIDADECOMERCIAL

INNER JOIN ITENSPEDIDO ON ITENSPEDIDO.CODIGOPRODUTODETALHE = PRODUTODETALHE.CODIGO AND ITENSPEDIDO.DATADELETE IS NULL
INNER JOIN ITEMPEDIDOTIPO ON ITEMPEDIDOTIPO.CODIGO = ITENSPEDIDO.CODIGOITEMPEDIDOTIPO
INNER JOIN PEDIDOS ON PEDIDOS.CODIGO = ITENSPEDIDO.CODIGOPEDIDO AND PEDIDOS.DATADELETE IS NULL

LEFT JOIN PRODUTOTAMANHO ON PRODUTOTAMANHO.CODIGO = PRODUTODETALHE.CODIGOPRODUTOTAMANHO
LEFT JOIN PRODUTOPERSONALIZADO ON PRODUTOPERSONALIZADO.CODIGO = PRODUTOTAMANHO.CODIGOPRODUTOPERSONALIZADO

LEFT JOIN DELIVERY ON DELIVERY.CODIGOPEDIDO = PEDIDOS.CODIGO

LEFT JOIN NFCE ON NFCE.PEDIDO = PEDIDOS.CODIGO AND NFCE.SITUACAONFCE = 1
LEFT JOIN SITUACAONFCE ON NFCE.SITUACAONFCE = SITUACAONFCE.CODIGO

LEFT JOIN CONTATOS AS ContatoAtendenteItemPedido ON ContatoAtendenteItemPedido.CODIGO = ITENSPEDIDO.CODIGOCOLABORADOR
LEFT JOIN CONTATOS AS COLPRODUZIDO ON COLPRODUZIDO.CODIGO = ITENSPEDIDO.CODIGOCOLABORADORPRODUZIDO
LEFT JOIN CONTATOS AS COLENTREGUE ON COLENTREGUE.CODIGO = ITENSPEDIDO.CODIGOCOLABORADORENTREGUE
LEFT JOIN CONTATOS AS ContatoCliente ON ContatoCliente.CODIGO = PEDIDOS.CODIGOCONTATOCLIENTE
LEFT JOIN CONTATOS AS ContatoUsuarioPedido ON ContatoUsuarioPedido.CODIGO = PEDIDOS.CODIGOCOLABORADOR

LEFT JOIN PEDIDOORIGEM ON PEDIDOS.CODIGOPEDIDOORIGEM = PEDIDOORIGEM.CODIGO

left join CONFIGICMS cfgicms on 
    ((cfgicms.CODIGOPRODUTO = PRODUTOS.CODIGO and PRODUTOS.USACONFIGICMS = 0) or
     (cfgicms.CODIGO = PRODUTOS.CONFIGICMS and PRODUTOS.USACONFIGICMS = 1)) AND PRODUTOS.CODIGOPRODUTOTIPO <> 3

WHERE 
ITENSPEDIDO.QUANTIDADE > 0
AND PRODUTOS.CODIGOPRODUTOTIPO IN (1,3,4,5)
AND { (tipoFiltro == "A" ? "PEDIDOS.DATAABERTURA" : "ITENSPEDIDO.DATAHORACADASTRO") } BETWEEN @dataInicial AND @dataFinal

ORDER BY DataHoraInsertItemPedido, NOMEPRODUTO;";


            // The dates are bound the same way whichever date column tipoFiltro chose.
            var paramDataInicial = new FbParameter("@dataInicial", dataInicial);
            var paramDataFinal = new FbParameter("@dataFinal", dataFinal);

            // The upper-case aliases must match the ItensVendidos property names for mapping.
            // NOMEATENDENTEITEMPEDIDO falls back from the item's collaborator to the order's
            // collaborator. NOMEPRODUTO joins personalization, name and size with missing parts
            // turned into '' and then trimmed, so a NULL personalization with name "Pizza" and
            // size "Grande" becomes "Pizza Grande".
            var listaItens = db.Database.SqlQuery<ItensVendidos>(query, paramDataInicial, paramDataFinal).ToList();

            return listaItens;
        }

        /// <summary>
        /// Short list of controlled (flag exactly 1), non-deleted details of non-discontinued
        /// products whose stock is strictly below the minimum, lowest stock first. A detail sitting
        /// exactly at its minimum is not listed. Unlike GetListaProdutosEstoque, no product type
        /// filter applies.
        /// </summary>
        public List<ProdutosEstoque> GetProdutosAbaixoEstoque()
        {
            var query = $@"SELECT
PRODUTOS.CODIGO AS Codigo,
PRODUTOS.NOME AS Nome,
PRODUTOTIPO.DESCRICAO AS DescricaoTipoProduto,
PRODUTODETALHE.ESTOQUEMINIMO AS EstoqueMinimo,
PRODUTODETALHE.ESTOQUEATUAL AS EstoqueAtual
FROM PRODUTODETALHE
INNER JOIN PRODUTOS ON PRODUTOS.CODIGO = PRODUTODETALHE.CODIGOPRODUTO
INNER JOIN PRODUTOTIPO ON PRODUTOTIPO.CODIGO = PRODUTOS.CODIGOPRODUTOTIPO
WHERE PRODUTODETALHE.ESTOQUECONTROLADO = 1
AND PRODUTODETALHE.DATADELETE IS NULL
AND PRODUTOS.DESCONTINUADO = 'N'
AND PRODUTODETALHE.ESTOQUEATUAL < PRODUTODETALHE.ESTOQUEMINIMO
ORDER BY PRODUTODETALHE.ESTOQUEATUAL;
";

            var listaProdutos = db.Database.SqlQuery<ProdutosEstoque>(query).ToList();

            return listaProdutos;
        }

        /// <summary>
        /// Reports the stock held on a given date per controlled product detail. For each detail,
        /// the movement with the highest CODIGO at or before data is taken as the last one, and its
        /// QTDFINAL is the quantity held then. The optional category and type filters and the
        /// deleted-detail switch narrow the result. With ignorarExcluidos false, deleted details
        /// still appear.
        /// </summary>
        public List<PosicaoEstoque> GetPosicaoEstoque(DateTime data, int? codigoCatagoria = null, int? codigoProdutoTipo = null, bool ignorarExcluidos = false)
        {
            // Each optional filter is added as SQL text only when its value is present. The
            // placeholder therefore exists exactly when the matching parameter is passed below.
            var extraCondicaoCategoria = codigoCatagoria.HasValue ? "AND prod.CODIGOETIQUETA = @codigoCategoria" : string.Empty;
            var extraCondicaoProdutoTipo = codigoProdutoTipo.HasValue ? "AND prod.CODIGOPRODUTOTIPO = @codigoProdutoTipo" : string.Empty;
            // This condition carries no value, so it needs no parameter.
            var extraCondicaoExcluidos = ignorarExcluidos ? "AND pdet.DATADELETE IS NULL" : string.Empty;

            // CustoMedio is the quantity-weighted purchase price over inbound movements up to the
            // date, meaning QTD > 0 with a VALORCOMPRA. Buying 10 at 2.00 and 30 at 3.00 gives (20
            // + 90) / 40 = 2.75. Other movements contribute NULL, which SUM skips, so a detail
            // with no priced purchase gets NULL. DATAINSERT <= @data includes movements at that
            // exact instant. Rows sort by name and then by last movement date, newest first.
            var query = $@"
                        select 
                            prod.CODIGO, 
                            prod.NOME,
                            cat.DESCRICAO AS DESCRICAOCATEGORIA,
                            protip.DESCRICAO AS DESCRICAOPRODUTOTIPO,
                            uc.SIGLA as UNIDADECOMERCIALIZACAO,
                            pdet.CODIGO as CODIGOPDV,     
                            movmaior.CustoMedio,
                            pdet.PRECOCUSTO,
                            -- pdet.PRECOVENDA,
                            mov.QTDFINAL as QUANTIDADE,    
                            mov.DATAINSERT as ULTIMAMOVIMENTACAO
                        from
                        (
                            select
                              CODIGOPRODUTODETALHE, max(CODIGO) as MAIORCODIGO,
                              SUM(IIF(VALORCOMPRA IS NOT NULL AND QTD > 0, QTD * VALORCOMPRA, NULL)) / SUM(IIF(VALORCOMPRA IS NOT NULL AND QTD > 0, QTD, NULL)) AS CustoMedio

                            from ESTOQUEMOVIMENTACAO
                            where      
                              DATAINSERT <= @data
                            group by
                              CODIGOPRODUTODETALHE
                        ) as movmaior
                        inner join ESTOQUEMOVIMENTACAO mov on mov.CODIGO = movmaior.MAIORCODIGO
                        inner join PRODUTODETALHE pdet on pdet.CODIGO = mov.CODIGOPRODUTODETALHE
                        inner join PRODUTOS prod on prod.CODIGO = pdet.CODIGOPRODUTO
                        inner join ETIQUETAS cat on prod.CODIGOETIQUETA = cat.CODIGO
                        inner join PRODUTOTIPO protip on protip.CODIGO = prod.CODIGOPRODUTOTIPO
                        inner join UNIDADECOMERCIALIZACAO uc on uc.CODIGO = prod.CODIGOUNIDADECOMERCIAL
                        where
                          pdet.ESTOQUECONTROLADO = 1
                          {extraCondicaoExcluidos}
                          {extraCondicaoProdutoTipo}
                          {extraCondicaoCategoria}
                        order by
                          prod.NOME, mov.DATAINSERT desc";

            // @data is used by the movement subquery and is needed on every call.
            var paramData = new FbParameter("@data", data);
            // This parameter is created even when the value is null, but it is added to the list
            // only when HasValue. That keeps the list in step with the placeholders written above;
            // the type parameter follows the same rule.
            var paramCodigoCategoria = new FbParameter("@codigoCategoria", codigoCatagoria);
            var paramCodigoProdutoTipo = new FbParameter("@codigoProdutoTipo", codigoProdutoTipo);


            // Starts with the date alone; the optional parameters are appended below.
            var allParams = new List<object>() { paramData };

            if (codigoCatagoria.HasValue)
                allParams.Add(paramCodigoCategoria);

            if (codigoProdutoTipo.HasValue)
                allParams.Add(paramCodigoProdutoTipo);

            // ToArray turns the list into the params object array that SqlQuery takes.
            var lista = db.Database.SqlQuery<PosicaoEstoque>(query, allParams.ToArray()).ToList();

            return lista;
        }

        /// <summary>
        /// Lists the registered products of one type with pricing, stock and fiscal settings, one
        /// row per non-deleted detail. Types 1, 2 and 4 share one query. Type 5 adds size and
        /// personalization, and type 3 adds a count of linked complement products. The ORDER BY is
        /// appended afterwards from the saved ordering settings. Only these five codes set a query
        /// text.
        /// </summary>
        public List<ProdutoDetalheView> ListaProdutosCadastrados(int codigoTipoProduto)
        {
            // Stays empty until one of the type branches sets it.
            var query = string.Empty;
            var lista = new List<ProdutoDetalheView>();
            FbParameter paramCodigoTipoProduto;

            // Reads the shared category ordering setting on every call, so a change takes effect
            // on the next listing. When true, categories sort by their own ORDEM before their
            // description.
            bool isOrdenarPorCategoria = DbSetProdutoExtensions.OrdenacaoCategorias == EnumHelper.GetDescription(OpcoesOrdenacaoProduto.Categoria);

            // When true, products inside each category sort by PRODUTOS.ORDEM before their name.
            bool isOrdenarPorProduto = DbSetProdutoExtensions.OrdenacaoProdutos == EnumHelper.GetDescription(OpcoesOrdenacaoProduto.Categoria);

            if (codigoTipoProduto == 1 || codigoTipoProduto == 2 || codigoTipoProduto == 4)
            {
                // The localized yes and no words are written into the SQL as string literals for
                // the FichaTecnica column, so the label follows the resource language. The queries
                // for types 3 and 5 write 'Sim' and 'Não' as fixed text instead.
                string sim = global::Consumer.Resources.App.Forms.ProdutosRes.Sim;
                string nao = global::Consumer.Resources.App.Forms.ProdutosRes.Nao;

                // When USACONFIGICMS is 0, every ICMS column comes from cIcms1, the configuration
                // tied to the product by CODIGOPRODUTO; any other value reads cIcms2, the shared
                // configuration named by PRODUTOS.CONFIGICMS. Both are left-joined, so a product
                // with neither still appears with NULLs. The LEFT JOIN to PRODUTOFICHA repeats the
                // detail row once per sheet line. The long GROUP BY folds these repeats back into
                // one row, and a sheet count above 0 becomes the yes label.
                query = $@"SELECT PRODUTOS.CODIGO AS CodigoProduto,
                               PRODUTODETALHE.CODIGO AS CodigoProdutoDetalhe,
                               PRODUTOS.CODIGOPERSONALIZADO AS CodigoPersonalizado,
                               PRODUTOS.CODIGOPRODUTOTIPO AS CodigoProdutoTipo,
                               PRODUTOS.PERSONALIZAVEL AS Personalizavel,
                               ETIQUETAS.ORDEM as OrdemEtiqueta,
                               ETIQUETAS.DESCRICAO AS DescricaoEtiqueta,
                               PRODUTOS.NOME AS NomeProduto,
                               PRODUTODETALHE.PRECOCUSTO AS PrecoCusto,
                               PRODUTODETALHE.PRECOVENDA AS PrecoVenda,
                               uc.SIGLA AS UnidadeComercializacao,
                               PRODUTOS.ORDEM as OrdemProduto,
                               PRODUTODETALHE.ESTOQUEATUAL AS QtdEstoque,
                               PRODUTODETALHE.ESTOQUEMINIMO AS QtdEstoqueMinimo,                               
                               IIF(PRODUTOS.ESTOQUECONTROLADO = 'S', 1, 0) AS EstoqueControlado,
                               IIF(COUNT(PRODUTOFICHA.CODIGO) > 0, '{sim}', '{nao}') AS FichaTecnica,
                               IIF(PRODUTODETALHE.DATAPAUSADO IS NULL, 1, 0) AS StatusVenda,
                               PRODUTOS.NCM AS NCM,
                               PRODUTOS.CEST AS CEST,
                               PRODUTOS.ALIQUOTATRANSPARENCIA AS AliquotaTransparencia,
                               PRODUTOS.CODBENEFISCAL AS CodigoBeneficioFiscal,
                               sitp.CODIGODESCRICAO AS SituacaoTributariaPis,
                               CASE 
                                WHEN PRODUTOS.TIPOALIQUOTAPIS = 'P' THEN 'P-Percentual(%)'
                                WHEN PRODUTOS.TIPOALIQUOTAPIS = 'V' THEN 'V-Valor(R$)'
                                ELSE '' END TipoAliquotaPis,
                               PRODUTOS.ALIQUOTAPIS AS AliquotaPis,
                               sitc.CODIGODESCRICAO AS SituacaoTributariaCofins,
                               CASE 
                                WHEN PRODUTOS.TIPOALIQUOTACOFINS = 'P' THEN 'P-Percentual(%)'
                                WHEN PRODUTOS.TIPOALIQUOTACOFINS = 'V' THEN 'V-Valor(R$)'
                                ELSE '' END TipoAliquotaCofins,
                               PRODUTOS.ALIQUOTACOFINS AS AliquotaCofins,
                               PRODUTOS.EXTIPI AS CodigoExcecaoTIPI,
                               PRODUTOS.CODINDICADORPRODUCAO || '-' || indP.NOME AS IndicadorProducao,
                               IIF(PRODUTOS.USACONFIGICMS = 0, 'Configuração Individual do ICMS', 'Configuração Compartilhada do ICMS') AS TipoConfigICMS,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.NOME, cIcms2.NOME) AS NomeConfigIcms,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cfop1.CODIGODESCRICAO, cfop2.CODIGODESCRICAO) AS CFOP,
                               IIF(PRODUTOS.USACONFIGICMS = 0, origm1.CODIGODESCRICAO, origm2.CODIGODESCRICAO) AS OrigemMercadoria,
                               IIF(PRODUTOS.USACONFIGICMS = 0, sitt1.CODIGODESCRICAO, sitt2.CODIGODESCRICAO) AS SituacaoTributaria,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.CODIGOMODALIDADEBCICMS, cIcms2.CODIGOMODALIDADEBCICMS) AS CodigoModalidadeBCIcms,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCENTUALREDUCAOBCICMS, cIcms2.PERCENTUALREDUCAOBCICMS) AS PercentualReducaoBCIcms,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.ALIQUOTAICMS, cIcms2.ALIQUOTAICMS) AS AliquotaIcms,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCFCP, cIcms2.PERCFCP) AS PercFcp,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.CODIGOMODALIDADEBCICMSST, cIcms2.CODIGOMODALIDADEBCICMSST) AS CodigoModalidadeBCIcmsST,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCMVAST, cIcms2.PERCMVAST) AS PercMvaST,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCREDUBCICMSST, cIcms2.PERCREDUBCICMSST) AS PercReduBCIcmsST,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.ALIQUOTAICMSST, cIcms2.ALIQUOTAICMSST) AS AliquotaIcmsST,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCFCPST, cIcms2.PERCFCPST) AS PercFcpST,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.VALBCICMSSTRET, cIcms2.VALBCICMSSTRET) AS ValBCIcmsSTRet,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.ALIQUOTASUPCONSUMIDOR, cIcms2.ALIQUOTASUPCONSUMIDOR) AS AliquotaSupConsumidor,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.VALICMSPROPRIOSUB, cIcms2.VALICMSPROPRIOSUB) AS ValIcmsProprioSub,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.VALICMSSTRET, cIcms2.VALICMSSTRET) AS ValIcmsSTRet,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.VALBCFCPSTRET, cIcms2.VALBCFCPSTRET) AS ValBCFcpSTRet,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCFCPSTRET, cIcms2.PERCFCPSTRET) AS PercFcpSTRet,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.VALFCPSTRET, cIcms2.VALFCPSTRET) AS ValFcpSTRet,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.CODIGOMOTIVOICMSDESNONERADO, cIcms2.CODIGOMOTIVOICMSDESNONERADO) AS CodigoMotivoIcmsDesnonerado,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCICMSDESON, cIcms2.PERCICMSDESON) AS PercIcmsDeson,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.ICMSDESONDIMINUIVALORNF, cIcms2.ICMSDESONDIMINUIVALORNF) AS IcmsDesonDiminuiValorNF,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCCREDITOSN, cIcms2.PERCCREDITOSN) AS PercCreditoSN,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCICMSEFET, cIcms2.PERCICMSEFET) AS PercIcmsEfet,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCREDUBCEFET, cIcms2.PERCREDUBCEFET) AS PercReduBCEfet
                        FROM PRODUTODETALHE
                        INNER JOIN PRODUTOS ON PRODUTOS.CODIGO = PRODUTODETALHE.CODIGOPRODUTO
                        INNER JOIN PRODUTOTIPO ON PRODUTOTIPO.CODIGO = PRODUTOS.CODIGOPRODUTOTIPO
                        INNER JOIN ETIQUETAS ON ETIQUETAS.CODIGO = PRODUTOS.CODIGOETIQUETA
                        INNER JOIN UNIDADECOMERCIALIZACAO uc on uc.CODIGO = Produtos.CODIGOUNIDADECOMERCIAL
                        LEFT JOIN SITUACAOTRIBUTARIAPIS sitp ON sitp.CODIGO = PRODUTOS.SITUACAOTRIBUTARIAPIS
                        LEFT JOIN SITUACAOTRIBUTARIACOFINS sitc ON sitc.CODIGO = PRODUTOS.SITUACAOTRIBUTARIACOFINS
                        LEFT JOIN PRODUTOFICHA ON PRODUTOFICHA.CODIGOPRODUTODETALHE = PRODUTODETALHE.CODIGO
                        LEFT JOIN CONFIGICMS cIcms1 ON cIcms1.CODIGOPRODUTO = PRODUTOS.CODIGO
                        LEFT JOIN CFOP cfop1 ON cfop1.CODIGO = cIcms1.CFOP
                        LEFT JOIN ORIGEMMERCADORIA origm1 ON origm1.CODIGO = cIcms1.ORIGEMMERCADORIA
                        LEFT JOIN SITUACAOTRIBUTARIA sitt1 ON sitt1.CODIGO = cIcms1.SITUACAOTRIBUTARIA
                        LEFT JOIN CONFIGICMS cIcms2 ON cIcms2.CODIGO = PRODUTOS.CONFIGICMS
                        LEFT JOIN CFOP cfop2 ON cfop2.CODIGO = cIcms2.CFOP
                        LEFT JOIN ORIGEMMERCADORIA origm2 ON origm2.CODIGO = cIcms2.ORIGEMMERCADORIA
                        LEFT JOIN SITUACAOTRIBUTARIA sitt2 ON sitt2.CODIGO = cIcms2.SITUACAOTRIBUTARIA
                        LEFT JOIN INDICADORPRODUCAO indP ON indP.CODIGO = PRODUTOS.CODINDICADORPRODUCAO
                        WHERE PRODUTODETALHE.DATADELETE IS NULL
                          AND PRODUTOS.CODIGOPRODUTOTIPO = @codigoTipoProduto
                        GROUP BY PRODUTOS.CODIGO,
                                 PRODUTODETALHE.CODIGO,
                                 PRODUTOS.CODIGOPERSONALIZADO,
                                 PRODUTOS.CODIGOPRODUTOTIPO,
                                 PRODUTOS.PERSONALIZAVEL,
                                 ETIQUETAS.ORDEM,
                                 ETIQUETAS.DESCRICAO,
                                 PRODUTOS.NOME,
                                 PRODUTODETALHE.PRECOCUSTO,
                                 PRODUTODETALHE.PRECOVENDA,
                                 uc.SIGLA, PRODUTOS.ORDEM,
                                 PRODUTODETALHE.ESTOQUEATUAL,
                                 PRODUTODETALHE.ESTOQUEMINIMO,
                                 PRODUTOS.ESTOQUECONTROLADO,
                                 PRODUTODETALHE.DATAPAUSADO, 
                                 PRODUTOS.NCM, PRODUTOS.CEST,
                                 PRODUTOS.ALIQUOTATRANSPARENCIA,
                                 PRODUTOS.CODBENEFISCAL,
                                 PRODUTOS.SITUACAOTRIBUTARIAPIS, sitp.CODIGODESCRICAO, 
                                 PRODUTOS.TIPOALIQUOTAPIS,
                                 PRODUTOS.ALIQUOTAPIS,
                                 PRODUTOS.SITUACAOTRIBUTARIACOFINS, sitc.CODIGODESCRICAO, 
                                 PRODUTOS.TIPOALIQUOTACOFINS,
                                 PRODUTOS.ALIQUOTACOFINS,
                                 PRODUTOS.EXTIPI, PRODUTOS.USACONFIGICMS, PRODUTOS.CONFIGICMS, cIcms1.CFOP, cIcms2.CFOP,
                                 cIcms1.NOME, cIcms2.NOME, cfop1.CODIGODESCRICAO, cfop2.CODIGODESCRICAO,
                                 cIcms1.ORIGEMMERCADORIA, cIcms2.ORIGEMMERCADORIA, origm1.CODIGODESCRICAO, origm2.CODIGODESCRICAO, 
                                 cIcms1.SITUACAOTRIBUTARIA, cIcms2.SITUACAOTRIBUTARIA, sitt1.CODIGODESCRICAO, sitt2.CODIGODESCRICAO, 
                                 cIcms1.CODIGOMODALIDADEBCICMS, cIcms2.CODIGOMODALIDADEBCICMS, 
                                 cIcms1.PERCENTUALREDUCAOBCICMS, cIcms2.PERCENTUALREDUCAOBCICMS, 
                                 cIcms1.ALIQUOTAICMS, cIcms2.ALIQUOTAICMS, 
                                 cIcms1.PERCFCP, cIcms2.PERCFCP, 
                                 cIcms1.CODIGOMODALIDADEBCICMSST, cIcms2.CODIGOMODALIDADEBCICMSST, 
                                 cIcms1.PERCMVAST, cIcms2.PERCMVAST, 
                                 cIcms1.PERCREDUBCICMSST, cIcms2.PERCREDUBCICMSST, 
                                 cIcms1.ALIQUOTAICMSST, cIcms2.ALIQUOTAICMSST, 
                                 cIcms1.PERCFCPST, cIcms2.PERCFCPST, 
                                 cIcms1.VALBCICMSSTRET, cIcms2.VALBCICMSSTRET, 
                                 cIcms1.ALIQUOTASUPCONSUMIDOR, cIcms2.ALIQUOTASUPCONSUMIDOR, 
                                 cIcms1.VALICMSPROPRIOSUB, cIcms2.VALICMSPROPRIOSUB, 
                                 cIcms1.VALICMSSTRET, cIcms2.VALICMSSTRET, 
                                 cIcms1.VALBCFCPSTRET, cIcms2.VALBCFCPSTRET, 
                                 cIcms1.PERCFCPSTRET, cIcms2.PERCFCPSTRET, 
                                 cIcms1.VALFCPSTRET, cIcms2.VALFCPSTRET, 
                                 cIcms1.CODIGOMOTIVOICMSDESNONERADO, cIcms2.CODIGOMOTIVOICMSDESNONERADO, 
                                 cIcms1.PERCICMSDESON, cIcms2.PERCICMSDESON, 
                                 cIcms1.ICMSDESONDIMINUIVALORNF, cIcms2.ICMSDESONDIMINUIVALORNF, 
                                 cIcms1.PERCCREDITOSN, cIcms2.PERCCREDITOSN, cIcms1.PERCICMSEFET, cIcms2.PERCICMSEFET, 
                                 cIcms1.PERCREDUBCEFET, cIcms2.PERCREDUBCEFET, PRODUTOS.CODINDICADORPRODUCAO, indP.NOME";
            }
            else if (codigoTipoProduto == 5)
            {
                // For the personalizable type, inner joins to PRODUTOTAMANHO and
                // PRODUTOPERSONALIZADO keep only details that have a size with a personalization,
                // neither of them deleted, and add their descriptions. Unlike the branch for types
                // 1, 2 and 4, discontinued products are excluded here through DESCONTINUADO !=
                // 'S'. The fiscal columns follow the same cIcms1 or cIcms2 rule.
                query = $@"SELECT PRODUTOS.CODIGO AS CodigoProduto,
                               PRODUTODETALHE.CODIGO AS CodigoProdutoDetalhe,
                               PRODUTOS.CODIGOPERSONALIZADO AS CodigoPersonalizado,
                               PRODUTOS.CODIGOPRODUTOTIPO AS CodigoProdutoTipo,
                               PRODUTOS.PERSONALIZAVEL AS Personalizavel,
                               ETIQUETAS.ORDEM as OrdemEtiqueta,
                               ETIQUETAS.DESCRICAO AS DescricaoEtiqueta,
                               PRODUTOS.NOME AS NomeProduto,
                               PRODUTODETALHE.PRECOCUSTO AS PrecoCusto,
                               PRODUTODETALHE.PRECOVENDA AS PrecoVenda,
                               uc.SIGLA AS UnidadeComercializacao,
                               PRODUTOS.ORDEM as OrdemProduto,
                               PRODUTOPERSONALIZADO.DESCRICAO AS TipoProdutoPersonalizado,
                               PRODUTOTAMANHO.DESCRICAO AS DescricaoTamanho,
                               PRODUTODETALHE.ESTOQUEATUAL AS QtdEstoque,
                               PRODUTODETALHE.ESTOQUEMINIMO AS QtdEstoqueMinimo,
                               IIF(PRODUTOS.ESTOQUECONTROLADO = 'S', 1, 0) AS EstoqueControlado,
                               IIF(COUNT(PRODUTOFICHA.CODIGO) > 0, 'Sim', 'Não') AS FichaTecnica,
                               IIF(PRODUTODETALHE.DATAPAUSADO IS NULL, 1, 0) AS StatusVenda,
                               PRODUTOS.NCM AS NCM,
                               PRODUTOS.CEST AS CEST,
                               PRODUTOS.ALIQUOTATRANSPARENCIA AS AliquotaTransparencia,
                               PRODUTOS.CODBENEFISCAL AS CodigoBeneficioFiscal,
                               sitp.CODIGODESCRICAO AS SituacaoTributariaPis,
                               CASE 
                                WHEN PRODUTOS.TIPOALIQUOTAPIS = 'P' THEN 'P-Percentual(%)'
                                WHEN PRODUTOS.TIPOALIQUOTAPIS = 'V' THEN 'V-Valor(R$)'
                                ELSE '' END TipoAliquotaPis,
                               PRODUTOS.ALIQUOTAPIS AS AliquotaPis,
                               sitc.CODIGODESCRICAO AS SituacaoTributariaCofins,
                               CASE 
                                WHEN PRODUTOS.TIPOALIQUOTACOFINS = 'P' THEN 'P-Percentual(%)'
                                WHEN PRODUTOS.TIPOALIQUOTACOFINS = 'V' THEN 'V-Valor(R$)'
                                ELSE '' END TipoAliquotaCofins,
                               PRODUTOS.ALIQUOTACOFINS AS AliquotaCofins,
                               PRODUTOS.EXTIPI AS CodigoExcecaoTIPI,
                               PRODUTOS.CODINDICADORPRODUCAO || '-' || indP.NOME AS IndicadorProducao,
                               IIF(PRODUTOS.USACONFIGICMS = 0, 'Configuração Individual do ICMS', 'Configuração Compartilhada do ICMS') AS TipoConfigICMS,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.NOME, cIcms2.NOME) AS NomeConfigIcms,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cfop1.CODIGODESCRICAO, cfop2.CODIGODESCRICAO) AS CFOP,
                               IIF(PRODUTOS.USACONFIGICMS = 0, origm1.CODIGODESCRICAO, origm2.CODIGODESCRICAO) AS OrigemMercadoria,
                               IIF(PRODUTOS.USACONFIGICMS = 0, sitt1.CODIGODESCRICAO, sitt2.CODIGODESCRICAO) AS SituacaoTributaria,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.CODIGOMODALIDADEBCICMS, cIcms2.CODIGOMODALIDADEBCICMS) AS CodigoModalidadeBCIcms,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCENTUALREDUCAOBCICMS, cIcms2.PERCENTUALREDUCAOBCICMS) AS PercentualReducaoBCIcms,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.ALIQUOTAICMS, cIcms2.ALIQUOTAICMS) AS AliquotaIcms,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCFCP, cIcms2.PERCFCP) AS PercFcp,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.CODIGOMODALIDADEBCICMSST, cIcms2.CODIGOMODALIDADEBCICMSST) AS CodigoModalidadeBCIcmsST,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCMVAST, cIcms2.PERCMVAST) AS PercMvaST,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCREDUBCICMSST, cIcms2.PERCREDUBCICMSST) AS PercReduBCIcmsST,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.ALIQUOTAICMSST, cIcms2.ALIQUOTAICMSST) AS AliquotaIcmsST,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCFCPST, cIcms2.PERCFCPST) AS PercFcpST,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.VALBCICMSSTRET, cIcms2.VALBCICMSSTRET) AS ValBCIcmsSTRet,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.ALIQUOTASUPCONSUMIDOR, cIcms2.ALIQUOTASUPCONSUMIDOR) AS AliquotaSupConsumidor,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.VALICMSPROPRIOSUB, cIcms2.VALICMSPROPRIOSUB) AS ValIcmsProprioSub,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.VALICMSSTRET, cIcms2.VALICMSSTRET) AS ValIcmsSTRet,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.VALBCFCPSTRET, cIcms2.VALBCFCPSTRET) AS ValBCFcpSTRet,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCFCPSTRET, cIcms2.PERCFCPSTRET) AS PercFcpSTRet,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.VALFCPSTRET, cIcms2.VALFCPSTRET) AS ValFcpSTRet,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.CODIGOMOTIVOICMSDESNONERADO, cIcms2.CODIGOMOTIVOICMSDESNONERADO) AS CodigoMotivoIcmsDesnonerado,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCICMSDESON, cIcms2.PERCICMSDESON) AS PercIcmsDeson,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.ICMSDESONDIMINUIVALORNF, cIcms2.ICMSDESONDIMINUIVALORNF) AS IcmsDesonDiminuiValorNF,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCCREDITOSN, cIcms2.PERCCREDITOSN) AS PercCreditoSN,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCICMSEFET, cIcms2.PERCICMSEFET) AS PercIcmsEfet,
                               IIF(PRODUTOS.USACONFIGICMS = 0, cIcms1.PERCREDUBCEFET, cIcms2.PERCREDUBCEFET) AS PercReduBCEfet
                        FROM PRODUTODETALHE
                        INNER JOIN PRODUTOS ON PRODUTOS.CODIGO = PRODUTODETALHE.CODIGOPRODUTO
                        INNER JOIN PRODUTOTIPO ON PRODUTOTIPO.CODIGO = PRODUTOS.CODIGOPRODUTOTIPO
                        INNER JOIN ETIQUETAS ON ETIQUETAS.CODIGO = PRODUTOS.CODIGOETIQUETA
                        INNER JOIN UNIDADECOMERCIALIZACAO uc on uc.CODIGO = Produtos.CODIGOUNIDADECOMERCIAL
                        LEFT JOIN SITUACAOTRIBUTARIAPIS sitp ON sitp.CODIGO = PRODUTOS.SITUACAOTRIBUTARIAPIS
                        LEFT JOIN SITUACAOTRIBUTARIACOFINS sitc ON sitc.CODIGO = PRODUTOS.SITUACAOTRIBUTARIACOFINS
                        INNER JOIN PRODUTOTAMANHO ON PRODUTOTAMANHO.CODIGO = PRODUTODETALHE.CODIGOPRODUTOTAMANHO
                        INNER JOIN PRODUTOPERSONALIZADO ON PRODUTOPERSONALIZADO.CODIGO = PRODUTOTAMANHO.CODIGOPRODUTOPERSONALIZADO
                        LEFT JOIN PRODUTOFICHA ON PRODUTOFICHA.CODIGOPRODUTODETALHE = PRODUTODETALHE.CODIGO
                        LEFT JOIN CONFIGICMS cIcms1 ON cIcms1.CODIGOPRODUTO = PRODUTOS.CODIGO
                        LEFT JOIN CFOP cfop1 ON cfop1.CODIGO = cIcms1.CFOP
                        LEFT JOIN ORIGEMMERCADORIA origm1 ON origm1.CODIGO = cIcms1.ORIGEMMERCADORIA
                        LEFT JOIN SITUACAOTRIBUTARIA sitt1 ON sitt1.CODIGO = cIcms1.SITUACAOTRIBUTARIA
                        LEFT JOIN CONFIGICMS cIcms2 ON cIcms2.CODIGO = PRODUTOS.CONFIGICMS
                        LEFT JOIN CFOP cfop2 ON cfop2.CODIGO = cIcms2.CFOP
                        LEFT JOIN ORIGEMMERCADORIA origm2 ON origm2.CODIGO = cIcms2.ORIGEMMERCADORIA
                        LEFT JOIN SITUACAOTRIBUTARIA sitt2 ON sitt2.CODIGO = cIcms2.SITUACAOTRIBUTARIA  
                        LEFT JOIN INDICADORPRODUCAO indP ON indP.CODIGO = PRODUTOS.CODINDICADORPRODUCAO
                        WHERE PRODUTOTAMANHO.DATADELETE IS NULL
                          AND PRODUTOPERSONALIZADO.DATADELETE IS NULL
                          AND PRODUTOS.CODIGOPRODUTOTIPO = @codigoTipoProduto
                          AND PRODUTOS.DESCONTINUADO != 'S'
                          AND PRODUTODETALHE.DATADELETE IS NULL
                        GROUP BY PRODUTOS.CODIGO,
                                 PRODUTODETALHE.CODIGO,
                                 PRODUTOS.CODIGOPERSONALIZADO,
                                 PRODUTOS.CODIGOPRODUTOTIPO,
                                 PRODUTOS.PERSONALIZAVEL,
                                 ETIQUETAS.ORDEM,
                                 ETIQUETAS.DESCRICAO,
                                 PRODUTOS.NOME,
                                 PRODUTODETALHE.PRECOCUSTO,
                                 PRODUTODETALHE.PRECOVENDA,
                                 uc.SIGLA,
                                 PRODUTOS.ORDEM,
                                 PRODUTOPERSONALIZADO.DESCRICAO,
                                 PRODUTOTAMANHO.DESCRICAO,
                                 PRODUTODETALHE.ESTOQUEATUAL,
                                 PRODUTODETALHE.ESTOQUEMINIMO,
                                 PRODUTOS.ESTOQUECONTROLADO,
                                 PRODUTODETALHE.DATAPAUSADO, 
                                 PRODUTOS.NCM, PRODUTOS.CEST,
                                 PRODUTOS.ALIQUOTATRANSPARENCIA,
                                 PRODUTOS.CODBENEFISCAL,
                                 PRODUTOS.SITUACAOTRIBUTARIAPIS, sitp.CODIGODESCRICAO, 
                                 PRODUTOS.TIPOALIQUOTAPIS,
                                 PRODUTOS.ALIQUOTAPIS,
                                 PRODUTOS.SITUACAOTRIBUTARIACOFINS, sitc.CODIGODESCRICAO, 
                                 PRODUTOS.TIPOALIQUOTACOFINS,
                                 PRODUTOS.ALIQUOTACOFINS,
                                 PRODUTOS.EXTIPI, PRODUTOS.USACONFIGICMS, PRODUTOS.CONFIGICMS, cIcms1.CFOP, cIcms2.CFOP,
                                 cIcms1.NOME, cIcms2.NOME, cfop1.CODIGODESCRICAO, cfop2.CODIGODESCRICAO,
                                 cIcms1.ORIGEMMERCADORIA, cIcms2.ORIGEMMERCADORIA, origm1.CODIGODESCRICAO, origm2.CODIGODESCRICAO, 
                                 cIcms1.SITUACAOTRIBUTARIA, cIcms2.SITUACAOTRIBUTARIA, sitt1.CODIGODESCRICAO, sitt2.CODIGODESCRICAO, 
                                 cIcms1.CODIGOMODALIDADEBCICMS, cIcms2.CODIGOMODALIDADEBCICMS, 
                                 cIcms1.PERCENTUALREDUCAOBCICMS, cIcms2.PERCENTUALREDUCAOBCICMS, 
                                 cIcms1.ALIQUOTAICMS, cIcms2.ALIQUOTAICMS, 
                                 cIcms1.PERCFCP, cIcms2.PERCFCP, 
                                 cIcms1.CODIGOMODALIDADEBCICMSST, cIcms2.CODIGOMODALIDADEBCICMSST, 
                                 cIcms1.PERCMVAST, cIcms2.PERCMVAST, 
                                 cIcms1.PERCREDUBCICMSST, cIcms2.PERCREDUBCICMSST, 
                                 cIcms1.ALIQUOTAICMSST, cIcms2.ALIQUOTAICMSST, 
                                 cIcms1.PERCFCPST, cIcms2.PERCFCPST, 
                                 cIcms1.VALBCICMSSTRET, cIcms2.VALBCICMSSTRET, 
                                 cIcms1.ALIQUOTASUPCONSUMIDOR, cIcms2.ALIQUOTASUPCONSUMIDOR, 
                                 cIcms1.VALICMSPROPRIOSUB, cIcms2.VALICMSPROPRIOSUB, 
                                 cIcms1.VALICMSSTRET, cIcms2.VALICMSSTRET, 
                                 cIcms1.VALBCFCPSTRET, cIcms2.VALBCFCPSTRET, 
                                 cIcms1.PERCFCPSTRET, cIcms2.PERCFCPSTRET, 
                                 cIcms1.VALFCPSTRET, cIcms2.VALFCPSTRET, 
                                 cIcms1.CODIGOMOTIVOICMSDESNONERADO, cIcms2.CODIGOMOTIVOICMSDESNONERADO, 
                                 cIcms1.PERCICMSDESON, cIcms2.PERCICMSDESON, 
                                 cIcms1.ICMSDESONDIMINUIVALORNF, cIcms2.ICMSDESONDIMINUIVALORNF, 
                                 cIcms1.PERCCREDITOSN, cIcms2.PERCCREDITOSN, cIcms1.PERCICMSEFET, cIcms2.PERCICMSEFET,
                                 cIcms1.PERCREDUBCEFET, cIcms2.PERCREDUBCEFET, PRODUTOS.CODINDICADORPRODUCAO, indP.NOME";
            }
            else if (codigoTipoProduto == 3)
            {
                // The complement type returns no fiscal columns. ProdutosComplemento counts the
                // PRODUTODETALHECOMPLEMENTO links where this detail is the complement. Only links
                // whose other detail is not deleted and whose product is not discontinued give a
                // non-null PROVINCULO.CODIGO to count.
                query = $@"SELECT PRODUTOS.CODIGO AS CodigoProduto,
                               PRODUTODETALHE.CODIGO AS CodigoProdutoDetalhe,
                               PRODUTOS.CODIGOPERSONALIZADO AS CodigoPersonalizado,
                               PRODUTOS.CODIGOPRODUTOTIPO AS CodigoProdutoTipo,
                               PRODUTOS.PERSONALIZAVEL AS Personalizavel,
                               ETIQUETAS.ORDEM as OrdemEtiqueta,
                               ETIQUETAS.DESCRICAO AS DescricaoEtiqueta,
                               PRODUTOS.NOME AS NomeProduto,
                               PRODUTODETALHE.PRECOCUSTO AS PrecoCusto,
                               PRODUTODETALHE.PRECOVENDA AS PrecoVenda,
                               uc.SIGLA AS UnidadeComercializacao,
                               PRODUTOS.ORDEM as OrdemProduto,
                               PRODUTODETALHE.ESTOQUEATUAL AS QtdEstoque,
                               PRODUTODETALHE.ESTOQUEMINIMO AS QtdEstoqueMinimo,
                               IIF(PRODUTOS.ESTOQUECONTROLADO = 'S', 1, 0) AS EstoqueControlado,
                               IIF(COUNT(PRODUTOFICHA.CODIGO) > 0, 'Sim', 'Não') AS FichaTecnica,
                               COUNT(PROVINCULO.CODIGO) ProdutosComplemento,
                               IIF(PRODUTODETALHE.DATAPAUSADO IS NULL, 1, 0) AS StatusVenda
                        FROM PRODUTODETALHE
                        INNER JOIN PRODUTOS ON PRODUTOS.CODIGO = PRODUTODETALHE.CODIGOPRODUTO
                        INNER JOIN PRODUTOTIPO ON PRODUTOTIPO.CODIGO = PRODUTOS.CODIGOPRODUTOTIPO
                        INNER JOIN ETIQUETAS ON ETIQUETAS.CODIGO = PRODUTOS.CODIGOETIQUETA                        
                        inner join UNIDADECOMERCIALIZACAO uc on uc.CODIGO = Produtos.CODIGOUNIDADECOMERCIAL                        
                        LEFT JOIN PRODUTODETALHECOMPLEMENTO ON PRODUTODETALHECOMPLEMENTO.CODIGOPRODUTODETALHECOMPLEMENTO = PRODUTODETALHE.CODIGO
                        LEFT JOIN PRODUTODETALHE AS PRODETVINCULO ON PRODETVINCULO.CODIGO = PRODUTODETALHECOMPLEMENTO.CODIGOPRODUTODETALHE
 	                        AND PRODETVINCULO.DATADELETE IS NULL
                        LEFT JOIN PRODUTOS AS PROVINCULO ON PROVINCULO.CODIGO = PRODETVINCULO.CODIGOPRODUTO
 	                        AND PROVINCULO.DESCONTINUADO = 'N'
                        LEFT JOIN PRODUTOFICHA ON PRODUTOFICHA.CODIGOPRODUTODETALHE = PRODUTODETALHE.CODIGO
                        WHERE PRODUTODETALHE.DATADELETE IS NULL
                          AND PRODUTOS.CODIGOPRODUTOTIPO = @codigoTipoProduto
                        GROUP BY PRODUTOS.CODIGO,
                                 PRODUTODETALHE.CODIGO,
                                 PRODUTOS.CODIGOPERSONALIZADO,
                                 PRODUTOS.CODIGOPRODUTOTIPO,
                                 PRODUTOS.PERSONALIZAVEL,
                                 ETIQUETAS.ORDEM,
                                 ETIQUETAS.DESCRICAO,
                                 PRODUTOS.NOME,
                                 PRODUTODETALHE.PRECOCUSTO,
                                 PRODUTODETALHE.PRECOVENDA,
                                 uc.SIGLA,
                                 PRODUTOS.ORDEM,
                                 PRODUTODETALHE.ESTOQUEATUAL,
                                 PRODUTODETALHE.ESTOQUEMINIMO,
                                 PRODUTOS.ESTOQUECONTROLADO,
                                 PRODUTODETALHE.DATAPAUSADO";
            }

            // Every branch ends at its GROUP BY with no semicolon, so the sort clause is added
            // here to whichever text was chosen.
            query += $" ORDER BY ";

            if (isOrdenarPorCategoria)
            {
                // The trailing comma is needed because the category description always follows.
                query += $"  ETIQUETAS.ORDEM, ";
            }

            // The category description is always a sort key; it comes after ORDEM when that
            // setting is on.
            query += $"  ETIQUETAS.DESCRICAO, ";

            if (isOrdenarPorProduto)
            {
                query += $"  PRODUTOS.ORDEM, ";
            }

            // The name always closes the list. With both settings on, the clause reads ORDER BY
            // ETIQUETAS.ORDEM, ETIQUETAS.DESCRICAO, PRODUTOS.ORDEM, PRODUTOS.NOME. With both off,
            // it reads ORDER BY ETIQUETAS.DESCRICAO, PRODUTOS.NOME.
            query += $"  PRODUTOS.NOME; ";

            // Every branch filters by @codigoTipoProduto, so this one parameter serves all of
            // them.
            paramCodigoTipoProduto = new FbParameter("@codigoTipoProduto", codigoTipoProduto);
            // Returns one ProdutoDetalheView per detail row. Fields that a branch does not select,
            // such as the size columns outside type 5, are not filled by the query.
            lista = db.Database.SqlQuery<ProdutoDetalheView>(query, paramCodigoTipoProduto).ToList();

            return lista;
        }

    }
}
