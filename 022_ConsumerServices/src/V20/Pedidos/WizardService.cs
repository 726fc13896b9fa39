/*
 * Turns the answers a customer gives in a product wizard into a choice model, a display summary
 * and order item structures. CriarListaEscolhas builds the model from a selected product detail,
 * and may split it into fractional slices ("partes"). CriarResumo and
 * FormatarRespostasParaInsercao read that same Principal, Partes and Respostas shape. Both branch
 * on the VincularRespostasWizardItemPai order setting. In one mode, answers are grouped under the
 * main item. In the other, answers are walked in order and attached to the most recent product
 * answer. Each method catches any exception, logs it and returns it inside its response object.
 */
using Consumer.Abstractions.Services;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Misc.Sequences;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.WizardModels;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common.Extensions;

namespace Consumer.Services.V20.Pedidos
{
    /// <summary>
    /// Has no fields of its own. Each call reads data through Options.Unit and settings through
    /// ConfiguracaoFlyweight, so the results depend only on the arguments and the current
    /// configuration.
    /// </summary>
    public class WizardService : ServiceUnit, IWizardService
    {
        /// <summary>
        /// Builds the choice model. When no parts are given, the result is a single principal row
        /// with quantity 1 at the product's sale price. When parts are given, the principal becomes
        /// a zero-value control row, and the selected product plus each chosen part become equal
        /// fractional slices. The answers list is passed through unchanged.
        /// </summary>
        public SingleResponse<EscolhaRespostasModel> CriarListaEscolhas(Int32 codProdutoDetalhe, List<WizardRespostaEscolhida> respostasEscolhidas, List<WizardRespostaEscolhida> partesEscolhidas)
        {
            SingleResponse<EscolhaRespostasModel> result;
            try
            {
                const int itens = 1;
                // The detail row also supplies the PRODUTOS and PRODUTOTAMANHO navigations used
                // further down for names and size.
                var prodDetalheSelecionado = Options.Unit.ProdutoDetalhe.Find(codProdutoDetalhe);

                // These are the principal row's values when there are no parts. The block below
                // overwrites quantity, price and description when parts exist.
                var pai = new WizardRespostaEscolhida()
                {
                    TipoResposta = WizardTiposRespostas.PorProdutoDetalhe,
                    ItemPai = true,
                    CodigoProdutoDetalhe = prodDetalheSelecionado.CODIGO,
                    Descricao = prodDetalheSelecionado.NomeExtendido,
                    ValorUnitario = prodDetalheSelecionado.PRECOVENDA,
                    Quantidade = itens
                };

                // Stays null when no parts are chosen, so the model's Partes is null rather than
                // empty. CriarResumo and FormatarRespostasParaInsercao test for null to tell a
                // whole item from a split one.
                List<WizardRespostaEscolhida> partes = null;

                // Reading Count on a null partesEscolhidas throws, and the catch below turns that
                // into an error response.
                if (partesEscolhidas.Count > 0)
                {
                    // Incluindo a própria pizza
                    partes = new List<WizardRespostaEscolhida>(partesEscolhidas);
                    // The selected product itself becomes a slice, named by its product name
                    // rather than the extended detail name. Its quantity is left unset here and is
                    // filled in by the loop below like every other slice.
                    var partePai = new WizardRespostaEscolhida()
                    {
                        TipoResposta = WizardTiposRespostas.PorProdutoDetalhe,
                        CodigoProdutoDetalhe = pai.CodigoProdutoDetalhe,
                        Descricao = prodDetalheSelecionado.PRODUTOS.NOME,
                        ObservacaoCupom = prodDetalheSelecionado.PRODUTOS.NOME,
                        ValorUnitario = pai.ValorUnitario,
                        // Não tem quantidade, por conta que partes representam "fatias que compõem o inteiro"
                    };

                    // Inserting at index 0 puts the selected product first and makes it count
                    // toward the number of slices.
                    partes.Insert(0, partePai);

                    var prodConfig = ConfiguracaoFlyweight.GetProdutoConfig(false);

                    // This is the total slice count. For example, two chosen parts plus the
                    // inserted product gives 3.
                    var tamanhoPizza = (decimal)partes.Count;

                    // The new list holds the same object references as partesEscolhidas, so these
                    // assignments also change the caller's part objects. With 3 slices, each
                    // quantity is 1/3 rounded to four decimals, 0.3333, so the slices add up to
                    // 0.9999.
                    foreach (var parte in partes)
                    {
                        /// Ajustando a descrição, preço de venda e quantidade na parte que entrará na venda para
                        /// poder atender a solicitação do cliente que requer considerar a quantidade de fatias (partes)
                        /// que compõem o item pai
                        parte.Quantidade = Decimal.Round(1M / tamanhoPizza, 4);
                        // With CobrarPizzaValorMaior on, every slice takes the highest unit price
                        // among all slices. For example, slices at 40 and 50 both become 50.
                        // Otherwise each slice keeps its own price.
                        parte.ValorUnitario = prodConfig.CobrarPizzaValorMaior ? partes.Max(m => m.ValorUnitario) : parte.ValorUnitario;
                        // With 3 slices, the description gets the prefix "1/3 " ahead of the
                        // part's own text.
                        parte.Descricao = string.Format("1/{0} ", tamanhoPizza) + parte.Descricao;
                    }

                    // Marcando a linha principal como "Somenta para controle, não deverá ser exibido nem incluído
                    // na venda"
                    pai.Quantidade = 0m;
                    // FormatarRespostasParaInsercao likewise zeroes the principal's quantity and
                    // price whenever Partes is not null.
                    pai.ValorUnitario = 0m;
                    // The control row's label is the detail's custom product type followed by the
                    // size description, separated by a space.
                    pai.Descricao = prodDetalheSelecionado.TipoProdutoPersonalizado + " " + prodDetalheSelecionado.PRODUTOTAMANHO.DESCRICAO;
                }

                result = new SingleResponse<EscolhaRespostasModel>(
                    new EscolhaRespostasModel()
                    {
                        Principal = pai,
                        Partes = partes,
                        Respostas = respostasEscolhidas
                    }
                );
            }
            catch (Exception ex)
            {
                // Logger may be null. In that case the exception is only carried in the response.
                Logger?.WriteException(ex);
                result = new SingleResponse<EscolhaRespostasModel>(ex);
            }

            return result;
        }

