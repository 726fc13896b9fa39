/*
 * Extension methods for order-item and order sets that filter out rows with DATADELETE set, list
 * items for kitchen production and delivery screens, merge matching items, stamp production and
 * delivery, and change an item's size. The kitchen listings read DATAHORAPRODUZIDO and
 * DATAHORAENTREGUE, and the Marcar methods and LimparMonitorPreparo write them. The Marcar methods
 * and AlterarTamanhoItemPedido only change tracked entities, so the caller must save the context
 * afterwards. LimparMonitorPreparo instead writes to the database at once.
 */
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetItensPedidoExtension
    {
        /// <summary>
        /// Translated by the query provider into a SQL filter, so rows with DATADELETE set never
        /// leave the database.
        /// </summary>
        public static IQueryable<ITENSPEDIDO> Listar(this IDbSet<ITENSPEDIDO> dbSet)
        {
            return dbSet.Where(e => !e.DATADELETE.HasValue);
        }

        /// <summary>
        /// Returns live items of one order that share the given product detail, which includes the
        /// item just added if it is already saved.
        /// </summary>
        public static IQueryable<ITENSPEDIDO> ListarItensAnterioresParaPromocaoItemGratis(this IDbSet<ITENSPEDIDO> dbSet, int codigoPedido, int codigoProdutoDetalhe)
        {
            return dbSet.Where(ip => !ip.DATADELETE.HasValue && ip.CODIGOPEDIDO == codigoPedido && ip.CODIGOPRODUTODETALHE == codigoProdutoDetalhe);
        }
        
        /// <summary>
        /// Every condition runs in one query. The new item itself is excluded by CODIGO. All over
        /// an empty set is true, so a candidate with no live children passes the promotion test.
        /// </summary>
        public static IQueryable<ITENSPEDIDO> ListarItensAnterioresParaPromocaoItemGratisFracionado(this IDbSet<ITENSPEDIDO> dbSet, int codigoPedido, int codigoNovoItem, int? codigoProdutoTamanhoNovoItem, int codigoPromocao, decimal? valorQtdPromocional)
        {
            return dbSet.Where(ip => !ip.DATADELETE.HasValue && ip.CODIGOITEMPEDIDOTIPO == 6 && ip.QUANTIDADE == 0 && ip.CODIGOPEDIDO == codigoPedido
                                        && ip.CODIGO != codigoNovoItem && ip.PRODUTODETALHE.CODIGOPRODUTOTAMANHO == codigoProdutoTamanhoNovoItem
                                        && ip.ITENSPEDIDOFILHOS.Where(f => !f.DATADELETE.HasValue)
                                            .All(ipf => ipf.PRODUTODETALHE.PROMOCAOPRODUTODETALHE.Any(ppd => ppd.CODIGOPROMOCAO == codigoPromocao && ppd.VALORQTDPROMOCIONAL == valorQtdPromocional)));
        }

        /// <summary>
        /// Runs in memory over an already loaded navigation collection, not against the database.
        /// </summary>
        public static IEnumerable<ITENSPEDIDO> Listar(this ICollection<ITENSPEDIDO> dbSet)
        {
            return dbSet.Where(e => !e.DATADELETE.HasValue);
        }
        /// <summary>
        /// AsQueryable wraps the in-memory result, so later operators still run as LINQ to Objects.
        /// </summary>
        public static IQueryable<ITENSPEDIDO> ListarQueryable(this ICollection<ITENSPEDIDO> dbSet)
        {
            return dbSet.Where(e => !e.DATADELETE.HasValue).AsQueryable();
        }

        /// <summary>
        /// Merges groupable items that match on detail, unit price, DETALHES and complements into
        /// the first one met. For example, A with quantity 2 and VALORITEM 10 and B with quantity 1
        /// and VALORITEM 5 leave A at 3 and 15, and B gets DATADELETE. These are tracked entities,
        /// so saving the context persists the merge.
        /// </summary>
        public static IEnumerable<ITENSPEDIDO> ListarAgrupando(this ICollection<ITENSPEDIDO> dbSet, bool somenteNAOimpresso = false)
        {
            var itens = somenteNAOimpresso ? dbSet.Where(e => !e.DATADELETE.HasValue && e.IMPRESSO != "S").ToList() : dbSet.Where(e => !e.DATADELETE.HasValue).ToList();
            foreach (var item in itens)
            {
                // Once an item is merged away, its DATADELETE is set and this check fails for it,
                // so it is neither merged again nor merged into.
                if (IsItemAgrupavel(item))
                {
                    foreach (var item2 in itens)
                    {
                        if ((item.CODIGOPRODUTODETALHE == item2.CODIGOPRODUTODETALHE) && (item.CODIGO != item2.CODIGO) && (IsItemAgrupavel(item2)) &&
                            (item.VALORUNITARIO == item2.VALORUNITARIO) && (item.DETALHES == item2.DETALHES) && PossuiMesmosComplementos(item,item2))
                        {
                            item.QUANTIDADE += item2.QUANTIDADE;
                            // Totals are summed only when the surviving item has a VALORITEM.
                            // Otherwise only the quantity grows.
                            if (item.VALORITEM != null)
                            {
                                item.VALORITEM = item.VALORITEM + (item2.VALORITEM ?? 0);
                                item.VALORTOTAL = (item.VALORTOTAL ?? 0) + (item2.VALORTOTAL ?? 0);
                            }
                            // Every child, including ones already deleted, takes the new parent
                            // quantity. For example, quantity 3 and unit 1.005 round to 1.01 and
                            // give VALORITEM 3.03.
                            foreach (var filho1 in item.ITENSPEDIDOFILHOS)
                            {
                                filho1.QUANTIDADE = item.QUANTIDADE;
                                if (filho1.VALORITEM != null) filho1.VALORITEM = Math.Round((filho1.QUANTIDADE ?? 0) * Math.Round(filho1.VALORUNITARIO ?? 0, 2, MidpointRounding.AwayFromZero), 2, MidpointRounding.AwayFromZero);
                            }

                            // The absorbed item and all its children get DATADELETE, which the
                            // filter below then uses to drop them.
                            item2.DATADELETE = DateTime.Now;
                            foreach (var filho2 in item2.ITENSPEDIDOFILHOS)
                            {
                                filho2.DATADELETE = DateTime.Now;
                            }
                        }
                    }
                }
            }
            return itens.Where(e => !e.DATADELETE.HasValue);
        }

        /// <summary>
        /// Only live children are compared. Matching is by existence, so duplicates are not
        /// counted: {X,X,Y} and {X,Y,Y} compare equal. Lists of different sizes return false, and
        /// two empty lists return true.
        /// </summary>
        private static bool PossuiMesmosComplementos(ITENSPEDIDO item1, ITENSPEDIDO item2)
        {
            var lista1possuiItens2 = false;
            var lista2possuiItens1 = false;
            var itens1 = item1.ITENSPEDIDOFILHOS.Where(w => !w.DATADELETE.HasValue).ToList();
            var itens2 = item2.ITENSPEDIDOFILHOS.Where(w => !w.DATADELETE.HasValue).ToList();

            if (itens1.Count() == 0 && itens2.Count() == 0)
            {
                lista1possuiItens2 = true;
                lista2possuiItens1 = true;
            }
            else if (itens1.Count() == itens2.Count())
            {
                foreach (var filho in itens1)
                {
                    lista1possuiItens2 = itens2.Any(a => a.CODIGOPRODUTODETALHE == filho.CODIGOPRODUTODETALHE &&
                                   a.VALORUNITARIO == filho.VALORUNITARIO);
                    if (!lista1possuiItens2) break;
                }

                foreach (var filho in itens2)
                {
                    lista2possuiItens1 = itens1.Any(a => a.CODIGOPRODUTODETALHE == filho.CODIGOPRODUTODETALHE &&
                                       a.VALORUNITARIO == filho.VALORUNITARIO);
                    if (!lista2possuiItens1) break;
                }
            }

            return lista1possuiItens2 && lista2possuiItens1;
        }

        /// <summary>
        /// All conditions must hold: no CODIGOPAI, quantity at least 1, the product not PorKgOuLt,
        /// not deleted, type 1 or 5, and no CODIGOPAGAMENTO.
        /// </summary>
        private static bool IsItemAgrupavel(ITENSPEDIDO item)
        {
            var ehItemPai = !item.CODIGOPAI.HasValue;
            var fatorHorario = true;
            var qtdMinima = (item.QUANTIDADE >= 1);
            var porLitroOuKg = !item.PRODUTODETALHE.PRODUTOS.PorKgOuLt;
            var naoDeletado = !item.DATADELETE.HasValue;
            var ehProdutoOuVenda = item.CODIGOITEMPEDIDOTIPO == 1 || item.CODIGOITEMPEDIDOTIPO == 5;
            var foiPago = !item.CODIGOPAGAMENTO.HasValue;

            // With no live children the item passes. Otherwise every live child must be type 2
            // with quantity of at most 1.
            var filhos = item.ITENSPEDIDOFILHOS.Where(w => !w.DATADELETE.HasValue).ToList();

            var filhosNaoVazios = true;

            if (filhos.Count() != 0)
            {
                if (filhos.Count() > 0)
                {
                    if (filhos.Count(c => c.CODIGOITEMPEDIDOTIPO != 2) == 0)
                    {
                        filhosNaoVazios = filhos.Count(c => c.QUANTIDADE > 1 && c.CODIGOITEMPEDIDOTIPO == 2) == 0;
                    }
                    else
                    {
                        filhosNaoVazios = false;
                    }
                    
                }
                else
                {
                    filhosNaoVazios = false;
                }
            }

            return ehItemPai && fatorHorario && qtdMinima && porLitroOuKg && naoDeletado && ehProdutoOuVenda && foiPago && filhosNaoVazios;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true when a linked live PAGAMENTOS exists
        /// or any PAGAMENTOPARCIAL row is live.
        /// </summary>
        public static bool TemPagamentoVinculado(this ITENSPEDIDO item)
        {
            if (item.PAGAMENTOS != null && ! item.PAGAMENTOS.DATADELETE.HasValue || (item.PAGAMENTOPARCIAL != null && item.PAGAMENTOPARCIAL.Any(r => !r.DATADELETE.HasValue)))
            {
                return true;
            }

            return false;
        }

        public static IQueryable<ITENSPEDIDO> ListarPorPedido(this IDbSet<ITENSPEDIDO> dbSet, int codigoPedido)
        {
            return dbSet.Listar().Where(i => i.CODIGOPEDIDO == codigoPedido);
        }

        /// <summary>
        /// A child appears on its own only when its kitchen differs from its parent's. Children in
        /// the same kitchen are stamped with the parent by the Marcar methods. Orders in a delivery
        /// group sort by the group's insert time, others by the item's creation time.
        /// </summary>
        public static IQueryable<ITENSPEDIDO> ListarCozinhaProducao(this IDbSet<ITENSPEDIDO> dbSet, int codigoCozinha)
        {
            return dbSet.Listar().Where(e => !e.PEDIDOS.DATADELETE.HasValue && !e.PRODUTODETALHE.DATADELETE.HasValue &&
                                             e.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == codigoCozinha &&
                                                !e.DATAHORAPRODUZIDO.HasValue && !e.DATAHORAENTREGUE.HasValue
                        && (!e.CODIGOPAI.HasValue || e.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA != e.ITEMPEDIDOPAI.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA))
                .OrderBy(p => p.PEDIDOS.PEDIDOGRUPOENTREGA == null ? p.DATAHORACADASTRO : p.PEDIDOS.PEDIDOGRUPOENTREGA.GRUPOENTREGA.DATAINSERT)
                .ThenBy(p => p.PEDIDOS.PEDIDOGRUPOENTREGA.CODIGOGRUPOENTREGA)
                .ThenBy(p => p.PEDIDOS.PEDIDOGRUPOENTREGA.SEQUENCIA)
                .ThenBy(p => p.DATAHORACADASTRO);
        }

        public static IQueryable<ITENSPEDIDO> ListarCozinhaEntrega(this IDbSet<ITENSPEDIDO> dbSet, int codigoCozinha, int limiteHoras)
        {
            // Only items produced within the window are shown. For example, limiteHoras 4 at 14:00
            // keeps items produced from 10:00 on.
            var dataInicial = DateTime.Now.AddHours(-limiteHoras);
            return dbSet.Where(e => e.DATADELETE == null && e.DATAHORAPRODUZIDO >= dataInicial && !e.PEDIDOS.DATADELETE.HasValue && !e.PRODUTODETALHE.DATADELETE.HasValue &&
                                        e.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == codigoCozinha && e.DATAHORAPRODUZIDO.HasValue && !e.DATAHORAENTREGUE.HasValue
                        && (!e.CODIGOPAI.HasValue || e.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA != e.ITEMPEDIDOPAI.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA))
                .OrderBy(p => p.PEDIDOS.PEDIDOGRUPOENTREGA == null ? p.DATAHORAPRODUZIDO : p.PEDIDOS.PEDIDOGRUPOENTREGA.GRUPOENTREGA.DATAINSERT)
                .ThenBy(p => p.PEDIDOS.PEDIDOGRUPOENTREGA.CODIGOGRUPOENTREGA)
                .ThenBy(p => p.PEDIDOS.PEDIDOGRUPOENTREGA.SEQUENCIA)
                .ThenBy(p => p.DATAHORAPRODUZIDO);
        }

        /// <summary>
        /// The code must exist, because Find returns null for an unknown key and the next line
        /// would throw. Stamps cascade two levels, to children whose kitchen matches their parent's
        /// or is null.
        /// </summary>
        public static void MarcarProduzido(this IDbSet<ITENSPEDIDO> dbSet, int codigoItemPedido, int codigoColaborador)
        {
            var itemPedido = dbSet.Find(codigoItemPedido);
            itemPedido.DATAHORAPRODUZIDO = DateTime.Now;
            itemPedido.CODIGOCOLABORADORPRODUZIDO = codigoColaborador;

            foreach (var filho in itemPedido.ITENSPEDIDOFILHOS.Where(i => i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == i.ITEMPEDIDOPAI.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA || i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == null))
            {
                filho.DATAHORAPRODUZIDO = DateTime.Now;
                filho.CODIGOCOLABORADORPRODUZIDO = codigoColaborador;

                foreach (var filho2 in filho.ITENSPEDIDOFILHOS.Where(i => i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == i.ITEMPEDIDOPAI.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA || i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == null))
                {
                    filho2.DATAHORAPRODUZIDO = DateTime.Now;
                    filho2.CODIGOCOLABORADORPRODUZIDO = codigoColaborador;
                }
            }
        }

        /// <summary>
        /// Same cascade as MarcarProduzido, but it writes the delivery time and collaborator.
        /// </summary>
        public static void MarcarEntregue(this IDbSet<ITENSPEDIDO> dbSet, int codigoItemPedido, int codigoColaborador)
        {
            var itemPedido = dbSet.Find(codigoItemPedido);
            itemPedido.DATAHORAENTREGUE = DateTime.Now;
            itemPedido.CODIGOCOLABORADORENTREGUE = codigoColaborador;

            foreach (var filho in itemPedido.ITENSPEDIDOFILHOS.Where(i => i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == i.ITEMPEDIDOPAI.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA || i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == null))
            {
                filho.DATAHORAENTREGUE = DateTime.Now;
                filho.CODIGOCOLABORADORENTREGUE = codigoColaborador;

                foreach (var filho2 in filho.ITENSPEDIDOFILHOS.Where(i => i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == i.ITEMPEDIDOPAI.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA || i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == null))
                {
                    filho2.DATAHORAENTREGUE = DateTime.Now;
                    filho2.CODIGOCOLABORADORENTREGUE = codigoColaborador;
                }
            }
        }

        /// <summary>
        /// Selects the order's items in the given kitchen that are not yet produced, then applies
        /// the same two-level cascade to their children.
        /// </summary>
        public static void MarcarProduzidoPorPedido(this IDbSet<PEDIDOS> dbSet, int codigoPedido, int codigoCozinha, int codigoColaborador)
        {
            var pedido = dbSet.Find(codigoPedido);

            foreach (var itemPedido in pedido.ITENSPEDIDO.Where(i => i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA != null && !i.DATAHORAPRODUZIDO.HasValue && i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == codigoCozinha))
            {
                itemPedido.DATAHORAPRODUZIDO = DateTime.Now;
                itemPedido.CODIGOCOLABORADORPRODUZIDO = codigoColaborador;

                foreach (var filho in itemPedido.ITENSPEDIDOFILHOS.Where(i => i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == i.ITEMPEDIDOPAI.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA || i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == null))
                {
                    filho.DATAHORAPRODUZIDO = DateTime.Now;
                    filho.CODIGOCOLABORADORPRODUZIDO = codigoColaborador;

                    foreach (var filho2 in filho.ITENSPEDIDOFILHOS.Where(i => i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == i.ITEMPEDIDOPAI.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA || i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == null))
                    {
                        filho2.DATAHORAPRODUZIDO = DateTime.Now;
                        filho2.CODIGOCOLABORADORPRODUZIDO = codigoColaborador;
                    }
                }
            }
        }

        /// <summary>
        /// Only items already produced and not yet delivered are stamped, so production must be
        /// marked first.
        /// </summary>
        public static void MarcarEntreguePorPedido(this IDbSet<PEDIDOS> dbSet, int codigoPedido, int codigoCozinha, int codigoColaborador)
        {
            var pedido = dbSet.Find(codigoPedido);

            foreach (var itemPedido in pedido.ITENSPEDIDO.Where(i => i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA != null &&
                    i.DATAHORAPRODUZIDO.HasValue && !i.DATAHORAENTREGUE.HasValue && i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == codigoCozinha))
            {
                itemPedido.DATAHORAENTREGUE = DateTime.Now;
                itemPedido.CODIGOCOLABORADORENTREGUE = codigoColaborador;
                
                foreach (var filho in itemPedido.ITENSPEDIDOFILHOS.Where(i => i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == i.ITEMPEDIDOPAI.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA || i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == null))
                {
                    filho.DATAHORAENTREGUE = DateTime.Now;
                    filho.CODIGOCOLABORADORENTREGUE = codigoColaborador;

                    foreach (var filho2 in filho.ITENSPEDIDOFILHOS.Where(i => i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == i.ITEMPEDIDOPAI.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA || i.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == null))
                    {
                        filho2.DATAHORAENTREGUE = DateTime.Now;
                        filho2.CODIGOCOLABORADORENTREGUE = codigoColaborador;
                    }
                }
            }
        }

        /// <summary>
        /// The detail is reloaded with Find so the name below can read the new product and size. A
        /// quantity of 0 leaves the product name out of NOMEPRODUTO.
        /// </summary>
        public static void AlterarTamanhoItemPedido(this ITENSPEDIDO itemPedido, ConsumerContext db, int codigoProdutoDetalheNovoTamanho, bool cobrarParteMaiorValor)
        {
            itemPedido.CODIGOPRODUTODETALHE = codigoProdutoDetalheNovoTamanho;
            var prodDetNovoTamanho = db.PRODUTODETALHE.Find(itemPedido.CODIGOPRODUTODETALHE);
            itemPedido.PRODUTODETALHE = prodDetNovoTamanho;

            if (itemPedido.QUANTIDADE == 0)
            {
                itemPedido.NOMEPRODUTO = $"{prodDetNovoTamanho.PRODUTOS.TipoProdutoPersonalizado} {prodDetNovoTamanho.PRODUTOTAMANHO.SIGLA}";
            }
            else
            {
                itemPedido.NOMEPRODUTO = $"{prodDetNovoTamanho.PRODUTOS.TipoProdutoPersonalizado} {prodDetNovoTamanho.PRODUTOS.NOME} {prodDetNovoTamanho.PRODUTOTAMANHO.SIGLA}";
            }

            if (itemPedido.ITENSPEDIDOFILHOS.Count(i => i.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 5) > 0)
            {
                // This is a deferred query, so each loop and the Max below evaluate it again over
                // the children's current details.
                var filhosFracionados = itemPedido.ITENSPEDIDOFILHOS.Where(i => i.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 5);
                foreach (var item in filhosFracionados)
                {
                    // Looks for the same product in the new size. If none exists, the child keeps
                    // its old detail and price, and that price still counts in the maximum.
                    var produtoDetFilho = db.PRODUTODETALHE.Where(p => p.CODIGOPRODUTOTAMANHO == prodDetNovoTamanho.CODIGOPRODUTOTAMANHO && p.CODIGOPRODUTO == item.PRODUTODETALHE.CODIGOPRODUTO).FirstOrDefault();
                    if (produtoDetFilho != null)
                    {
                        item.CODIGOPRODUTODETALHE = produtoDetFilho.CODIGO;
                        item.VALORUNITARIO = produtoDetFilho.PRECOVENDA;
                        item.PRODUTODETALHE = produtoDetFilho;
                    }
                }
                decimal maiorValorFilhosFracionados = 0;
                // When enabled, every type-5 child is charged the highest PRECOVENDA among them.
                // For example, children at 30 and 40 both become 40.
                if (cobrarParteMaiorValor)
                {
                    maiorValorFilhosFracionados = filhosFracionados.Max(i => i.PRODUTODETALHE.PRECOVENDA);
                }
                if (maiorValorFilhosFracionados > 0)
                {
                    foreach (var item in filhosFracionados)
                    {
                        item.VALORUNITARIO = maiorValorFilhosFracionados;
                    }
                }
            }
        }

        public static ITENSPEDIDO CriarNovoItemPadrao(this IDbSet<ITENSPEDIDO> dbSet)
        {
            // Create builds the instance but does not add it to the set, so the caller must Add it
            // before saving.
            var itemPedido = dbSet.Create();
            itemPedido.CODIGOCOLABORADOR = null;
            itemPedido.CODIGOPEDIDO = null;
            itemPedido.DATAHORACADASTRO = DateTime.Now;
            itemPedido.IMPRESSO = "N";
            itemPedido.JUNCAOMESA = "N";
            
            return itemPedido;
        }

        public static void LimparMonitorPreparo(this IDbSet<ITENSPEDIDO> dbSet, ConsumerContext db)
{
            // This fixed timestamp lies before any recent window, so stamped items fail the
            // DATAHORAPRODUZIDO >= dataInicial test in ListarCozinhaEntrega and drop off both
            // kitchen lists.
            var dataFake = new DateTime(1999, 12, 31, 23, 59, 59);
            // Runs straight in the database, bypassing the change tracker, so entities already
            // loaded in this context keep their old values. It covers live items whose live detail
            // belongs to a product with CODIGOCOZINHA above 0.
            db.Database.ExecuteSqlCommand($@"MERGE INTO ITENSPEDIDO i
  USING (SELECT PRODUTODETALHE.* FROM PRODUTODETALHE INNER JOIN PRODUTOS ON PRODUTOS.CODIGO = PRODUTODETALHE.CODIGOPRODUTO 
  WHERE PRODUTODETALHE.DATADELETE IS NULL AND PRODUTOS.CODIGOCOZINHA > 0) pd
  ON i.CODIGOPRODUTODETALHE = pd.CODIGO AND i.DATADELETE IS NULL AND i.DATAHORAPRODUZIDO IS NULL
  WHEN MATCHED THEN
    UPDATE SET DATAHORAPRODUZIDO = @dataFake", new FirebirdSql.Data.FirebirdClient.FbParameter("@dataFake", dataFake));
            // Runs after the first statement, so items just stamped as produced also get a
            // delivery stamp.
            db.Database.ExecuteSqlCommand($@"MERGE INTO ITENSPEDIDO i
  USING (SELECT PRODUTODETALHE.* FROM PRODUTODETALHE INNER JOIN PRODUTOS ON PRODUTOS.CODIGO = PRODUTODETALHE.CODIGOPRODUTO 
  WHERE PRODUTODETALHE.DATADELETE IS NULL AND PRODUTOS.CODIGOCOZINHA > 0) pd
  ON i.CODIGOPRODUTODETALHE = pd.CODIGO AND i.DATADELETE IS NULL AND i.DATAHORAENTREGUE IS NULL
  WHEN MATCHED THEN
    UPDATE SET DATAHORAENTREGUE = @dataFake", new FirebirdSql.Data.FirebirdClient.FbParameter("@dataFake", dataFake));
        }
    }
}
