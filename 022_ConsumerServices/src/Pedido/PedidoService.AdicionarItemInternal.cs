/*
 * Writes one requested product, with its sub-items, into an order as ITENSPEDIDO rows inside a
 * single database transaction. AdicionarItemPedidoInternal first decides how many passes to make:
 * one grouped row, or one pass per unit. In each pass it copies every incoming element into a new
 * row and saves it to get its key. It then books a stock exit through estSrv.LancarSaida, applies
 * promotions, debits loyalty points when a campaign contact is given, and adds part rows for
 * type-3 children. Parent links are rebuilt from the rows just created, and any item reported by
 * LancarSaida rolls the whole transaction back and is returned in the response model.
 */
using Consumer.CommonObjects.Responses;
using Consumer.Services.Fiscal;
using Consumer.Services.TaxaEntrega;
using Consumer.Utils.Extensions;
using Microsoft.VisualBasic;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Linq;
using System.Linq.Expressions;
using Consumer.CommonObjects;
using System.Web;
using CALVONO.Consumer.Data;
using Consumer.Resources.Services;
using Consumer.Services.Estoque;

namespace Consumer.Services.Pedido
{
    public partial class PedidoService : ServiceContext
    {
        /// <summary>
        /// itensPedidoAdd must hold at least one element, because its first element is dereferenced
        /// at once. That first element is treated as the item being edited and receives the key of
        /// a saved row. A positive codigoPedido links rows by key; otherwise they are linked
        /// through the pedido entity. Success is true only when the transaction committed;
        /// otherwise Model lists what LancarSaida reported.
        /// </summary>
        private SingleResponse<List<ItemSemEstoque>> AdicionarItemPedidoInternal(List<ITENSPEDIDO> itensPedidoAdd, decimal quantidade, int codigoPedido, int? codigoColaborador, bool agruparItens, int? codigoUsuario, PEDIDOS pedido = null, bool skipPromocao = false, bool manterQuantidadeComplementos = false, CAMPANHACONTATO campanhaContato = null)
        {
            // Model starts empty and Success false, so every non-commit path returns false; after
            // the loop, a non-empty Model is what decides the rollback.
            var response = new SingleResponse<List<ItemSemEstoque>>();
            response.Model = new List<ItemSemEstoque>();
            response.Success = false;

            var itemEditAtual = itensPedidoAdd.FirstOrDefault();
            var contadorLoop = 1;
            // The promotion is looked up from the first element only, and may be replaced per row
            // by the re-check that follows each save.
            var promocao = !skipPromocao ? RetornaPromocaoAtivaItemPedido(itemEditAtual.PRODUTODETALHE, itemEditAtual.CODIGOPEDIDOORIGEM) : null;
            var isProdutoFracionado = itemEditAtual.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO?.Equals(5);

            // A fractional (type 5) first element with quantity 0 acts as a container. The
            // promotion is kept only if its positive-quantity type-5 parts pass
            // VerificaAplicabilidadePromocaoItemGratisItemPedidoFracionado.
            if (isProdutoFracionado == true && itemEditAtual.QUANTIDADE == 0)
            {
                var itensOriginaisFracionadosNoContexto = itensPedidoAdd.Where(i => i.QUANTIDADE > 0 && i.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO?.Equals(5) == true).Select(i => i.PRODUTODETALHE);
                if (!VerificaAplicabilidadePromocaoItemGratisItemPedidoFracionado(itensOriginaisFracionadosNoContexto))
                {
                    //limpando promocao pois nao atende regra para aplicar qualquer promocao
                    promocao = null;
                }
            }

            // True when any element has a type-3 child whose quantity exceeds the element's own,
            // e.g. an element of quantity 1 with a part of quantity 2. Together with quantidade
            // above 1 and a product that is not PorKgOuLt, this forces per-unit passes.
            var temQuePassarPorPartesProduto = itensPedidoAdd.Any(i => i.ITENSPEDIDOFILHOS.Count(f => f.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 3 && f.QUANTIDADE > i.QUANTIDADE) > 0);

            // A single pass, one row carrying the full quantity, is kept only when all of these
            // hold: grouping is allowed or the product is PorKgOuLt, no parts force splitting, the
            // first element is not a combo (type 4), and no promotion applies. Otherwise
            // contadorLoop becomes quantidade. Example: quantidade 3, agruparItens false and a
            // product that is not PorKgOuLt give 3 passes. With agruparItens true, type 1 and no
            // promotion, it stays 1.
            if (!((agruparItens || itemEditAtual.PRODUTODETALHE.PRODUTOS.PorKgOuLt) && !(!itemEditAtual.PRODUTODETALHE.PRODUTOS.PorKgOuLt && quantidade > 1 && temQuePassarPorPartesProduto)
                && itemEditAtual.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO != 4 && promocao == null))
            {
                contadorLoop = quantidade.ToInt32();
            }

            // Rows, stock exits, promotions and campaign entries are all saved inside this one
            // transaction, so a stock shortfall or an exception can undo them together.
            using (var transaction = Db.Database.BeginTransaction())
            {
                try
                {
                    //VALIDA SE HA ALGUM PRODUTO SEM VALOR PARA PAGAMENTO , ACONTECE NO CASO DE PRODUTO DUPLO SEM PARTES DEFINIDAS
                    if (itensPedidoAdd.Any(i => !i.VALORUNITARIO.HasValue)) { throw new Exception(PedidoServiceRes.EncontradoItemSemValorDefinido); }

                    // A type-5 first element with quantity 0 is a parent whose type-5 children
                    // must all share its CODIGOPRODUTOTAMANHO; a mismatch aborts before anything
                    // is written.
                    if (itemEditAtual.QUANTIDADE == 0 && itemEditAtual.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 5)
                    {
                        //IDENTIFICADO PRODUTO MARCADO COMO FRACIONADO, MAS COM OS TAMANHOS DIFERENTES
                        var itensFilhos = itensPedidoAdd.Where(i => i.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 5 && i.ITEMPEDIDOPAI == itemEditAtual).ToList();
                        if (itensFilhos.Any(i => i.PRODUTODETALHE.CODIGOPRODUTOTAMANHO != itemEditAtual.PRODUTODETALHE.CODIGOPRODUTOTAMANHO))
                        {
                            throw new Exception(PedidoServiceRes.PartesComTamanhosInconsistentes);
                        }
                    }

                    // Automatic change detection and save validation stay off for the whole loop
                    // and are restored in finally. With detection off, modified entities must be
                    // marked explicitly, as is done for the campaign contact.
                    Db.Configuration.AutoDetectChangesEnabled = false;
                    Db.Configuration.ValidateOnSaveEnabled = false;

                    // Placeholder parent: each new row whose source has a parent is linked to
                    // itemPaiTemp, which is replaced by real rows as they are created. A parent
                    // must therefore come before its children in itensPedidoAdd.
                    var itemPaiTemp = new ITENSPEDIDO();
                    // Each pass recreates the whole set of rows. With contadorLoop 1 there is a
                    // single pass with undivided quantities.
                    for (int i = 1; i <= contadorLoop; i++)
                    {
                        // contadorPartes counts elements within a pass, so that only the first
                        // element's saved key is written back. vezesAdicionar is how many copies
                        // of the current element to create.
                        int contadorPartes = 1;
                        int vezesAdicionar = 1;
                        foreach (var itemSendoAdd in itensPedidoAdd)
                        {
                            // Only children of a combo (type 4) can be copied several times within
                            // one pass.
                            if (itemSendoAdd.ITEMPEDIDOPAI != null && itemSendoAdd.ITEMPEDIDOPAI.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 4)
                            {
                                var temQuePassarPorPartesProdutoInterno = itemSendoAdd.ITENSPEDIDOFILHOS.Count(f => f.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 3) > 0;
                                if (!itemSendoAdd.PRODUTODETALHE.PRODUTOS.PorKgOuLt && itemSendoAdd.QUANTIDADE > 1
                                    && temQuePassarPorPartesProdutoInterno)
                                {
                                    // Integer division spreads the child's units over the passes.
                                    // Example: a combo ordered twice (contadorLoop 2) whose child
                                    // has QUANTIDADE 4 and parts gives vezesAdicionar 2, so two
                                    // rows per pass.
                                    vezesAdicionar = itemSendoAdd.QUANTIDADE.ToInt32() / contadorLoop.ToInt32();
                                }
                                else
                                {
                                    vezesAdicionar = 1;
                                }
                            }

                            //Set valores de venda no item do pedido
                            for (int j = 0; j < vezesAdicionar; j++)
                            {
                                // A fresh entity is built for each copy and the incoming element
                                // is only read, so the same element is reused in every pass.
                                var item = new ITENSPEDIDO();
                                item.OpcaoWizardSelecionada = itemSendoAdd.OpcaoWizardSelecionada;
                                item.CODIGOCOLABORADOR = codigoColaborador;
                                item.CODIGOPEDIDOORIGEM = itemSendoAdd.CODIGOPEDIDOORIGEM;
                                item.CODIGOPAI = itemSendoAdd.CODIGOPAI;

                                // Ficha entries are copied into new ITEMPEDIDOFICHA objects for
                                // each row instead of being shared between rows.
                                foreach (var fichaOriginal in itemSendoAdd.ITEMPEDIDOFICHA)
                                {
                                    item.ITEMPEDIDOFICHA.Add(new ITEMPEDIDOFICHA()
                                    {
                                        CODIGOCOLABORADOR = fichaOriginal.CODIGOCOLABORADOR,
                                        CODIGOPRODUTODETALHE = fichaOriginal.CODIGOPRODUTODETALHE,
                                        DATAINSERT = fichaOriginal.DATAINSERT
                                    });
                                }

                                // A positive codigoPedido links the row by foreign key; otherwise
                                // it is linked through the pedido navigation property.
                                if (codigoPedido > 0)
                                    item.CODIGOPEDIDO = codigoPedido;
                                else
                                    item.PEDIDOS = pedido;
                                // The product detail follows the same rule: by key when positive,
                                // by the navigation object otherwise.
                                if (itemSendoAdd.PRODUTODETALHE.CODIGO > 0)
                                    item.CODIGOPRODUTODETALHE = itemSendoAdd.PRODUTODETALHE.CODIGO;
                                else
                                    item.PRODUTODETALHE = itemSendoAdd.PRODUTODETALHE;

                                // The parent is always the row most recently assigned to
                                // itemPaiTemp, never the incoming ITEMPEDIDOPAI object.
                                item.ITEMPEDIDOPAI = itemSendoAdd.ITEMPEDIDOPAI != null ? itemPaiTemp : null;

                                item.DATAHORACADASTRO = DateTime.Now;
                                item.IMPRESSO = "N";
                                item.JUNCAOMESA = "N";
                                // A trailing comma is dropped, each comma gets a following space,
                                // and repeated spaces collapse, so "a,b," becomes "a, b". Null or
                                // empty details become an empty string.
                                item.DETALHES = !string.IsNullOrEmpty(itemSendoAdd.DETALHES) ?
                                    (itemSendoAdd.DETALHES.Last() == ',' ? itemSendoAdd.DETALHES.Remove(itemSendoAdd.DETALHES.LastIndexOf(',')) : itemSendoAdd.DETALHES).Replace(",", ", ").Trim().RemoveDuplicateSpaces() : "";

                                // A combo child copied several times has its quantity divided by
                                // the number of copies and by quantidade. Continuing the earlier
                                // example, 4 / 2 / 2 gives 1 per row.
                                if (itemSendoAdd.ITEMPEDIDOPAI != null && itemSendoAdd.ITEMPEDIDOPAI.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 4 && vezesAdicionar > 1)
                                {
                                    item.QUANTIDADE = itemSendoAdd.QUANTIDADE / vezesAdicionar / quantidade;
                                }
                                else
                                {
                                    // In a multi-pass add each row takes its share of the
                                    // quantity, e.g. 3 / 3 = 1. In a single pass the row keeps the
                                    // full value.
                                    item.QUANTIDADE = contadorLoop <= 1 ? itemSendoAdd.QUANTIDADE : itemSendoAdd.QUANTIDADE / quantidade;
                                }

                                item.VALORUNITARIO = itemSendoAdd.VALORUNITARIO;

                                // The row type comes from the element's product type and, for
                                // types 1 and 5, from whether the first element is a combo.
                                switch (itemSendoAdd.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO)
                                {
                                    case 1:
                                        item.CODIGOITEMPEDIDOTIPO = itemEditAtual.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO != 4 ? 1 : 4;
                                        break;
                                    case 4://Produtos Agrupados (ex: combos)
                                        // A combo row with quantity 0 becomes type 3; otherwise it
                                        // becomes type 4.
                                        item.CODIGOITEMPEDIDOTIPO = item.QUANTIDADE == 0 ? 3 : 4;
                                        break;
                                    case 5://Produtos Personalizados
                                        // For type 5: inside a combo it is 4, and a zero-quantity
                                        // container is 6. A part whose parent row is absent or
                                        // holds at least one unit is 5. A part under a parent
                                        // holding less than one unit, such as a zero-quantity
                                        // container, is 7.
                                        item.CODIGOITEMPEDIDOTIPO = itemEditAtual.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 4 ? 4 : item.QUANTIDADE == 0 ? 6 : item.ITEMPEDIDOPAI == null || item.ITEMPEDIDOPAI.QUANTIDADE >= 1 ? 5 : 7;
                                        break;
                                    default:
                                        // Elements of any other product type, including type-3
                                        // parts, must not appear in itensPedidoAdd itself; they
                                        // abort the whole add.
                                        throw new Exception(PedidoServiceRes.TipoProdutoNaoReconhecido);
                                }

                                item.CODIGOPRODUTODETALHE = itemSendoAdd.PRODUTODETALHE.CODIGO;

                                if (item.QUANTIDADE > 0)
                                {
                                    // Type-7 rows get a fraction prefix only when there are
                                    // several type-5 elements. The prefix counts the type-5
                                    // elements that have a parent, so a container with two
                                    // flavours puts "1/2 " before the name. A name already
                                    // containing "1/" is left as it is, so it is not prefixed
                                    // twice.
                                    if (itensPedidoAdd.Count(ip => ip.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 5) > 1
                                        && item.CODIGOITEMPEDIDOTIPO == 7)
                                    {
                                        item.NOMEPRODUTO = itemSendoAdd.NOMEPRODUTO;

                                        if (string.IsNullOrEmpty(item.NOMEPRODUTO))
                                        {
                                            item.NOMEPRODUTO = itemSendoAdd.PRODUTODETALHE.PRODUTOS.NOME;
                                        }

                                        if (!item.NOMEPRODUTO.Contains("1/"))
                                        {
                                            item.NOMEPRODUTO = "1/" + itensPedidoAdd.Count(ip => ip.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 5 && ip.ITEMPEDIDOPAI != null) + " " + item.NOMEPRODUTO;
                                        }
                                    }
                                    else
                                    {
                                        item.NOMEPRODUTO = itemSendoAdd.PRODUTODETALHE.NomeExtendido;
                                    }

                                    item.PRECOCUSTO = itemSendoAdd.PRODUTODETALHE.PRECOCUSTO ?? 0;

                                    // The first top-level row with a positive quantity becomes the
                                    // parent for later children. Once itemPaiTemp holds a row with
                                    // CODIGOPRODUTODETALHE set, which every row gets above, this
                                    // branch no longer replaces it.
                                    if (itemSendoAdd.ITEMPEDIDOPAI == null && !itemPaiTemp.CODIGOPRODUTODETALHE.HasValue)
                                    {
                                        itemPaiTemp = item;
                                    }
                                }
                                else
                                {
                                    if (itemSendoAdd.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 5)
                                    {

                                        // A zero-quantity type-5 container is named from
                                        // TipoProdutoPersonalizado and the size description. " - 3
                                        // Sabores" is appended when, for example, three undeleted
                                        // type-5 children hang under it.
                                        item.NOMEPRODUTO = string.Format("{0} {1}", itemSendoAdd.PRODUTODETALHE.PRODUTOS.TipoProdutoPersonalizado, itemSendoAdd.PRODUTODETALHE.PRODUTOTAMANHO.DESCRICAO);
                                        var QtdFilhosFracionados = itemSendoAdd.ITENSPEDIDOFILHOS.Count(s => s.DATADELETE == null && s.ITEMPEDIDOPAI != null && s.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 5);
                                        if (QtdFilhosFracionados > 1)  item.NOMEPRODUTO += string.Format(" - {0} Sabores", QtdFilhosFracionados);
                                    }
                                    else
                                        item.NOMEPRODUTO = itemSendoAdd.PRODUTODETALHE.PRODUTOS.NOME;

                                    // A zero-quantity row always becomes the new parent, even if a
                                    // parent was already set.
                                    itemPaiTemp = item;
                                }

                                ITENSPEDIDO itemArredondamento = null;

                                // Combo rows with more than one unit and a unit price beyond two
                                // decimals are split, so stored prices have two decimals and the
                                // rounded total is kept. Example: for 3 × 3.333 the total rounds
                                // to 10.00; the row becomes 2 × 3.33 = 6.66, and a second row of 1
                                // × 3.34 holds the difference.
                                if (item.CODIGOITEMPEDIDOTIPO == 4)
                                {
                                    if (item.QUANTIDADE > 1)
                                    {
                                        var valorUniDuplo = item.VALORUNITARIO ?? 0;

                                        var valorUnicoArredondado = decimal.Round(valorUniDuplo, 2);
                                        var valorTotalArredondado = decimal.Round(valorUniDuplo * (item.QUANTIDADE ?? 0), 2);

                                        if ((valorUniDuplo - valorUnicoArredondado) != decimal.Zero)
                                        {
                                            item.QUANTIDADE = item.QUANTIDADE - 1;

                                            item.VALORUNITARIO = valorUnicoArredondado;

                                            var valorItemAjuste = valorTotalArredondado - ((item.QUANTIDADE ?? 0) * (item.VALORUNITARIO ?? 0));

                                            // The adjustment row comes from
                                            // DuplicarItemDeArredondamento and is saved further
                                            // below, only after the main row.
                                            itemArredondamento = DuplicarItemDeArredondamento(item);
                                            itemArredondamento.QUANTIDADE = 1;
                                            itemArredondamento.VALORUNITARIO = valorItemAjuste;
                                        }
                                    }
                                }

                                decimal saldoAnteriorCampanha = 0;
                                string resgateComoGanharPremio = " (ganhou)";
                                // Loyalty redemption: the last undeleted extract entry (highest
                                // CODIGO) must agree with the contact's SALDOATUAL. With no
                                // entries the previous balance is taken as 0 and no check is made.
                                if (campanhaContato != null)
                                {
                                    var ultimoRegistroSaldo = Db.CAMPANHAEXTRATO.Where(w => w.CODIGOCAMPANHACONTATO == campanhaContato.CODIGO && !w.DATADELETE.HasValue).OrderBy(o => o.CODIGO).ToList();
                                    if (ultimoRegistroSaldo.Count > 0)
                                    {
                                        saldoAnteriorCampanha = ultimoRegistroSaldo.LastOrDefault().SALDOAFINAL;

                                        if (saldoAnteriorCampanha != campanhaContato.SALDOATUAL)
                                        {
                                            throw new Exception(PedidoServiceRes.SaldoInconsistenteParaResgateDoPremio);
                                        }
                                    }

                                    // The redeemed row is priced at 0.01 and its name gets the
                                    // suffix, which is stripped again when the extract note is
                                    // written.
                                    item.VALORUNITARIO = new decimal(0.01);//preco inicial do item em R$ 0,01
                                    item.NOMEPRODUTO = item.NOMEPRODUTO + resgateComoGanharPremio;
                                }

                                if (item.OpcaoWizardSelecionada != null)
                                {
                                    item.ITEMPEDIDOWIZARDOPCAO = new ITEMPEDIDOWIZARDOPCAO()
                                    {
                                        CODIGOWIZARDOPCAO = item.OpcaoWizardSelecionada.Value
                                    };
                                }

                                // LancarSaida returns the items it reports for this row. Any entry
                                // makes the transaction roll back at the end, although the loop
                                // still goes on.
                                Db.ITENSPEDIDO.Add(item);
                                response.Model.AddRange(estSrv.LancarSaida(item, itemSendoAdd.PRODUTODETALHE, codigoUsuario));

                                // Saving each row assigns item.CODIGO, which is needed below for
                                // the write-back, the campaign extract and the CODIGOPAI of part
                                // rows.
                                Db.SaveChanges();

                                if (contadorPartes == 1)
                                {
                                    // Only the first element's row is written back into the
                                    // caller's object; in a multi-pass add, the last pass wins.
                                    itemEditAtual.CODIGO = item.CODIGO;
                                }

                                // The promotion is fetched again for this row's product in two
                                // cases: no promotion is held and the row is type 7, or the held
                                // promotion is for a different product. Combo rows never trigger a
                                // lookup.
                                if (!skipPromocao && item.CODIGOITEMPEDIDOTIPO != 4 && ((promocao == null && item.CODIGOITEMPEDIDOTIPO == 7) || (promocao != null && promocao.PRODUTODETALHE?.CODIGO != item.CODIGOPRODUTODETALHE)))
                                {
                                    promocao = RetornaPromocaoAtivaItemPedido(itemSendoAdd.PRODUTODETALHE, itemSendoAdd.CODIGOPEDIDOORIGEM);
                                }

                                // Verifica se encontrou promocao aplicavel e chama
                                if (promocao != null)
                                {
                                    VerificarAplicarPromocaoItemPedido(codigoPedido, item, itemSendoAdd.PRODUTODETALHE, promocao);
                                }

                                // Se o item for de resgate de premio do loyalty, atualiza os pontos da campanha
                                if (campanhaContato != null)
                                {
                                    var campanhaExtrato = new CAMPANHAEXTRATO() { CODIGOCAMPANHACONTATO = campanhaContato.CODIGO, CODIGOITEMPEDIDO = item.CODIGO, SALDOANTERIOR = saldoAnteriorCampanha, VALORCREDITO = null, VALORDEBITO = campanhaContato.CAMPANHA.PONTUACAOTROCA };
                                    // Each redeemed row debits PONTUACAOTROCA from the previous
                                    // balance; for example, a balance of 500 and a PONTUACAOTROCA
                                    // of 200 give a SALDOAFINAL of 300.
                                    campanhaExtrato.SALDOAFINAL = campanhaExtrato.SALDOANTERIOR - (campanhaExtrato.VALORDEBITO ?? 0);
                                    campanhaExtrato.DATAINSERT = DateTime.Now;
                                    // The plural currency name is used when the debit exceeds 1. A
                                    // null debit compares as false and takes the singular.
                                    var moeda = campanhaExtrato.VALORDEBITO > 1 ? campanhaContato.CAMPANHA.MOEDAPLURAL : campanhaContato.CAMPANHA.MOEDASINGULAR;
                                    campanhaExtrato.OBSERVACAO = (string.Format(PedidoServiceRes.TrocouPeloResgateDe, campanhaExtrato.VALORDEBITO ?? 0, moeda, quantidade, item.NOMEPRODUTO.Replace(resgateComoGanharPremio, ""), codigoPedido));
                                    Db.CAMPANHAEXTRATO.Add(campanhaExtrato);

                                    // Update no saldo do contato
                                    var contato = Db.CAMPANHACONTATO.FirstOrDefault(w => w.CODIGO == campanhaContato.CODIGO);
                                    contato.SALDOATUAL = campanhaExtrato.SALDOAFINAL;
                                    contato.DATAUPDATE = DateTime.Now;
                                    // The state is set explicitly because automatic change
                                    // detection is off; without it, SaveChanges would not pick up
                                    // the new balance.
                                    Db.Entry(contato).State = EntityState.Modified;
                                    Db.SaveChanges();
                                }

                                // The rounding row, if any, is added with its own stock exit after
                                // the main row and its campaign handling.
                                if (itemArredondamento != null)
                                {
                                    Db.ITENSPEDIDO.Add(itemArredondamento);
                                    response.Model.AddRange(estSrv.LancarSaida(itemArredondamento, itemSendoAdd.PRODUTODETALHE, codigoUsuario));
                                    Db.SaveChanges();
                                }

                                // Only type-3 children become part rows (type 2) under the row
                                // just saved.
                                if (itemSendoAdd.ITENSPEDIDOFILHOS != null)
                                {
                                    if (itemSendoAdd.ITENSPEDIDOFILHOS.Count(ip => ip.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 3) > 0)
                                    {
                                        foreach (var filho in itemSendoAdd.ITENSPEDIDOFILHOS.Where(ip => ip.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 3))
                                        {
                                            var itemP = new ITENSPEDIDO();

                                            itemP.CODIGOCOLABORADOR = codigoColaborador;

                                            if (codigoPedido > 0)
                                            {
                                                itemP.CODIGOPEDIDO = codigoPedido;
                                            }
                                            else
                                            {
                                                itemP.PEDIDOS = pedido;
                                            }
                                            if (filho.PRODUTODETALHE.CODIGO > 0)
                                            {
                                                itemP.CODIGOPRODUTODETALHE = filho.PRODUTODETALHE.CODIGO;
                                            }
                                            else
                                            {
                                                itemP.PRODUTODETALHE = filho.PRODUTODETALHE;
                                            }

                                            // item was saved above, so a positive key links the
                                            // part by CODIGOPAI; otherwise the navigation property
                                            // is used.
                                            if (item.CODIGO > 0)
                                            {
                                                itemP.CODIGOPAI = item.CODIGO;
                                            }
                                            else
                                            {
                                                itemP.ITEMPEDIDOPAI = item;
                                            }


                                            itemP.CODIGOITEMPEDIDOTIPO = 2; //Tipo Partes de Produto
                                            itemP.DATAHORACADASTRO = DateTime.Now;
                                            itemP.IMPRESSO = "N";
                                            itemP.JUNCAOMESA = "N";
                                            itemP.NOMEPRODUTO = filho.PRODUTODETALHE.NomeExtendido;
                                            // Without manterQuantidadeComplementos, a single pass
                                            // keeps the part's quantity, except for a positive
                                            // type-7 row of origin 1, where it is multiplied by
                                            // the row's quantity (2 × 0.5 = 1). In a multi-pass
                                            // add it is divided by quantidade (6 / 3 = 2). With
                                            // the flag it is divided by the passes and the copies
                                            // (6 / 3 / 1 = 2).
                                            if (!manterQuantidadeComplementos)
                                                itemP.QUANTIDADE = contadorLoop <= 1 ? item.QUANTIDADE > 0 && item.CODIGOITEMPEDIDOTIPO == 7 && item.CODIGOPEDIDOORIGEM == 1 ? filho.QUANTIDADE * item.QUANTIDADE : filho.QUANTIDADE : filho.QUANTIDADE / quantidade;
                                            else
                                                itemP.QUANTIDADE = (filho.QUANTIDADE / contadorLoop) / vezesAdicionar;

                                            itemP.VALORUNITARIO = filho.VALORUNITARIO;
                                            itemP.DETALHES = string.Empty;

                                            // Cost price is set only for parts with a positive
                                            // quantity.
                                            if (itemP.QUANTIDADE > 0)
                                            {
                                                itemP.PRECOCUSTO = filho.PRODUTODETALHE.PRECOCUSTO ?? 0;
                                            }

                                            itemP.CODIGOPEDIDOORIGEM = item.CODIGOPEDIDOORIGEM;

                                            if (filho.OpcaoWizardSelecionada != null)
                                            {
                                                itemP.ITEMPEDIDOWIZARDOPCAO = new ITEMPEDIDOWIZARDOPCAO()
                                                {
                                                    CODIGOWIZARDOPCAO = filho.OpcaoWizardSelecionada.Value
                                                };
                                            }

                                            Db.ITENSPEDIDO.Add(itemP);
                                            response.Model.AddRange(estSrv.LancarSaida(itemP, filho.PRODUTODETALHE, codigoUsuario));
                                            Db.SaveChanges();
                                        }
                                    }

                                }

                            }

                            contadorPartes++;
                        }

                    }

                    // Commit only if no row reported anything through LancarSaida. Otherwise every
                    // row of this call is rolled back and the reported items are returned with
                    // Success false.
                    if (response.Model.Count() == 0)
                    {
                        transaction.Commit();
                        response.Success = true;
                    }
                    else
                    {
                        transaction.Rollback();
                        response.Success = false;
                    }

                }
                catch (Exception ex)
                {
                    // Undo everything, in the database and in the context, so that a retry does
                    // not save this attempt's entities again, then rethrow to the caller.
                    transaction.Rollback();
                    CALVONO.Consumer.Data.Context.ConsumerContext.UndoingChangesDbContextLevel(Db);
                    throw ex;
                }
                finally
                {
                    // Restored on every path, including the rollback and the rethrow, so later use
                    // of Db runs with detection and validation turned back on.
                    Db.Configuration.AutoDetectChangesEnabled = true;
                    Db.Configuration.ValidateOnSaveEnabled = true;
                }
            }

            return response;
        }
    }
}