        /// <summary>
        /// Produces display rows for a choice model. The itens counter gives every row an
        /// increasing Ordem in creation order. The final sort groups rows by Tipo and then orders
        /// them by Ordem, so the Tipo values decide the section sequence regardless of the order
        /// rows are added.
        /// </summary>
        public ListResponse<RespostaView> CriarResumo(EscolhaRespostasModel escolha)
        {
            ListResponse<RespostaView> result;
            
            try
            {
                var itens = 0;
                var listaResult = new List<RespostaView>();

                // The principal row always comes first, with Ordem 0.
                var respostaPai = new RespostaView()
                {
                    Tipo = "1",
                    Descricao = escolha.Principal.Descricao,
                    Qtde = escolha.Principal.Quantidade,
                    Vunit = escolha.Principal.ValorUnitario,
                    Ordem = itens++
                };

                listaResult.Add(respostaPai);

                // When on, answers are grouped into titled sections by answer type. When off, they
                // are listed in the order they were answered, with indentation showing which
                // product they follow.
                var concatenaRespostasWizardItemPai = ConfiguracaoFlyweight.GetPedidoConfig(false).VincularRespostasWizardItemPai;

                if (concatenaRespostasWizardItemPai)
                {
                    // Observation answers show their ObservacaoCupom text, not Descricao. The
                    // section title is added only when at least one such answer exists.
                    var respostasComConcatenacao = escolha.Respostas.Where(r => r.TipoResposta == WizardTiposRespostas.PorObservacao).ToList();
                    if (respostasComConcatenacao.Count > 0)
                    {
                        var tituloSecaoObsComplementos = new RespostaView()
                        {
                            Tipo = "3",
                            Descricao = Resources.App.Forms.WizardRes.RespostaObservacoes,
                            Ordem = itens++,
                            Tag = "O"
                        };
                        listaResult.Add(tituloSecaoObsComplementos);
                        foreach (var resposta in respostasComConcatenacao)
                        {
                            var respostaView = new RespostaView()
                            {
                                Tipo = "4",
                                Descricao = "\t\t" + resposta.ObservacaoCupom,
                                Ordem = itens++
                            };
                            listaResult.Add(respostaView);
                        }
                    }

                    // Complement answers are listed with "+ ", their quantity and their unit price
                    // under their own title row. No title is added when there are none.
                    var respostasComplemento = escolha.Respostas.Where(r => r.TipoResposta == WizardTiposRespostas.PorComplemento).ToList();
                    if (respostasComplemento.Any(r => r.TipoResposta == WizardTiposRespostas.PorComplemento))
                    {
                        var tituloSecaoComplementos = new RespostaView()
                        {
                            Tipo = "5",
                            Descricao = Resources.App.Forms.WizardRes.RespostaComplementos,
                            Ordem = itens++,
                            Tag = "C"
                        };
                        listaResult.Add(tituloSecaoComplementos);
                        foreach (var resposta in respostasComplemento)
                        {
                            var respostaView = new RespostaView()
                            {
                                Tipo = "6",
                                Descricao = "\t\t+ " + resposta.Descricao,
                                Ordem = itens++,
                                Qtde = resposta.Quantidade,
                                Vunit = resposta.ValorUnitario
                            };
                            listaResult.Add(respostaView);
                        }
                    }
                    // Partes is null for a whole item, and then ?. yields null and the comparison
                    // is false. Part rows carry Tipo "2", so after the final sort they appear
                    // directly after the principal even though they were added after the
                    // complements.
                    if (escolha.Partes?.Count > 0)
                    {
                        foreach (var parte in escolha.Partes)
                        {
                            var respostaView = new RespostaView()
                            {
                                Tipo = "2",
                                Descricao = "\t\t+ " + parte.Descricao,
                                Ordem = itens++,
                                Qtde = parte.Quantidade,
                                Vunit = parte.ValorUnitario
                            };
                            listaResult.Add(respostaView);
                        }
                    }

                    // Every PorProdutoDetalhe answer is listed here, including any flagged
                    // ItemPai.
                    var respostasPodutoDetalhesParaInsercao = escolha.Respostas.Where(r => r.TipoResposta == WizardTiposRespostas.PorProdutoDetalhe).ToList();
                    if (respostasPodutoDetalhesParaInsercao.Count > 0)
                    {
                        var tituloSecaoOutrosProdutos = new RespostaView()
                        {
                            Tipo = "7",
                            Descricao = Resources.App.Forms.WizardRes.RespostaOutrosProdutos,
                            Ordem = itens++,
                            Tag = "P"
                        };
                        listaResult.Add(tituloSecaoOutrosProdutos);
                        foreach (var resposta in respostasPodutoDetalhesParaInsercao)
                        {
                            var respostaView = new RespostaView()
                            {
                                Tipo = "8",
                                Descricao = "\t\t" + resposta.Descricao,
                                Ordem = itens++,
                                Qtde = resposta.Quantidade,
                                Vunit = resposta.ValorUnitario
                            };
                            listaResult.Add(respostaView);
                        }
                    }
                }
                else
                {
                    // In this mode every answer row gets Tipo "2", so after the principal the
                    // final order is decided by Ordem alone. The short prefix marks rows at the
                    // first level, and the longer prefix marks rows nested under a product.
                    var prefixoSubItemWizard = "\t\t";
                    var prefixoParte = "\t\t\t\t";
                    // These track the walk. primeiroProduto turns true at the first product
                    // answer, ordemProduto is that product's Ordem, and ultimoProdutoWizard is the
                    // latest product answer seen.
                    var primeiroProduto = false;
                    var ordemProduto = 0;
                    WizardRespostaEscolhida primeiroProdutoWizard = null;
                    WizardRespostaEscolhida ultimoProdutoWizard = null;
                    foreach (var resposta in escolha.Respostas)
                    {
                        var respostaView = new RespostaView()
                        {
                            Tipo = "2"
                        };

                        if (resposta.TipoResposta == WizardTiposRespostas.PorObservacao)
                        {
                            // Observations before the first product use the short indent, and
                            // those after it use the long one. Either way they get a "* " marker.
                            respostaView.Descricao = (!primeiroProduto ? prefixoSubItemWizard : prefixoParte) + "* " + resposta.ObservacaoCupom;
                            respostaView.Ordem = itens++;
                        }
                        else
                        {
                            // A complement is moved ahead of the first product when it follows a
                            // product of quantity above 1 and its quantity is not a whole multiple
                            // of that product's quantity. For example, after a product of 2, a
                            // complement of 3 moves (3 % 2 = 1), while a complement of 4 stays
                            // nested. A null product quantity makes the comparison false.
                            var clausulaOrdemMudar = primeiroProduto && resposta.TipoResposta == WizardTiposRespostas.PorComplemento &&
                                ultimoProdutoWizard?.Quantidade > 1 && (resposta.Quantidade % ultimoProdutoWizard?.Quantidade) != 0;

                            if (clausulaOrdemMudar)
                            {
                                // Every row from the first product onward shifts up by one to free
                                // the slot at ordemProduto. The current row is not in the list
                                // yet, so it is not shifted. Incrementing itens keeps later rows
                                // above the shifted maximum.
                                foreach (var r in listaResult.Where(r => r.Ordem >= ordemProduto))
                                {
                                    r.Ordem++;
                                }
                                itens++;
                            }

                            // A moved complement, a product, or anything before the first product
                            // gets the short indent. Complements nested under a product get the
                            // long one. The quantity is shown as "Nx ".
                            respostaView.Descricao = (!primeiroProduto || clausulaOrdemMudar || resposta.TipoResposta == WizardTiposRespostas.PorProdutoDetalhe ? prefixoSubItemWizard : prefixoParte) +
                                    $"{resposta.Quantidade}x " + resposta.Descricao;
                            // A moved complement takes the freed slot, so it sorts just before the
                            // first product.
                            respostaView.Ordem = clausulaOrdemMudar ? ordemProduto : itens++;
                            respostaView.Qtde = resposta.Quantidade;
                            respostaView.Vunit = resposta.ValorUnitario;

                            if (resposta.TipoResposta == WizardTiposRespostas.PorProdutoDetalhe)
                            {
                                // Only the first product fixes ordemProduto. Later products update
                                // only ultimoProdutoWizard.
                                if (primeiroProdutoWizard is null)
                                {
                                    primeiroProduto = true;

                                    primeiroProdutoWizard = resposta;
                                    ultimoProdutoWizard = resposta;
                                    // itens was already advanced when this row's Ordem was
                                    // assigned, so itens - 1 is this product's Ordem.
                                    ordemProduto = itens - 1;
                                }
                                else
                                {
                                    ultimoProdutoWizard = resposta;
                                }
                            }
                        }
                        listaResult.Add(respostaView);
                    }
                }

                // OrderBy is stable, so rows with the same Tipo and Ordem keep the order in which
                // they were added.
                result = new ListResponse<RespostaView>(listaResult.OrderBy(o => o.Tipo).ThenBy(o => o.Ordem));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new ListResponse<RespostaView>(ex);
            }

            return result;
        }

