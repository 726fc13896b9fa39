/*
 * Connects the mobile ordering screens to the sales, product and question services, which it
 * reaches through new service objects from AppFacade.CriarServiceFactory on every call. Catalogue
 * and wizard data is read into view models, and each order item is built as an ItemEstruturaModel:
 * a main item plus its complements and children, priced by CalcularValorEstrutura.
 * AumentarOuDiminuir and Remover change the caller's ListaEstrutura in place. AdicionarPedido
 * creates or updates the order, and AdicionarItem, AtribuirTag and CopiarItem then act on that
 * order number. Most methods check each service response with ThrowWhenFalse and turn any
 * exception into a failed response rather than letting it escape.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Consumer.Abstractions.Misc;
using Consumer.Common;
using Consumer.Common.Db;
using Consumer.Common.Misc.Sequences;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Pedidos.WizardModels;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;
using Consumer.Services.V20;
using Consumer.Services.V20.Pedidos;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.Logging;
using Microsoft.Owin;
using Newtonsoft.Json;
using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Consumer.Mobile.Areas.Comanda.Models;
using CALVONO.Consumer.Mobile.Models;

namespace CALVONO.Consumer.Mobile.App_Code {
    /// <summary>
    /// Holds no state of its own: every public method builds its own services, so calls can come in
    /// any order, and the ordering rules live in the callers and the services.
    /// </summary>
    public class PedidoBridge {

        /// <summary>
        /// Logs only when AppFacade.Logger has been set; otherwise the message is dropped without
        /// error.
        /// </summary>
        void WriteInfo(string info) {
            if (AppFacade.Logger != null) AppFacade.Logger.WriteInfo(info);
        }

        /// <summary>
        /// Same null guard as WriteInfo, so logging a failure cannot itself throw when no logger is
        /// configured.
        /// </summary>
        void WriteException(Exception ex) {
            if (AppFacade.Logger != null) AppFacade.Logger.WriteException(ex);
        }

        /// <summary>
        /// Chooses one source of products. A positive category wins, then a non-empty search text,
        /// then the full mobile listing: codCategoria 3 with query "x" lists category 3 and ignores
        /// the text. This method has no catch, so service failures reach the caller as exceptions.
        /// </summary>
        public ListResponse<ProdutoPartialViewModel> ListarProdutos(int codCategoria, string query) {
            IEnumerable<ProdutoPartialViewModel> result = new List<ProdutoPartialViewModel>();
            var srv = AppFacade.CriarServiceFactory().CriarProdutoInfoService();
            ListResponse<ProdutoVendaViewModel> responseEnt;
            if (codCategoria > 0) {
                ListagemProdutoParam p = new ListagemProdutoParam() { CodigoCategoria = codCategoria };
                responseEnt = srv.ListarProduto(PlataformaVendaProdutos.Mobile, p);
            } else if (!string.IsNullOrEmpty(query)) {
                PesquisaProdutoParam p = new PesquisaProdutoParam() {
                    Plataforma = PlataformaVendaProdutos.Mobile,
                    Conteudo = query
                };
                responseEnt = srv.PesquisarProdutos(p);
            } else {
                ListagemProdutoParam p = new ListagemProdutoParam();
                responseEnt = srv.ListarProduto(PlataformaVendaProdutos.Mobile, p);
            }

            // Runs before Model is read, so a failed listing throws here instead of being shown as
            // an empty list.
            responseEnt.ThrowWhenFalse();

            // A null Model leaves the empty list set at the start, so the caller gets zero
            // products rather than a null.
            if (responseEnt.Model != null) {
                result = responseEnt.Model.Select(p => new ProdutoPartialViewModel() {
                    CodigoCategoria = p.CodigoCategoria,
                    CodigoProduto = p.Codigo,
                    EstoqueControlado = p.ControleEstoque,
                    NomeCategoria = p.Categoria,
                    NomeProduto = p.NomeExtendido,
                    Personalizavel = p.Personalizavel,
                    PorKgOuLt = p.PorKgOuLt,
                    PrecoCusto = p.PrecoCusto,
                    PrecoVenda = p.PrecoVenda,
                    QtdEstoque = p.QtdEstoque,
                    HasWizard = p.PossuiWizard,
                    IsCombo = p.Tipo == ProdutoTipos.Combo
                });
            }

            return new ListResponse<ProdutoPartialViewModel>(result);
        }

        /// <summary>
        /// Asks the sales hub for the item structures of one order and copies them into a new list,
        /// so the response does not share the service's collection.
        /// </summary>
        public ListResponse<ItemEstruturaModel> ListarEstrutura(int codPedido) {
            ListResponse<ItemEstruturaModel> response;

            List<ItemEstruturaModel> estruturas = new List<ItemEstruturaModel>();
            try {
                var responseEst = AppFacade.CriarServiceFactory().CriarVendaHubService().ListarEstrutura(codPedido);
                responseEst.ThrowWhenFalse();

                foreach (var est in responseEst.Model) {
                    estruturas.Add(est);
                }
                response = new ListResponse<ItemEstruturaModel>(estruturas);
            } catch (Exception ex) {
                // Errors are logged and returned inside the response, so the caller must check it
                // instead of catching.
                if (AppFacade.Logger != null) AppFacade.Logger.WriteException(ex);
                response = new ListResponse<ItemEstruturaModel>(ex);
            }

            return response;
        }

        /// <summary>
        /// Builds the combo picker for one product detail. The detail is read first because its
        /// Codigo, not codProduto, is the key for the combo slots.
        /// </summary>
        public SingleResponse<AddComboViewModel> CriarComboViewModel(int codProduto) {
            SingleResponse<AddComboViewModel> result;
            try {
                var srv = AppFacade.CriarServiceFactory().CriarProdutoInfoService();
                var responseProd = srv.ObterProdutoDetalhe(codProduto);
                responseProd.ThrowWhenFalse();
                var dtoEnt = responseProd.Model;

                var responseItens = srv.ListarComboItemEstrutura(dtoEnt.Codigo);
                responseItens.ThrowWhenFalse();

                // A product with no combo slots is rejected with the NaoCombo message, which the
                // catch below returns as a failed response.
                if (!responseItens.Model.Any())
                    throw new RuleValidationException(global::Consumer.Resources.Mobile.Comanda.Controllers.PedidoControllerRes.NaoCombo);


                AddComboViewModel comboModel = new AddComboViewModel() {
                    CodigoProdutoDetalhe = dtoEnt.Codigo,
                    CodigoProduto = dtoEnt.CodigoProduto,
                    NomeProdutoExtendido = dtoEnt.NomeExtendido,
                    CodigoEtiqueta = dtoEnt.CodigoCategoria
                };
                // Slots are ordered by their combo-item code and the options inside each slot by
                // description, so the screen order is stable between calls.
                comboModel.ComboItens = responseItens.Model.OrderBy(r => r.ComboItem.CodigoComboItem).Select(r => new ComboItemViewModel() {
                    Codigo = r.ComboItem.CodigoComboItem,
                    Nome = r.ComboItem.NomeComboItem,
                    Obrigatorio = r.ComboItem.Obrigatorio,
                    TodasOpcoes = r.ComboItemOpcoes.Select(op => new ComboItemOpcaoSelecionada() {
                        Produto = new ProdutoViewModel() {
                            Codigo = op.CodigoProdutoDetalhe,
                            Descricao = op.NomeProdutoDetalhe,
                            Qtd = op.Quantidade,
                            Valor = op.PrecoNoCombo
                        }
                    }).OrderBy(d => d.Produto.Descricao).ToList()
                }).ToList();

                // A slot with exactly one option is pre-selected, because the user has no choice
                // to make there. Slots with two or more options stay unselected.
                foreach (var item in comboModel.ComboItens) {
                    if (item.TodasOpcoes.Count == 1) {
                        item.OpcaoSelecionada = item.TodasOpcoes.FirstOrDefault();
                    }
                }

                result = new SingleResponse<AddComboViewModel>(comboModel);
            } catch (Exception ex) {
                AppFacade.Logger?.WriteException(ex);
                result = new SingleResponse<AddComboViewModel>(ex);
            }

            return result;
        }

        /// <summary>
        /// Gathers three independent lists for the size screen: the product's sizes, the parts
        /// (flavours) of its personalised product, and the observations of its category.
        /// </summary>
        public SingleResponse<ItemPedidoTamanhoViewModels> CriarProdutoTamanhoViewModel(int codProduto) {
            SingleResponse<ItemPedidoTamanhoViewModels> result;
            try {
                var txServices = AppFacade.CriarServiceFactory();
                var service = txServices.CriarProdutoInfoService();
                var srvpp = txServices.CriarProdutoPersonalizadoService();

                SingleResponse<ProdutoVendaViewModel> responseProd = service.Selecionar(codProduto);
                responseProd.ThrowWhenFalse();
                ProdutoVendaViewModel dtoEnt = responseProd.Model;

                PesquisaProdutoTamanhoParam p = new PesquisaProdutoTamanhoParam(PlataformaVendaProdutos.Mobile);


                #region Tamanho

                var porTamanhoResponse = service.ListarDetalheTamanhoPorProduto(codProduto, p);
                porTamanhoResponse.ThrowWhenFalse();

                var responseTam = porTamanhoResponse.Model.FirstOrDefault();

                List<ProdutoTamanhoViewModel> vmTamanhos = new List<ProdutoTamanhoViewModel>();
                // One VerificarPerguntasAtivas call per size decides whether that size opens the
                // question wizard, so a product with four sizes costs four extra service calls.
                foreach (var detalhe in porTamanhoResponse.Model) {
                    ProdutoTamanhoViewModel vmTamanho = new ProdutoTamanhoViewModel() {
                        Codigo = detalhe.CodigoProdutoDetalhe,
                        Valor = detalhe.PrecoVenda,
                        CodigoTamanho = detalhe.CodigoTamanho,
                        Descricao = detalhe.DescricaoTamanho,
                        Sigla = detalhe.SiglaTamanho,
                        QtdMaximaPartes = detalhe.QtdMaximaPartes,
                    };
                    var validarWizard = service.VerificarPerguntasAtivas(detalhe.CodigoProdutoDetalhe);
                    validarWizard.ThrowWhenFalse();

                    vmTamanho.HasWizard = validarWizard.Model;

                    vmTamanhos.Add(vmTamanho);
                }

                #endregion

                #region Partes

                // Assumes the product has a personalised counterpart. Its Codigo keys the parts
                // listing, and a null Model would throw and end up in the catch.
                var resultPP = srvpp.SelecionarPorProduto(codProduto);
                resultPP.ThrowWhenFalse();
                var produtoPersonalizado = resultPP.Model;

                p = new PesquisaProdutoTamanhoParam(PlataformaVendaProdutos.Mobile);
                var porTamanhoResponse2 = service.ListarDetalheTamanhoPorProdutoPersonalizado(produtoPersonalizado.Codigo, p);
                porTamanhoResponse2.ThrowWhenFalse();

                // Parts are sorted by name for display. Unlike the sizes above they carry no
                // HasWizard or QtdMaximaPartes.
                var partes = porTamanhoResponse2.Model.Select(c => new ProdutoTamanhoViewModel() {
                    Codigo = c.CodigoProdutoDetalhe,
                    Descricao = c.NomeProduto,
                    Valor = c.PrecoVenda,
                    CodigoTamanho = c.CodigoTamanho,
                    Sigla = c.SiglaTamanho,
                }).OrderBy(r => r.Descricao).ToList();

                #endregion

                #region Observacao

                // Observations are looked up by the product's category, not by the product itself.
                var resultObs = service.ListarObservacao(dtoEnt.CodigoCategoria);
                resultObs.ThrowWhenFalse();

                #endregion
                result = new SingleResponse<ItemPedidoTamanhoViewModels>(new ItemPedidoTamanhoViewModels() {
                    CodigoProduto = dtoEnt.Codigo,
                    NomeProduto = dtoEnt.Nome,
                    CodigoEtiqueta = dtoEnt.CodigoCategoria,
                    TodosTamanhos = vmTamanhos,
                    TodasObservacoes = resultObs.Model.ToList(),
                    TodasPartes = partes
                });

            } catch (Exception ex) {
                AppFacade.Logger?.WriteException(ex);
                result = new SingleResponse<ItemPedidoTamanhoViewModels>(ex);
            }

            return result;
        }

        /// <summary>
        /// Builds the question wizard for one product detail. With codTamanho the detail is found
        /// by product and size; without it, codProduto is treated as the detail code.
        /// </summary>
        public SingleResponse<ProdutoDetalheViewModel> CriarWizardViewModel(int codProduto, int? codTamanho) {
            SingleResponse<ProdutoDetalheViewModel> result;
            try {
                var txServices = AppFacade.CriarServiceFactory();
                var prodsrv = txServices.CriarProdutoInfoService();
                var pergsrv = txServices.CriarPerguntaService();

                SingleResponse<ProdutoDetalheVendaViewModel> responseProd;

                if (codTamanho != null)
                    responseProd = prodsrv.SelecionarDetalhe(codProduto, codTamanho.Value);
                else
                    responseProd = prodsrv.ObterProdutoDetalhe(codProduto);

                responseProd.ThrowWhenFalse();

                ProdutoDetalheVendaViewModel dtoEnt = responseProd.Model;

                // Kept separate from ThrowWhenFalse so that a successful lookup that finds nothing
                // gives a readable message instead of a null reference.
                if (dtoEnt == null)
                    throw new RuleValidationException("Produto não encontrado.");

                var responsePerguntas = pergsrv.SelecionarCodigoPerguntas(dtoEnt.Codigo);
                responsePerguntas.ThrowWhenFalse();
                IEnumerable<int> codperguntas = responsePerguntas.Model;
                // A product with no questions has no wizard to show, so it is rejected with the
                // SemWizard message.
                if (!codperguntas.Any())
                    throw new RuleValidationException(global::Consumer.Resources.Mobile.Comanda.Controllers.WizardControllerRes.SemWizard);

                // The photo is expected at "<Codigo>.jpg" in the mobile photo folder; when the
                // file is missing, the default product photo is used.
                string urlFoto = Path.Combine(PathHelper.CaminhoFotosMobile, $"{dtoEnt.Codigo}.jpg");
                if (!File.Exists(urlFoto)) {
                    urlFoto = PathHelper.FotoPadraoProduto;
                }

                ProdutoDetalheViewModel result2 = new ProdutoDetalheViewModel() {
                    CodigoProdutoDetalhe = dtoEnt.Codigo,
                    CodigoProduto = dtoEnt.CodigoProduto,
                    Nome = dtoEnt.NomeExtendidoTamanho,
                    UrlImage = urlFoto
                };

                // Only personalised products get parts. Their size record gives both the
                // personalised product to list parts from and QtdMaximaPartes. CodigoTamanho.Value
                // throws if such a detail has no size.
                if (dtoEnt.Tipo == ProdutoTipos.Personalizado) {
                    var responseProdTam = prodsrv.SelecionarTamanho(dtoEnt.CodigoTamanho.Value);
                    responseProdTam.ThrowWhenFalse();

                    var dtoProdTam = responseProdTam.Model;

                    var p = new PesquisaProdutoTamanhoParam(PlataformaVendaProdutos.Mobile);
                    p.CodigoTamanho = dtoProdTam.Codigo;
                    var responseProdTamPers = prodsrv.ListarDetalheTamanhoPorProdutoPersonalizado(dtoProdTam.CodigoProdutoPersonalizado, p);
                    responseProdTamPers.ThrowWhenFalse();

                    result2.TodasPartes = responseProdTamPers.Model.Select(c => new ProdutoTamanhoViewModel() {
                        Codigo = c.CodigoProdutoDetalhe,
                        Descricao = c.NomeProduto,
                        Valor = c.PrecoVenda,
                        CodigoTamanho = c.CodigoTamanho,
                        Sigla = c.SiglaTamanho,
                    }).ToList();
                    // Each part's category is fetched one at a time because the parts listing does
                    // not return it. It is needed later to collect the observations of every
                    // category.
                    foreach (var parte in result2.TodasPartes) {
                        var responseParte = prodsrv.SelecionarDetalhe(parte.Codigo);
                        responseParte.ThrowWhenFalse();
                        parte.CodigoCategoria = responseParte.Model.CodigoCategoria;
                    }
                    result2.QtdMaximaPartes = dtoProdTam.QtdMaximaPartes;
                }

                result2.Perguntas = new List<WizardPerguntaViewModel>();
                // Questions are added in the order their codes are returned, and each one is
                // filled with its options before it is judged open or closed.
                foreach (int codpergunta in codperguntas) {
                    var responsePergunta = pergsrv.SelecionarPerguntaParaVenda(codpergunta);
                    responsePergunta.ThrowWhenFalse();
                    PerguntaModel dtoPergunta = responsePergunta.Model;

                    var pergunta = new WizardPerguntaViewModel() {
                        CodigoPergunta = dtoPergunta.Codigo,
                        Descricao = dtoPergunta.Descricao,
                        Instrucao = dtoPergunta.Instrucoes,
                        QtdRespostaMin = (short)dtoPergunta.QtdRespostasMin,
                        QtdRespostaMax = (short)dtoPergunta.QtdRespostasMax,
                        QtdItensMin = dtoPergunta.QtdItensMin,
                        QtdItensMax = dtoPergunta.QtdItensMax,
                        TipoResposta = dtoPergunta.TipoResposta,
                    };
                    //https://stackoverflow.com/a/26252979
                    pergunta.ColorHex = $"#{System.Drawing.Color.FromName(dtoPergunta.Cor).ToArgb():x6}".Substring(3);

                    result2.Perguntas.Add(pergunta);

                    var responseOpcoes = pergsrv.ListarOpcoes(dtoPergunta.Codigo, dtoPergunta.TipoResposta);
                    responseOpcoes.ThrowWhenFalse();

                    pergunta.Opcoes = new List<WizardOpcaoViewModel>();
                    foreach (var dtoOpcao in responseOpcoes.Model) {
                        var opcao = new WizardOpcaoViewModel() {
                            CodigoOpcao = dtoOpcao.Codigo,
                            CodigoProdutoDetalhe = dtoOpcao.CodigoProdutoDetalhe,
                            Descricao = dtoOpcao.RespostaDescricao,
                            DescricaoCupom = dtoOpcao.ObservacaoCupom,
                            PrecoFormatado = dtoOpcao.PrecoDescricao,
                            PrecoVenda = dtoOpcao.PrecoVenda,
                            QtdItensMin = dtoOpcao.QtdMin,
                            QtdItensMax = dtoOpcao.QtdMax,

                            PrecoVendaProduto = dtoOpcao.PrecoVendaProduto
                        };

                        pergunta.Opcoes.Add(opcao);
                    }

                    // Needs the options already added above, since the closed check looks at the
                    // filled-in question.
                    pergunta.Fechada = VerificarPerguntaFechada(pergunta, pergsrv);
                }

                #region Observacao

                IEnumerable<int> codigosCategoria;
                // Gathers the distinct part categories plus the product's own. For part categories
                // [4, 4, 7] and product category 4 the list is [4, 7, 4], and Distinct sends [4,
                // 7].
                if (result2.TodasPartes != null) {
                    codigosCategoria = result2.TodasPartes.Select(p => p.CodigoCategoria).Distinct().ToList();
                } else {
                    codigosCategoria = new List<int>();
                }

                ((List<int>)codigosCategoria).Add(dtoEnt.CodigoCategoria);
                // The cast above works only because both branches create a List<int>; a different
                // collection type there would fail at run time.
                int[] codigos = codigosCategoria.Distinct().ToArray();

                var resultObs = prodsrv.ListarObservacaoCategorias(codigos);
                resultObs.ThrowWhenFalse();

                result2.TodasObservacoes = resultObs.Model.ToList();

                #endregion

                result = new SingleResponse<ProdutoDetalheViewModel>(result2);
            } catch (Exception ex) {
                AppFacade.Logger?.WriteException(ex);
                result = new SingleResponse<ProdutoDetalheViewModel>(ex);
            }

            return result;

        }

        /// <summary>
        /// A question is closed only when it meets the view model's own rules and also has no
        /// unavailable option. If some option is unavailable, the screen shows that no option
        /// exists instead of treating the question as closed.
        /// </summary>
        private static bool VerificarPerguntaFechada(WizardPerguntaViewModel pergunta, IPerguntaService srvpergunta) {
            //verifica se atende as 3 primeiras regras
            if (!pergunta.AtendeRegrasPerguntaFechada())
                return false;

            var indispResponse = srvpergunta.PossuiOpcaoIndisponivel(pergunta.CodigoPergunta);
            indispResponse.ThrowWhenFalse();

            //se possuir opcao indisponivel, eh exibida a mensagem de nao existir opcao; senao, atende as regras para ser considerada fechada/sem opcoes
            return !indispResponse.Model;

        }

        public ListResponse<ProdutoViewModel> SelecionarComplementosTamanhoFracionado(int[] codProdutoDetalheLista) {
            try {
                var service = AppFacade.CriarServiceFactory().CriarProdutoHubService();
                var responseComplementos = service.ListarComplementosCompartilhadosPorProdutosDetalheVenda(codProdutoDetalheLista, PlataformaVendaProdutos.Todos);
                responseComplementos.ThrowWhenFalse();

                return new ListResponse<ProdutoViewModel>(responseComplementos.Model.Select(c => new ProdutoViewModel {
                    Codigo = c.CodigoProdutoDetalhe,
                    CodigoCategoria = c.CodigoCategoriaProduto,
                    Descricao = c.NomeProduto,
                    Valor = c.Valor,
                }).ToList());
            } catch (Exception ex) {
                AppFacade.Logger?.WriteException(ex);
                return new ListResponse<ProdutoViewModel>(ex);
            }
        }

        /// <summary>
        /// Only the first detail code is used for observations. An empty array makes FirstOrDefault
        /// pass 0 to the service.
        /// </summary>
        public SingleResponse<ObservacaoViewModel> SelecionarObservacoesTamanhoFracionado(int[] codProdutoDetalheLista) {
            SingleResponse<ObservacaoViewModel> result;
            try {
                var produtoInfo = AppFacade.CriarServiceFactory().CriarProdutoInfoService();
                var codigoDetalhe = codProdutoDetalheLista.FirstOrDefault();
                var responseObs = produtoInfo.ListarObservacaoProduto(codigoDetalhe);
                responseObs.ThrowWhenFalse();

                result = new SingleResponse<ObservacaoViewModel>(new ObservacaoViewModel() {
                    TodasObservacoes = responseObs.Model
                });
            } catch (Exception ex) {
                AppFacade.Logger?.WriteException(ex);
                result = new SingleResponse<ObservacaoViewModel>(ex);
            }
            return result;
        }

        /// <summary>
        /// Changes one entry of the caller's list by qtde, which is positive to add and negative to
        /// take away. With no codigo, a new structure is created from codigoProduto and appended,
        /// and origem must then have a value.
        /// </summary>
        public SingleResponse<Sequence32<ItemEstruturaModel>> AumentarOuDiminuir(ListaEstrutura lista, decimal qtde, int? codigo, int? codigoProduto, PedidoOrigens? origem) {
            SingleResponse<Sequence32<ItemEstruturaModel>> result;
            ListActionTypes action = ListActionTypes.None;
            try {
                var txServices = AppFacade.CriarServiceFactory();
                var srv = txServices.CriarVendaHubService();
                var prodsrv = txServices.CriarProdutoInfoService();

                if (codigo == null) {
                    var itemParam = new CriarEstruturaItemParam() {
                        CodigoProduto = codigoProduto,
                        Quantidade = qtde,
                        CalcularTotais = true,
                        Origem = origem.Value
                    };
                    var response = srv.CriarNovaEstrutura(itemParam);
                    response.ThrowWhenFalse();
                    var dto = response.Model;
                    // Add returns the key of the new entry, which is used at once to return that
                    // entry with its sequence data.
                    var placeholder = lista.Add(dto);
                    result = new SingleResponse<Sequence32<ItemEstruturaModel>>(lista.Find(placeholder));
                    return result;
                }

                Sequence32<ItemEstruturaModel> seqItem = lista.Find(codigo.Value);
                // Chooses the action. For an IsNew entry, a positive qtde adds in place (Clone)
                // for Normal and Combo items, other item types get a separate Add entry, and zero
                // or less subtracts in place. For other entries, a positive qtde appends an Add
                // entry, and a negative one appends a Remove entry only while its size is below
                // the current quantity; otherwise the entry is cleared.
                if (seqItem.IsNew) {
                    if (qtde > 0) {
                        if (seqItem.Content.Principal.Item.TipoItem == PedidoItemTipos.Normal || seqItem.Content.Principal.Item.TipoItem == PedidoItemTipos.Combo) {
                            action = ListActionTypes.Clone;
                        } else {
                            action = ListActionTypes.Add;
                        }
                    } else {
                        action = ListActionTypes.Subtract;
                    }
                } else if (qtde > 0) {
                    action = ListActionTypes.Add;
                } else {
                    // Saved quantity 3: qtde -1 gives 1 < 3, so Remove; qtde -3 or -5 gives Clear.
                    if (Math.Abs(qtde) < seqItem.Content.Principal.Item.Quantidade) {
                        action = ListActionTypes.Remove;
                    } else {
                        action = ListActionTypes.Clear;
                    }
                }

                // Add and Remove never touch the saved entry. A clone carrying only the change
                // (for example -1) is priced and appended as its own entry.
                if (action == ListActionTypes.Add || action == ListActionTypes.Remove) {
                    var modelHeaderClone = seqItem.Content.Clone();
                    modelHeaderClone.Principal.Item.Quantidade = qtde;

                    var responseItem = srv.CalcularValorEstrutura(modelHeaderClone);
                    responseItem.ThrowWhenFalse();

                    lista.Add(responseItem.Model);
                } else if (action == ListActionTypes.Clone || action == ListActionTypes.Subtract) {
                    // Clone and Subtract change the entry itself: quantity 2 with qtde -2 becomes
                    // 0, is held at 0 and turned into Clear. It is still priced before the Clear
                    // step below.
                    seqItem.Content.Principal.Item.Quantidade = seqItem.Content.Principal.Item.Quantidade + qtde;
                    if (seqItem.Content.Principal.Item.Quantidade <= 0) {
                        seqItem.Content.Principal.Item.Quantidade = 0;
                        action = ListActionTypes.Clear;
                    }

                    var responseItem = srv.CalcularValorEstrutura(seqItem.Content);
                    responseItem.ThrowWhenFalse();

                    seqItem.Content = responseItem.Model;
                }

                // Only Clear reaches this point. For Remove, the saved entry it started from keeps
                // its quantity, and only its delta entry is appended.
                if (action == ListActionTypes.Clear) {
                    // The entry is kept and flagged Removed so a later save can undo it. Only an
                    // item never stored (Codigo 0) is also dropped from the list, since it has
                    // nothing to undo.
                    seqItem.Removed = true;
                    // Se nao foi feito nenhum POST no banco ainda
                    if (seqItem.Content.Principal.Item.Codigo == 0) {
                        lista.Remove(codigo.Value);
                    }
                    seqItem.Content.Principal.Item.Quantidade = 0;
                }

                result = new SingleResponse<Sequence32<ItemEstruturaModel>>(seqItem);
            } catch (Exception ex) {
                AppFacade.Logger?.WriteException(ex);
                result = new SingleResponse<Sequence32<ItemEstruturaModel>>(ex);
            }
            return result;
        }

        /// <summary>
        /// Deletes the entry with that key from the caller's list. If that throws, the error is
        /// logged and null is returned, so callers must check for null as well as for failure.
        /// </summary>
        public IExecutionResponse Remover(ListaEstrutura lista, int codigo) {
            IExecutionResponse result = null;
            try {
                var txServices = AppFacade.CriarServiceFactory();
                var srv = txServices.CriarVendaHubService();
                var prodsrv = txServices.CriarProdutoInfoService();

                lista.Remove(codigo);
                result = new ExecutionResponse();
            } catch (Exception ex) {
                AppFacade.Logger?.WriteException(ex);
            }
            return result;
        }

        /// <summary>
        /// Builds a combo from the user's choices: a main item with quantity 0, one child for each
        /// slot's chosen option, then a pricing pass over the whole structure.
        /// </summary>
        public SingleResponse<ItemEstruturaModel> CriarEstruturaCombo(AddComboViewModel model, int codColaborador) {
            SingleResponse<ItemEstruturaModel> result;
            List<ComboItemInfo> comboItens = new List<ComboItemInfo>();
            try {
                var txServices = AppFacade.CriarServiceFactory();
                var srv = txServices.CriarVendaHubService();
                var prodsrv = txServices.CriarProdutoInfoService();

                var itemParam = new CriarItemParam() {
                    CodigoProdutoDetalhe = model.CodigoProdutoDetalhe,
                    Nome = model.NomeProdutoExtendido,
                    Tipo = PedidoItemTipos.ProdutoPrincipal,
                    Origem = PedidoOrigens.Mobile,
                    Quantidade = 0,
                    CodigoColaborador = codColaborador
                };

                var responsePrincipal = srv.CriarItem(itemParam);
                responsePrincipal.ThrowWhenFalse();

                var itemEstrutura = new ItemEstruturaModel(new ItemGrupoModel(responsePrincipal.Model));

                foreach (var itemModel in model.ComboItens) {
                    // Reads OpcaoSelecionada of every slot, including optional ones, so each slot
                    // needs a selection here; a missing one throws and becomes a failed response.
                    var complementoBD = prodsrv.SelecionarComboItemInfo(itemModel.Codigo, itemModel.OpcaoSelecionada.Produto.Codigo);
                    complementoBD.ThrowWhenFalse();

                    comboItens.Add(complementoBD.Model);
                }

                //Criacao dos filhos
                var responseFilhos = srv.CriarFilhosCombo(comboItens);
                responseFilhos.ThrowWhenFalse();

                foreach (var filho in responseFilhos.Model) {
                    itemEstrutura.Filhos.Add(filho);
                }

                var calculoResponse = srv.CalcularValorEstrutura(itemEstrutura);
                calculoResponse.ThrowWhenFalse();

                // The pricing response is returned as it is, so its Model is the priced structure.
                result = calculoResponse;

            } catch (Exception ex) {
                AppFacade.Logger?.WriteException(ex);
                result = new SingleResponse<ItemEstruturaModel>(ex);
            }
            return result;

        }

        /// <summary>
        /// Builds a sized item, optionally split into parts (flavours), then adds complements and
        /// observations and prices the result.
        /// </summary>
        public SingleResponse<ItemEstruturaModel> CriarEstruturaTamanho(ItemPedidoTamanhoViewModels model, int codColaborador) {
            SingleResponse<ItemEstruturaModel> result;
            try {
                var tsrv = AppFacade.CriarServiceFactory();
                var srv = tsrv.CriarVendaHubService();
                var prodsrv = tsrv.CriarProdutoInfoService();

                int[] selecionadosPartes = new int[0];
                ProdutoViewModel[] selecionadosComplementos = new ProdutoViewModel[0];

                var resPrincipal = prodsrv.SelecionarDetalhe(model.CodigoProduto, model.Tamanho);
                resPrincipal.ThrowWhenFalse();
                var produtoTamanhoDetalhePrincipal = resPrincipal.Model;

                CriacaoEstruturaTamanhoParam p = new CriacaoEstruturaTamanhoParam() {
                    SaborPrincipal = produtoTamanhoDetalhePrincipal,
                    SaboresSelecionados = new List<IProdutoDetalheVendaInfo>(),
                    CodigoColaborador = codColaborador,
                    Origem = PedidoOrigens.Mobile
                };

                if (model.SelectedPartes != null) {
                    // Zero codes are empty part slots and are dropped before counting. With
                    // QuantidadeMaximaPartes 2, the input [5, 0, 9, 12] leaves three parts and is
                    // rejected.
                    selecionadosPartes = model.SelectedPartes.Where(r => r > 0).ToArray();
                    if (produtoTamanhoDetalhePrincipal.QuantidadeMaximaPartes < selecionadosPartes.Length) {
                        throw new RuleValidationException(string.Format(global::Consumer.Resources.Mobile.Comanda.Controllers.PedidoControllerRes.QtdePartesMax, selecionadosPartes.Length + 1, produtoTamanhoDetalhePrincipal.QuantidadeMaximaPartes));
                    }
                }

                foreach (int codItemSecundario in selecionadosPartes) {    

                    var resSecundario = prodsrv.SelecionarDetalhe(codItemSecundario);
                    resSecundario.ThrowWhenFalse();
                    var produtoTamanhoDetalheSecundario = resSecundario.Model;

                    // Every part must have the main detail's size; mixing sizes is rejected with
                    // the ParteDiferente message before anything is built.
                    if (produtoTamanhoDetalhePrincipal.CodigoTamanho != produtoTamanhoDetalheSecundario.CodigoTamanho) {
                        throw new RuleValidationException(string.Format(global::Consumer.Resources.Mobile.Comanda.Controllers.PedidoControllerRes.ParteDiferente, produtoTamanhoDetalheSecundario.NomeExtendido, produtoTamanhoDetalhePrincipal.NomeExtendido));
                    }

                    p.SaboresSelecionados.Add(produtoTamanhoDetalheSecundario);
                }

                // The structure is built only after all parts are checked, so a rejected part
                // creates nothing.
                var resEst = srv.CriarEstruturaTamanho(null, p);
                resEst.ThrowWhenFalse();
                ItemEstruturaModel estrutura = resEst.Model;


                if (model.SelectedComplementos != null) {
                    // Complements with quantity 0 or less are treated as not chosen and are
                    // skipped.
                    selecionadosComplementos = model.SelectedComplementos.Where(r => r.Qtd > 0).ToArray();
                }

                foreach (var complemento in selecionadosComplementos) {
                    CriarItemParam param = new CriarItemParam() {
                        Tipo = PedidoItemTipos.ComplementoPedido,
                        Origem = PedidoOrigens.Mobile,
                        CodigoProdutoDetalhe = complemento.Codigo,
                        Quantidade = complemento.Qtd,
                        CodigoColaborador = codColaborador
                    };

                    var response = srv.CriarItem(param);
                    response.ThrowWhenFalse();
                    var model2 = response.Model;

                    estrutura.Principal.Complementos.Add(model2);
                }

                estrutura.Principal.Item.Observacao.Livre = model.ObservacoesAdicionais;

                // Observations are replaced, never merged. With nothing selected the item ends
                // with an empty list, not a null one.
                estrutura.Principal.Item.Observacao.Lista = new List<ItemExibicaoInt32>();

                int[] selecionadosObs = model.SelectedObservacoes;

                if (selecionadosObs != null && selecionadosObs.Any()) {
                    var responseObs = prodsrv.ListarObservacao(new PesquisaObservacaoParam() {
                        CodigosSelecionados = model.SelectedObservacoes.ToList(),
                    });
                    responseObs.ThrowWhenFalse();
                    estrutura.Principal.Item.Observacao.Lista = responseObs.Model.ToList();
                }

                // Priced last, so the total includes the parts, complements and observations set
                // above.
                var responseEst = srv.CalcularValorEstrutura(estrutura);
                responseEst.ThrowWhenFalse();

                result = responseEst;
            } catch (Exception ex) {
                AppFacade.Logger?.WriteException(ex);
                result = new SingleResponse<ItemEstruturaModel>(ex);
            }
            return result;
        }

        /// <summary>
        /// Turns the wizard answers into item structures. Parts and answers are checked and
        /// collected first, the wizard service then builds and formats the choices, and each
        /// resulting structure is priced. Unlike most methods here, errors are returned without
        /// being logged.
        /// </summary>
        public ListResponse<ItemEstruturaModel> CriarEstruturasWizard(ProdutoDetalheViewModel model, int codColaborador) {
            ListResponse<ItemEstruturaModel> result;
            List<WizardRespostaEscolhida> wizardRespostas = new List<WizardRespostaEscolhida>();
            List<WizardRespostaEscolhida> wizardRespostasPartes = new List<WizardRespostaEscolhida>();
            try {
                var txservices = AppFacade.CriarServiceFactory();
                var vendaHub = txservices.CriarVendaHubService();
                var pdtisrv = txservices.CriarProdutoInfoService();
                var pergsrv = txservices.CriarPerguntaService();
                var wizardSrv = txservices.CriarWizardService();
                var iPedidoSrv = txservices.CriarItemPedidoService();

                #region Partes

                var responseDetalhePrincipal = pdtisrv.SelecionarDetalhe(model.CodigoProdutoDetalhe);
                responseDetalhePrincipal.ThrowWhenFalse();
                var produtoTamanhoDetalhePrincipal = responseDetalhePrincipal.Model;

                // Each chosen part becomes a Fracionada answer with quantity 0 and its own unit
                // price; zero codes are empty slots and are skipped.
                if (model.SelectedPartes != null) {
                    if (model.SelectedPartes.Any(p => p > 0)) {

                        var resultSaboresSecundarios = new List<WizardRespostaEscolhida>();

                        foreach (int codigoDetalheFracionado in model.SelectedPartes.Where(p => p > 0)) {
                            var sabor = pdtisrv.SelecionarDetalhe(codigoDetalheFracionado);
                            sabor.ThrowWhenFalse();
                            var produtoTamanhoDetalheSecundario = sabor.Model;

                            // Same size rule as CriarEstruturaTamanho: a part of another size
                            // stops the whole build.
                            if (produtoTamanhoDetalhePrincipal.CodigoTamanho != produtoTamanhoDetalheSecundario.CodigoTamanho) {
                                throw new RuleValidationException($"O tamanho da parte selecionada ({produtoTamanhoDetalheSecundario.NomeExtendido}) é diferente da principal ({produtoTamanhoDetalhePrincipal.NomeExtendido}).");
                            }

                            var newValue = new WizardRespostaEscolhida() {
                                TipoResposta = WizardTiposRespostas.Fracionada,
                                CodigoProdutoDetalhe = produtoTamanhoDetalheSecundario.Codigo,
                                Descricao = produtoTamanhoDetalheSecundario.Nome,
                                Quantidade = 0,
                                ValorUnitario = produtoTamanhoDetalheSecundario.PrecoVenda,
                            };

                            resultSaboresSecundarios.Add(newValue);
                        }
                        if (resultSaboresSecundarios.Count > 0) {
                            wizardRespostasPartes.AddRange(resultSaboresSecundarios);
                        }
                    }
                }

                #endregion Partes

                #region Utilizando Services de Wizard
                // A null question list is treated as empty, so a product can be built from its
                // parts alone.
                foreach (var modelPergunta in model.Perguntas ?? new List<WizardPerguntaViewModel>()) {
                    var resultWizardDescriptionsPerguntas = new List<WizardRespostaEscolhida>();
                    var responsePerg = pergsrv.SelecionarPergunta(modelPergunta.CodigoPergunta);
                    responsePerg.ThrowWhenFalse();

                    var pergunta = responsePerg.Model;


                    IList<WizardOpcaoEscolhidaViewModel> opcoesSelecionadas = new List<WizardOpcaoEscolhidaViewModel>();

                    if (modelPergunta.OpcoesEscolhidas != null) {
                        // Keeps real options that have no quantity (single choice) or a positive
                        // one, so a counted option set to 0 counts as not chosen.
                        opcoesSelecionadas = modelPergunta.OpcoesEscolhidas.Where(r => r.CodigoOpcao > 0 && (r.Quantidade == null || r.Quantidade > 0)).ToList();
                    }

                    foreach (var opcao in opcoesSelecionadas) {
                        var responseOpc = pergsrv.SelecionarOpcao(opcao.CodigoOpcao);
                        responseOpc.ThrowWhenFalse();
                        var pergOpc = responseOpc.Model;

                        var responseDescriptionPergunta = new WizardRespostaEscolhida() {
                            TipoResposta = pergunta.TipoResposta,
                            CodigoOpcao = pergOpc.Codigo,
                            CodigoProdutoDetalhe = pergOpc.CodigoProdutoDetalhe,
                            Descricao = pergOpc.RespostaDescricao,
                            ObservacaoCupom = pergOpc.ObservacaoCupom
                        };
                        // Only Fracionada and Multipla answers carry a quantity and price. A
                        // missing quantity counts as 1, and a missing option price counts as 0.
                        if (responseDescriptionPergunta.TipoResposta == WizardTiposRespostas.Fracionada ||
                            responseDescriptionPergunta.TipoResposta == WizardTiposRespostas.Multipla) {
                            responseDescriptionPergunta.Quantidade = opcao.Quantidade ?? 1;
                            responseDescriptionPergunta.ValorUnitario = pergOpc.PrecoVenda.GetValueOrDefault();
                        }

                        resultWizardDescriptionsPerguntas.Add(responseDescriptionPergunta);
                    }

                    // Each question is checked against its own answers before anything is built. A
                    // failed check throws with all of the service's messages joined by "<br />",
                    // prefixed by the question text.
                    var responseParaVenda = pergsrv.ValidarPergunta(pergunta.Codigo, resultWizardDescriptionsPerguntas);
                    responseParaVenda.ThrowWhenFalse();

                    if (responseParaVenda.Model == false)
                        throw new RuleValidationException($"{pergunta.Descricao}: {string.Join("<br />", responseParaVenda.ErrorMessages)}");

                    wizardRespostas.AddRange(resultWizardDescriptionsPerguntas);

                }

                #endregion Utilizando Services de Wizard

                // Question answers and part answers go in as separate lists, keyed by the main
                // detail's Codigo.
                var responseListaRespostas = wizardSrv.CriarListaEscolhas(produtoTamanhoDetalhePrincipal.Codigo, wizardRespostas, wizardRespostasPartes);
                responseListaRespostas.ThrowWhenFalse();

                var formatParam = new FormatacaoRespostaParam() {
                    Escolha = responseListaRespostas.Model,
                    CodigoColaborador = codColaborador,
                    Origem = PedidoOrigens.Mobile,
                    Quantidade = 1,
                };

                var resultListaRespostas = wizardSrv.FormatarRespostasParaInsercao(formatParam);
                resultListaRespostas.ThrowWhenFalse();

                var listaEstruturaModels = new List<ItemEstruturaModel>();

                // Pricing runs in three steps, each taking the previous step's Model: base prices,
                // then the largest size price, then totals. Changing the order changes the final
                // values.
                foreach (ItemEstruturaModel estruturaModel in resultListaRespostas.Model) {
                    var resPreco = iPedidoSrv.AtribuirPrecoEstrutura(estruturaModel, new ValorEstruturaParam());
                    resPreco.ThrowWhenFalse();
                    resPreco = iPedidoSrv.AtribuirMaiorPrecoTamanho(resPreco.Model);
                    resPreco.ThrowWhenFalse();

                    resPreco = vendaHub.CalcularValorEstrutura(resPreco.Model);
                    resPreco.ThrowWhenFalse();
                    listaEstruturaModels.Add(resPreco.Model);
                }

                result = new ListResponse<ItemEstruturaModel>(listaEstruturaModels);
            } catch (Exception ex) {
                result = new ListResponse<ItemEstruturaModel>(ex);
            }
            return result;
        }

        /// <summary>
        /// Builds the edit screen for an existing group. It lists the available complements, puts
        /// the group's chosen ones among them, and adds the observation choices.
        /// </summary>
        public SingleResponse<ItemPedidoViewModels> CriarItemView(ItemGrupoModel grupo, int cod, int? codPai, string origem) {
            try {
                var txServices = AppFacade.CriarServiceFactory();
                var produtoHub = txServices.CriarProdutoHubService();
                var srv = txServices.CriarProdutoInfoService();

                #region Preenchimento dos Complementos

                #region Dependencias

                List<ProdutoViewModel> complementosDependencia = null;

                int codDetalhe = grupo.Item.CodigoProdutoDetalhe;

                var responseProdutoDetalheVendaViewModel = srv.SelecionarDetalhe(codDetalhe);
                responseProdutoDetalheVendaViewModel.ThrowWhenFalse();

                ProdutoDetalheVendaViewModel dtoEnt = responseProdutoDetalheVendaViewModel.Model;

                // A detail that cannot be found is reported with the detail code as the message.
                if (dtoEnt == null)
                    throw new DBKeyNotFoundException($"{codDetalhe}");

                ListResponse<ProdutoDetalheVendaViewModel> responseComplementoAssociado = null;

                // Available complements are listed only when the item has a positive quantity.
                // With 0 the screen offers only what the group already holds.
                if (grupo.Item.Quantidade > 0) {
                    responseComplementoAssociado = srv.ListarComplementos(codDetalhe);
                    responseComplementoAssociado.ThrowWhenFalse();
                }

                if (responseComplementoAssociado != null) {
                    var newResponseComp = responseComplementoAssociado.Model.Select(c => new ProdutoViewModel {
                        Codigo = c.Codigo,
                        Descricao = c.Nome,
                        Valor = c.PrecoVenda
                    });
                    complementosDependencia = newResponseComp.ToList();
                }

                if (complementosDependencia == null) {
                    complementosDependencia = new List<ProdutoViewModel>();
                }

                //Novo array para receber apenas os q estao na variavel grupo

                var selecionados = new List<ProdutoViewModel>();

                // Chosen complements replace the available entry with the same code at the same
                // position, or are appended. Available [A, B, C] with chosen B×2 and D gives [A,
                // B×2, C, D], keeping the list order.
                foreach (var varGrupo in grupo.Complementos) {
                    ProdutoViewModel produtoViewModel = new ProdutoViewModel {
                        Codigo = varGrupo.Content.CodigoProdutoDetalhe,
                        Descricao = varGrupo.Content.NomeProduto,
                        Valor = varGrupo.Content.ValorUnitario.GetValueOrDefault(),
                        Qtd = varGrupo.Content.Quantidade,
                    };

                    selecionados.Add(produtoViewModel);

                    int index = complementosDependencia.FindIndex(r => r.Codigo == produtoViewModel.Codigo);
                    if (index >= 0) {
                        complementosDependencia.RemoveAt(index);
                        complementosDependencia.Insert(index, produtoViewModel);
                    } else {
                        complementosDependencia.Add(produtoViewModel);
                    }
                }

                #endregion

                #region Observacao

                var resultObs = srv.ListarObservacaoProduto(grupo.Item.CodigoProdutoDetalhe);
                resultObs.ThrowWhenFalse();

                #endregion

                ItemPedidoViewModels result2 = new ItemPedidoViewModels() {
                    CodigoItem = cod,
                    CodigoItemPai = codPai,
                    CodigoProdutoDetalhe = grupo.Item.CodigoProdutoDetalhe,
                    NomeExtendido = grupo.Item.NomeProduto,
                    CodigoProdutoTipo = (int)dtoEnt.Tipo,
                    CodigoEtiqueta = dtoEnt.CodigoCategoria,
                    TodasObservacoes = resultObs.Model.ToList(),
                    TodosComplementos = complementosDependencia.ToList()
                };

                // Selected observations are sent as codes (Chave), matching what
                // AjustarComplementoObsGrupo later reads back from SelectedObservacoes.
                result2.SelectedObservacoes = grupo.Item.Observacao.Lista.Select(r => r.Chave).ToArray();

                result2.ObservacoesAdicionais = grupo.Item.Observacao.Livre;

                // When nothing is chosen, SelectedComplementos is left unset rather than set to an
                // empty array.
                if (selecionados.Any()) {
                    result2.SelectedComplementos = selecionados.ToArray();
                }

                result2.Origem = origem;

                #endregion

                return new SingleResponse<ItemPedidoViewModels>(result2);

            } catch (Exception ex) {
                if (AppFacade.Logger != null) AppFacade.Logger.WriteException(ex);
                return new SingleResponse<ItemPedidoViewModels>(ex);
            }
        }

        /// <summary>
        /// Applies the edit screen's observations and complements to a clone of the group, so the
        /// caller's group stays unchanged unless it takes the returned one.
        /// </summary>
        public SingleResponse<ItemGrupoModel> AjustarComplementoObsGrupo(ItemPedidoViewModels model, ItemGrupoModel grupo, int codColaborador) {
            SingleResponse<ItemGrupoModel> result;
            try {
                var txServices = AppFacade.CriarServiceFactory();
                var vendaHub = txServices.CriarVendaHubService();
                var produtoHub = txServices.CriarProdutoHubService();
                var srv = txServices.CriarProdutoInfoService();

                ItemGrupoModel modelResponse = grupo.Clone();

                #region Observacao
                modelResponse.Item.Observacao.Livre = model.ObservacoesAdicionais;
                // The observation list is rebuilt from the selected codes, so removing every
                // selection leaves an empty list.
                modelResponse.Item.Observacao.Lista = new List<ItemExibicaoInt32>();

                int[] selecionados = model.SelectedObservacoes;

                if (selecionados != null && selecionados.Any()) {
                    var responseObs = srv.ListarObservacao(new PesquisaObservacaoParam() {
                        CodigosSelecionados = model.SelectedObservacoes.ToList(),
                    });
                    responseObs.ThrowWhenFalse();
                    modelResponse.Item.Observacao.Lista = responseObs.Model.ToList();
                }

                #endregion

                #region Complemento

                // The old complements are copied first because the group's list is reset just
                // below, and their unit prices are still needed.
                SequenceList32<ItemModel> modelComplementosOriginal = modelResponse.Complementos.Clone();

                modelResponse.Complementos = new SequenceList32<ItemModel>();

                //trecho responsavel por corrigir os INs e DNs gerados em casos onde a observacao distoa do complemento

                List<ProdutoViewModel> selectedComplementos = new List<ProdutoViewModel>();
                if (model.SelectedComplementos != null) {
                    selectedComplementos = model.SelectedComplementos.Where(r => r.Qtd > 0).ToList();
                }
                // Complements are recreated from the screen. Those with quantity 0 or not selected
                // are dropped, and each kept one is created again with its new quantity.
                foreach (var comple in selectedComplementos) {
                    CriarItemParam param = new CriarItemParam() {
                        CodigoColaborador = codColaborador,
                        Tipo = PedidoItemTipos.ComplementoPedido,
                        Origem = PedidoOrigens.Mobile,
                        CodigoProdutoDetalhe = comple.Codigo,
                        Nome = comple.Descricao,
                        Quantidade = comple.Qtd
                    };

                    var resultComplementoOriginal = modelComplementosOriginal.Where(r => r.Content.CodigoProdutoDetalhe == comple.Codigo).Select(r => r.Content).FirstOrDefault();

                    // A complement that was already present keeps its earlier unit price, so
                    // editing quantities does not re-price existing add-ons. New ones get whatever
                    // price CriarItem assigns.
                    if (resultComplementoOriginal != null) {
                        param.ValorUnitario = resultComplementoOriginal.ValorUnitario;
                    }

                    var response = vendaHub.CriarItem(param);
                    response.ThrowWhenFalse();
                    modelResponse.Complementos.Add(response.Model);
                }

                #endregion

                result = new SingleResponse<ItemGrupoModel>(modelResponse);
            } catch (Exception ex) {
                AppFacade.Logger?.WriteException(ex);
                result = new SingleResponse<ItemGrupoModel>(ex);
            }
            return result;
        }

        /// <summary>
        /// Returns the order number to use: an existing order is updated, otherwise a new one is
        /// created.
        /// </summary>
        public SingleResponse<int> AdicionarPedido(PedidoRevisaoViewModel model, InfoAmbienteParam param) {
            SingleResponse<int> result;
            try {
                var txServices = AppFacade.CriarServiceFactory();
                var srv = txServices.CriarVendaHubService();
                var srvContato = txServices.CriarContatoService();

                int codigoPedido;
                if (model.Pedido.Codigo != null) {
                    codigoPedido = model.Pedido.Codigo.Value;

                    var responseDto = srv.Selecionar(codigoPedido);
                    responseDto.ThrowWhenFalse();

                    PedidoDto dtoEnt = responseDto.Model;


                    dtoEnt.QuantidadePessoas = model.Pedido.QuantidadePessoas;
                    dtoEnt.Observacao = model.Pedido.Observacao;
                    dtoEnt.NumeroMesa = model.Pedido.NumeroMesa;
                    // People, observation and table number are always overwritten, but a client
                    // contact is set only when the order has none, so an existing client is never
                    // replaced from here.
                    if (dtoEnt.CodigoContatoCliente == null)
                        dtoEnt.CodigoContatoCliente = model.Pedido.CodigoContatoCliente;

                    // AtualizarValores false saves the header fields without asking the service to
                    // recalculate the order's values.
                    var parm1 = new SalvarPedidoParam() { Pedido = dtoEnt, AtualizarValores = false };
                    srv.Salvar(parm1).ThrowWhenFalse();
                } else {
                    var parm = new NovoPedidoParam() {
                        NumeroMesaComanda = model.Pedido.Numero,
                        Tipo = model.Pedido.TipoEnum,
                        Origem = PedidoOrigens.Mobile,
                        Tag = "M-NV",
                        QtdPessoas = model.Pedido.QuantidadePessoas,
                        Observacao = model.Pedido.Observacao,
                        NumeroMesa = model.Pedido.NumeroMesa,

                        CodigoCliente = model.Pedido.CodigoContatoCliente,
                        PercentualTaxaServico = null,
                        CodigoColaborador = null,
                        MaquinaId = null
                    };

                    parm.CodigoUsuario = param.CodigoUsuario;
                    parm.MaquinaId = param.MaquinaId;
                    // The collaborator is attached to a new order only when the order
                    // configuration enables it; the user and machine are always attached.
                    if (ConfiguracaoFlyweight.GetPedidoConfig(false).AtribuiUsuarioNovoPedido) {
                        parm.CodigoColaborador = param.CodigoColaborador;
                    }

                    var responseNovoPedido = srv.Criar(parm);
                    responseNovoPedido.ThrowWhenFalse();

                    codigoPedido = responseNovoPedido.Model;
                }

                result = new SingleResponse<int>(codigoPedido);
            } catch (ResponseException ex) {
                if (AppFacade.Logger != null) AppFacade.Logger.WriteException(ex);
                result = ex.Response.ToSingleResponse<int>();
            } catch (Exception ex) {
                if (AppFacade.Logger != null) AppFacade.Logger.WriteException(ex);
                result = new SingleResponse<int>(ex);
            }
            return result;
        }

        /// <summary>
        /// Adds one built structure to an order, asking the service to post a notification message
        /// and to apply size pricing. On failure the result is a SingleResponse&lt;int&gt; built
        /// from the exception or from the service's response.
        /// </summary>
        public IExecutionResponse AdicionarItem(int codigoPedido, ItemEstruturaModel item, InfoAmbienteParam param) {

            IExecutionResponse result;
            try {
                var srv = AppFacade.CriarServiceFactory().CriarVendaHubService();

                var param2 = new NovoItemParam() {
                    InserirMensagemNotificacao = true,
                    Origem = PedidoOrigens.Mobile,
                    OrigemOperacao = OrigemOperacao.Mobile,
                    CodigoUsuario = param.CodigoUsuario,
                    CodigoColaborador = param.CodigoColaborador,
                    AtribuiPrecoTamanho = true,
                    AtualizarValores = false,
                };
                srv.AdicionarItem(codigoPedido, param2, item).ThrowWhenFalse();

                result = new ExecutionResponse();
            } catch (ResponseException ex) {
                if (AppFacade.Logger != null) AppFacade.Logger.WriteException(ex);
                result = ex.Response.ToSingleResponse<int>();
            } catch (Exception ex) {
                if (AppFacade.Logger != null) AppFacade.Logger.WriteException(ex);
                result = new SingleResponse<int>(ex);
            }
            return result;
        }


        /// <summary>
        /// Reads the order's tag and sets it to "M-P2" unless it is "M-NV". Orders tagged "M-NV"
        /// keep their tag and no update call is made.
        /// </summary>
        public IExecutionResponse AtribuirTag(int codigoPedido) {
            IExecutionResponse result;

            string tag = null;
            try {
                var tsrv = AppFacade.CriarServiceFactory();
                var srv = tsrv.CriarVendaHubService();

                var response = srv.Selecionar(codigoPedido);
                response.ThrowWhenFalse();

                if (response.Model.Tag != "M-NV") {
                    tag = "M-P2";
                }

                if (tag != null) {
                    srv.AtribuirTag(codigoPedido, tag).ThrowWhenFalse();
                }
                result = new ExecutionResponse();
            } catch (Exception ex) {
                if (AppFacade.Logger != null) AppFacade.Logger.WriteException(ex);
                result = new ExecutionResponse(ex);
            }
            return result;
        }

        /// <summary>
        /// Copies one order item to another order after checking that the target can be edited,
        /// including its delivery and closing checks. The copy always has quantity 1.
        /// </summary>
        public IExecutionResponse CopiarItem(int codItemPedido, int codPedidoDestino, InfoAmbienteParam param) {

            int quantidade = 1;

            IExecutionResponse result;
            try {
                var tsrv = AppFacade.CriarServiceFactory();
                var srv = tsrv.CriarVendaHubService();

                srv.ValidarEdicao(codPedidoDestino, new ValidacaoEdicaoParam() {
                    ValidarDelivery = true,
                    ValidarPedidoEmFechamento = true,
                }).ThrowWhenFalse();

                var param2 = new CopiarItemParam() {
                    CodigoColaborador = param.CodigoColaborador,
                    CodigoUsuario = param.CodigoUsuario,
                    CodigoPedidoDestino = codPedidoDestino,
                    OrigemOperacao = OrigemOperacao.Mobile,
                    Origem = PedidoOrigens.Mobile,
                    NovaQuantidade = quantidade
                };

                srv.CopiarItem(codItemPedido, param2).ThrowWhenFalse();
                result = new ExecutionResponse();
            } catch (Exception ex) {
                WriteException(ex);
                result = new ExecutionResponse(ex);
            }

            // Logged after the try, so only a copy that fully succeeded writes the info line.
            if (result.Success) {
                WriteInfo($"Item {codItemPedido} copiado para pedido {codPedidoDestino} com sucesso.");
            }
            return result;
        }
    }
}