        /// <summary>
        /// Converts a choice model into one or more order item structures. The first structure
        /// holds the main item, its parts, and any complements or products attached to it. With
        /// parts present, each product answer gets a structure of its own. The resulting list is
        /// repeated param.Quantidade times.
        /// </summary>
        public ListResponse<ItemEstruturaModel> FormatarRespostasParaInsercao(FormatacaoRespostaParam param)
        {
            ListResponse<ItemEstruturaModel> result;

            try
            {
                // estruturasPorItem collects the structures for product answers. The main
                // structure is inserted in front of it only at the end.
                var estruturasPorItem = new List<ItemEstruturaModel>();
                var estruturasResult = new List<ItemEstruturaModel>();
                var estrutura = new ItemEstruturaModel();
                var observacao = string.Empty;

                // This stays true until the first product answer in the ordered walk. Before then,
                // observations and complements attach to the main item.
                var inserirNoObjetoPai = true;
                // indexPai points into estrutura.Filhos, and indexPaiParte points into
                // estruturasPorItem, at the most recently added product.
                Int32? indexPai = null, indexPaiParte = null;
                var pedidoConfig = ConfiguracaoFlyweight.GetPedidoConfig(false);
                var escPrincipal = param.Escolha.Principal;
                // CodigoProdutoDetalhe.Value throws when the principal has no code, which produces
                // an error response.
                var produtoPrincipal = new ItemModel()
                {
                    CodigoProdutoDetalhe = escPrincipal.CodigoProdutoDetalhe.Value,
                    NomeProduto = escPrincipal.Descricao,
                    Quantidade = escPrincipal.Quantidade.GetValueOrDefault(),
                    ValorUnitario = escPrincipal.ValorUnitario,
                    CodigoColaborador = param.CodigoColaborador,
                    TipoItem = PedidoItemTipos.Produto,
                    OrigemEnum = param.Origem
                };

                // The product detail is looked up again to compare its product type code with the
                // Grade enum value. When they match, the main item is marked as Grade instead of
                // Produto.
                if (Options.Unit.ProdutoDetalhe.Find(escPrincipal.CodigoProdutoDetalhe.Value).PRODUTOS.CODIGOPRODUTOTIPO == (int)PedidoItemTipos.Grade)
                {
                    produtoPrincipal.TipoItem = PedidoItemTipos.Grade;
                }

                var principal = new ItemGrupoModel(produtoPrincipal);

                estrutura.Principal = principal;

                // A non-null Partes marks a split item. The main item becomes a zero-quantity,
                // zero-price Parte, and each slice becomes a child.
                if (param.Escolha.Partes != null)
                {
                    estrutura.Principal.Item.TipoItem = PedidoItemTipos.Parte;
                    estrutura.Principal.Item.Quantidade = 0M;
                    estrutura.Principal.Item.ValorUnitario = 0M;

                    foreach (var parte in param.Escolha.Partes)
                    {
                        // Slices are added as ParteDesconsiderada with no unit price, keeping the
                        // fractional quantity set by CriarListaEscolhas.
                        var produtoParte = new ItemModel()
                        {
                            CodigoOpcaoWizardSelecionada = parte.CodigoOpcao,
                            CodigoProdutoDetalhe = parte.CodigoProdutoDetalhe.Value,
                            TipoItem = PedidoItemTipos.ParteDesconsiderada,
                            Quantidade = parte.Quantidade.GetValueOrDefault(),
                            ValorUnitario = null,
                            CodigoColaborador = param.CodigoColaborador,
                            NomeProduto = parte.Descricao,
                            OrigemEnum = param.Origem
                        };

                        var parteItem = new ItemGrupoModel(produtoParte);
                        var parteSequence = new Sequence32<ItemGrupoModel>(parteItem);
                        estrutura.Filhos.Add(parteSequence);

                        // After this loop, indexPai equals the number of slices minus one.
                        if (!indexPai.HasValue)
                        {
                            indexPai = 0;
                        }
                        else
                        {
                            indexPai = indexPai + 1;
                        }
                    }
                }

                if (pedidoConfig.VincularRespostasWizardItemPai)
                {
                    // All observation texts are joined into the main item's free observation. For
                    // example, answers A and B give "A, B". An empty result leaves Observacao
                    // untouched.
                    var concatenaObservacoesNoPai = param.Escolha.Respostas.Where(w => w.TipoResposta == WizardTiposRespostas.PorObservacao).Select(s => s.ObservacaoCupom);
                    observacao = string.Join(", ", concatenaObservacoesNoPai);
                    if (!string.IsNullOrEmpty(observacao))
                    {
                        estrutura.Principal.Item.Observacao = new ItemObservacaoModel() { Livre = observacao };
                    }

                    // In this mode every complement attaches to the main item, whatever its
                    // position among the answers.
                    var concatenaComplementosNaParteODoPai = param.Escolha.Respostas.Where(w => w.TipoResposta == WizardTiposRespostas.PorComplemento).ToList();
                    foreach (var complemento in concatenaComplementosNaParteODoPai)
                    {
                        var c = new ItemModel()
                        {
                            CodigoOpcaoWizardSelecionada = complemento.CodigoOpcao,
                            CodigoProdutoDetalhe = complemento.CodigoProdutoDetalhe.Value,
                            NomeProduto = complemento.Descricao,
                            TipoItem = PedidoItemTipos.Complemento,
                            Quantidade = complemento.Quantidade.GetValueOrDefault(),
                            ValorUnitario = complemento.ValorUnitario,
                            CodigoColaborador = param.CodigoColaborador,
                            OrigemEnum = param.Origem
                        };
                        if (estrutura.Principal.Complementos is null)
                        {
                            estrutura.Principal.Complementos = new SequenceList32<ItemModel>();
                        }
                        var complementoSequence = new Sequence32<ItemModel>(c);
                        estrutura.Principal.Complementos.Add(complementoSequence);
                    }

                    // Answers flagged ItemPai are skipped. A whole item receives the remaining
                    // products as children of the main structure, while a split item gives each
                    // one a separate structure.
                    var concatenaProdutosSelecionadosNaParteODoPai = param.Escolha.Respostas.Where(w => w.TipoResposta == WizardTiposRespostas.PorProdutoDetalhe && !w.ItemPai).ToList();
                    foreach (var produtoSelecionado in concatenaProdutosSelecionadosNaParteODoPai)
                    {
                        var pr = new ItemModel()
                        {
                            CodigoOpcaoWizardSelecionada = produtoSelecionado.CodigoOpcao,
                            CodigoProdutoDetalhe = produtoSelecionado.CodigoProdutoDetalhe.Value,
                            NomeProduto = produtoSelecionado.Descricao,
                            TipoItem = PedidoItemTipos.Produto,
                            Quantidade = produtoSelecionado.Quantidade.GetValueOrDefault(),
                            ValorUnitario = produtoSelecionado.ValorUnitario,
                            CodigoColaborador = param.CodigoColaborador,
                            OrigemEnum = param.Origem
                        };
                        var principalProduct = new ItemGrupoModel(pr);
                        if (param.Escolha.Partes is null)
                        {
                            var itemSequence = new Sequence32<ItemGrupoModel>(principalProduct);
                            estrutura.Filhos.Add(principalProduct);
                        }
                        else
                        {
                            estruturasPorItem.Add(new ItemEstruturaModel(principalProduct));
                        }
                    }
                }
                else
                {
                    // Answers are processed in the order given. Each observation or complement
                    // attaches to the main item until the first product answer, and afterwards to
                    // the most recently added product.
                    foreach (var resposta in param.Escolha.Respostas)
                    {
                        // Caso de resposta por observacao.
                        if (resposta.TipoResposta == WizardTiposRespostas.PorObservacao)
                        {
                            // Free observations are appended with ", " between entries. An empty
                            // value is replaced instead of appended to.
                            if (inserirNoObjetoPai)
                            {
                                if (string.IsNullOrEmpty(estrutura.Principal.Item.Observacao.Livre))
                                    estrutura.Principal.Item.Observacao.Livre = resposta.ObservacaoCupom;
                                else
                                    estrutura.Principal.Item.Observacao.Livre += ", " + resposta.ObservacaoCupom;
                            }
                            else
                            {
                                // A whole item looks up the latest product among the main
                                // structure's children. A split item looks it up among the
                                // separate structures.
                                if (param.Escolha.Partes == null)
                                {
                                    if (string.IsNullOrEmpty(estrutura.Filhos[indexPai.Value].Content.Item.Observacao.Livre))
                                        estrutura.Filhos[indexPai.Value].Content.Item.Observacao.Livre = resposta.ObservacaoCupom;
                                    else
                                        estrutura.Filhos[indexPai.Value].Content.Item.Observacao.Livre += ", " + resposta.ObservacaoCupom;
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(estruturasPorItem[indexPaiParte.Value].Principal.Item.Observacao.Livre))
                                        estruturasPorItem[indexPaiParte.Value].Principal.Item.Observacao.Livre = resposta.ObservacaoCupom;
                                    else
                                        estruturasPorItem[indexPaiParte.Value].Principal.Item.Observacao.Livre += ", " + resposta.ObservacaoCupom;
                                }
                            }
                        }
                        // Caso de resposta por complemento.
                        else if (resposta.TipoResposta == WizardTiposRespostas.PorComplemento)
                        {
                            // The complement's target is chosen by the same
                            // before-or-after-first-product rule as observations. The Complementos
                            // list is created only when it is first needed.
                            var complemento = new ItemModel()
                            {
                                CodigoOpcaoWizardSelecionada = resposta.CodigoOpcao,
                                CodigoProdutoDetalhe = resposta.CodigoProdutoDetalhe.Value,
                                NomeProduto = resposta.Descricao,
                                TipoItem = PedidoItemTipos.Complemento,
                                Quantidade = resposta.Quantidade.GetValueOrDefault(),
                                ValorUnitario = resposta.ValorUnitario,
                                CodigoColaborador = param.CodigoColaborador,
                                OrigemEnum = param.Origem
                            };
                            if (inserirNoObjetoPai)
                            {
                                if (estrutura.Principal.Complementos is null)
                                {
                                    estrutura.Principal.Complementos = new SequenceList32<ItemModel>();
                                }
                                var complementoSequence = new Sequence32<ItemModel>(complemento);
                                estrutura.Principal.Complementos.Add(complementoSequence);
                            }
                            else
                            {
                                if (param.Escolha.Partes == null)
                                {
                                    if (estrutura.Filhos[indexPai.Value].Content.Complementos is null)
                                    {
                                        estrutura.Filhos[indexPai.Value].Content.Complementos = new SequenceList32<ItemModel>();
                                    }
                                    var complementoSequence = new Sequence32<ItemModel>(complemento);
                                    estrutura.Filhos[indexPai.Value].Content.Complementos.Add(complementoSequence);
                                }
                                else
                                {
                                    if (estruturasPorItem[indexPaiParte.Value].Principal.Complementos is null)
                                    {
                                        estruturasPorItem[indexPaiParte.Value].Principal.Complementos = new SequenceList32<ItemModel>();
                                    }
                                    var complementoSequence = new Sequence32<ItemModel>(complemento);
                                    estruturasPorItem[indexPaiParte.Value].Principal.Complementos.Add(complementoSequence);
                                }
                            }
                        }
                        else
                        {
                            // Any answer type other than observation and complement is treated as
                            // a product. Only this path copies CodigoItem into Codigo.
                            var produto = new ItemModel()
                            {
                                CodigoOpcaoWizardSelecionada = resposta.CodigoOpcao,
                                CodigoProdutoDetalhe = resposta.CodigoProdutoDetalhe.Value,
                                NomeProduto = resposta.Descricao,
                                TipoItem = PedidoItemTipos.Produto,
                                Quantidade = resposta.Quantidade.GetValueOrDefault(),
                                ValorUnitario = resposta.ValorUnitario,
                                CodigoColaborador = param.CodigoColaborador,
                                OrigemEnum = param.Origem,
                                Codigo = resposta.CodigoItem
                            };
                            var item = new ItemGrupoModel(produto);
                            if (param.Escolha.Partes == null)
                            {
                                var itemSequence = new Sequence32<ItemGrupoModel>(item);
                                estrutura.Filhos.Add(item);
                                // For a whole item, indexPai moves to this product's position
                                // among the children, so the answers that follow attach to it.
                                if (!indexPai.HasValue)
                                {
                                    indexPai = 0;
                                }
                                else
                                {
                                    indexPai = indexPai + 1;
                                }
                            }
                            else
                            {
                                // For a split item, the product gets its own structure, and
                                // indexPaiParte moves to it.
                                estruturasPorItem.Add(new ItemEstruturaModel(item));
                                if (!indexPaiParte.HasValue)
                                {
                                    indexPaiParte = 0;
                                }
                                else
                                {
                                    indexPaiParte = indexPaiParte + 1;
                                }
                            }

                            // From this point on, observations and complements go to the latest
                            // product instead of the main item.
                            inserirNoObjetoPai = false;
                        }
                    }
                }

                // The main structure is inserted only now, so the indexes into estruturasPorItem
                // taken during the walk stayed valid. It ends up first in the result.
                estruturasPorItem.Insert(0, estrutura);

                // A quantity of 1 or less, including zero or negative, returns the structures
                // once.
                if (param.Quantidade <= 1)
                {
                    estruturasResult = estruturasPorItem;
                }
                else
                {
                    // For example, a quantity of 3 with two structures gives six entries: main,
                    // extra, main, extra, main, extra. The same object instances are added each
                    // time.
                    for (var i = 1; i <= param.Quantidade.ToInt16(); i++)
                    {
                        foreach (var estrut in estruturasPorItem)
                        {
                            estruturasResult.Add(estrut);
                        }
                    }
                }

                result = new ListResponse<ItemEstruturaModel>(estruturasResult);
            }
            catch (Exception ex)
            {
                // The exception is logged when a logger is present and then returned inside the
                // response instead of being rethrown.
                Logger?.WriteException(ex);
                result = new ListResponse<ItemEstruturaModel>(ex);
            }

            return result;
        }
    }
}
