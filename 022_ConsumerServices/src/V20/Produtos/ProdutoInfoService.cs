/*
 * Resolves a product detail from either a product or a detail code, and reads combo structures: a
 * detail's combo items, their option products, and the products that may be put into a combo. Each
 * method calls a repository on Options.Unit and builds its view models inline or through
 * MapperInfo. It then returns a SingleResponse or ListResponse. A ResponseException is logged and
 * converted into the response, and any other exception is logged and wrapped. The class derives
 * from ServiceUnit and implements IProdutoInfoService, and every part of it uses the same Options,
 * Logger and mappers.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Consumer.Data.Context;
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.Abstractions.Data.V2.Repositories;

namespace Consumer.Services.V20.Produtos
{
    public partial class ProdutoInfoService : ServiceUnit, IProdutoInfoService
    {
        /// <inheritdoc/>
        public SingleResponse<ProdutoDetalheVendaViewModel> ObterProdutoDetalhe(int codigo, OpcoesCodigoProduto opcao)
        {
            try
            {
                PRODUTODETALHE produtoDetalhe = null;

                // With OpcoesCodigoProduto.Produto, the code is a product key and the detail comes
                // from RetornaProdutoDetalhePrincipal. Any other option reads the code as a detail
                // key.
                if (opcao == OpcoesCodigoProduto.Produto)
                {
                    PRODUTOS produto = Options.Unit.Produto.Find(codigo);
                    if (produto == null)
                    {
                        // A missing product or detail gives an empty successful response here.
                        // Selecionar and SelecionarDetalhe instead throw KeyNotFoundException and
                        // return a failed one.
                        return new SingleResponse<ProdutoDetalheVendaViewModel>();
                    }

                    produtoDetalhe = produto.RetornaProdutoDetalhePrincipal();
                }
                else
                {
                    produtoDetalhe = Options.Unit.ProdutoDetalhe.Find(codigo);
                }

                if (produtoDetalhe == null)
                {
                    return new SingleResponse<ProdutoDetalheVendaViewModel>();
                }

                return new SingleResponse<ProdutoDetalheVendaViewModel>(MapperInfo.MapDetalheVenda(produtoDetalhe));
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<ProdutoDetalheVendaViewModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ProdutoDetalheVendaViewModel>(ex);
            }
        }

        /// <inheritdoc/>
        public SingleResponse<ComboItemOpcaoModel> SelecionarComboItemOpcao(int codComboItem, int codProdutoDetalhe)
        {
            try
            {
                // The option is looked up by combo item and detail. When none is found,
                // DBKeyNotFoundException carries both codes, and one of the catches turns it into
                // a failed response.
                var opcao = Options.Unit.ComboItemOpcao.SelecionarOpcaoComboPorItem(codComboItem, codProdutoDetalhe);
                if (opcao == null)
                {
                    throw new Common.Db.DBKeyNotFoundException($"Código não encontrado: {codComboItem} - {codProdutoDetalhe}");
                }

                // CodigoComboItemOpcao takes CODIGOCOMBOITEM, the combo item's code, and
                // NomeProdutoDetalhe takes the detail's NomeExtendido. Selecionado starts false,
                // while SelecionarComboItemInfo sets it true.
                var model = new ComboItemOpcaoModel
                {
                    CodigoComboItemOpcao = opcao.CODIGOCOMBOITEM,
                    CodigoProdutoDetalhe = opcao.CODIGOPRODUTODETALHE,
                    NomeProdutoDetalhe = opcao.PRODUTODETALHE.NomeExtendido,
                    CodigoCategoria = opcao.PRODUTODETALHE.PRODUTOS.CODIGOETIQUETA,
                    Quantidade = opcao.QUANTIDADE,
                    PrecoNoCombo = opcao.PRECONOCOMBO,
                    Selecionado = false
                };

                return new SingleResponse<ComboItemOpcaoModel>(model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<ComboItemOpcaoModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ComboItemOpcaoModel>(ex);
            }
        }

        /// <inheritdoc/>
        public SingleResponse<ComboItemInfo> SelecionarComboItemInfo(int codComboItem, int codProdutoDetalhe)
        {
            try
            {
                var opcao = Options.Unit.ComboItemOpcao.SelecionarOpcaoComboPorItem(codComboItem, codProdutoDetalhe);
                if (opcao == null)
                {
                    throw new Common.Db.DBKeyNotFoundException($"Código não encontrado: {codComboItem} - {codProdutoDetalhe}");
                }

                // Same lookup as SelecionarComboItemOpcao, but the result also carries the item's
                // name and Obrigatorio flag and is marked Selecionado.
                var model = new ComboItemInfo
                {
                    CodigoComboItem = opcao.CODIGOCOMBOITEM,
                    CodigoComboItemOpcao = opcao.CODIGOCOMBOITEM,
                    NomeComboItem = opcao.COMBOITEM.NOME,
                    Obrigatorio = opcao.COMBOITEM.OBRIGATORIO,
                    CodigoProdutoDetalhe = opcao.CODIGOPRODUTODETALHE,
                    NomeProdutoDetalhe = opcao.PRODUTODETALHE.NomeExtendido,
                    CodigoCategoria = opcao.PRODUTODETALHE.PRODUTOS.CODIGOETIQUETA,
                    Quantidade = opcao.QUANTIDADE,
                    PrecoNoCombo = opcao.PRECONOCOMBO,
                    Selecionado = true
                };

                return new SingleResponse<ComboItemInfo>(model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<ComboItemInfo>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ComboItemInfo>(ex);
            }
        }

        /// <inheritdoc/>
        public ListResponse<ComboItemInfo> ListarComboItemInfo(int codProdutoDetalhe)
        {
            try
            {
                // idx numbers combo items in the order their options arrive. codComboItem starts
                // null, so the first option always raises idx to 1.
                int idx = 0;
                int? codComboItem = null;

                var opcoes = Options.Unit.ComboItemOpcao.ListarOpcoesCombo(codProdutoDetalhe);

                List<ComboItemInfo> lista = new List<ComboItemInfo>();

                foreach (var opcao in opcoes)
                {
                    // Numbering relies on options of the same item coming next to each other. For
                    // item codes 7, 7, 9 the labels are "01. " twice then "02. ", each followed by
                    // the item's name. An item that reappears after another item gets a new
                    // number.
                    if (codComboItem != opcao.CODIGOCOMBOITEM)
                    {
                        codComboItem = opcao.CODIGOCOMBOITEM;
                        idx++;
                    }

                    // RotuloComboItem joins idx padded by PreencherComZerosEsquerda(2) with the
                    // item name, so the first item reads "01. " plus its name.
                    var model = new ComboItemInfo
                    {
                        CodigoComboItem = opcao.CODIGOCOMBOITEM,
                        CodigoComboItemOpcao = opcao.CODIGOCOMBOITEM,
                        NomeComboItem = opcao.COMBOITEM.NOME,
                        Obrigatorio = opcao.COMBOITEM.OBRIGATORIO,
                        CodigoProdutoDetalhe = opcao.CODIGOPRODUTODETALHE,
                        NomeProdutoDetalhe = opcao.PRODUTODETALHE.NomeExtendido,
                        CodigoCategoria = opcao.PRODUTODETALHE.PRODUTOS.CODIGOETIQUETA,
                        Quantidade = opcao.QUANTIDADE,
                        PrecoNoCombo = opcao.PRECONOCOMBO,
                        Selecionado = false,
                        RotuloComboItem = string.Concat(idx.ToString().PreencherComZerosEsquerda(2), ". ", opcao.COMBOITEM.NOME)
                    };

                    lista.Add(model);
                }

                return new ListResponse<ComboItemInfo>(lista);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ComboItemInfo>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ComboItemInfo>(ex);
            }
        }

        /// <inheritdoc/>
        public ListResponse<ComboItemEstrutura> ListarComboItemEstrutura(int codProdutoDetalhe)
        {
            List<ComboItemEstrutura> listaCombo = new List<ComboItemEstrutura>();
            ComboItemEstrutura combo;
            ComboItemOpcaoModel itemOpcao;
            // rotuloCombo numbers items from 1 in the order ListarItensCombo returns them; it is
            // incremented just before each label is built.
            int rotuloCombo = 0;
            try
            {
                var items = Options.Unit.ComboItem.ListarItensCombo(codProdutoDetalhe);
                if (!items.Any())
                {
                    // A combo with no items is rejected with RuleValidationException, and its
                    // message reaches the caller through whichever catch handles that type.
                    throw new RuleValidationException("Combo não possui itens configurados para venda.");
                }

                foreach (var item in items)
                {
                    var opcoes = Options.Unit.ComboItemOpcao.ListarOpcoesItem(item.CODIGO);
                    if (!opcoes.Any())
                    {
                        // One item without options fails the whole call, so the caller never
                        // receives a partial structure.
                        throw new RuleValidationException("Não é possível selecionar esse combo pois uma ou mais opções não tem produtos disponíveis para venda.");
                    }

                    // These labels are not zero-padded: the first item becomes "1. " plus its
                    // name, unlike the "01. " form of ListarComboItemInfo.
                    combo = new ComboItemEstrutura
                    {
                        ComboItem = new ComboItemModel
                        {
                            CodigoComboItem = item.CODIGO,
                            NomeComboItem = item.NOME,
                            Obrigatorio = item.OBRIGATORIO,
                            RotuloComboItem = $"{++rotuloCombo}. {item.NOME}"
                        },
                        ComboItemOpcoes = new List<ComboItemOpcaoModel>()
                    };

                    foreach (var op in opcoes)
                    {
                        itemOpcao = new ComboItemOpcaoModel
                        {
                            CodigoComboItemOpcao = op.CODIGOCOMBOITEM,
                            CodigoProdutoDetalhe = op.CODIGOPRODUTODETALHE,
                            NomeProdutoDetalhe = op.PRODUTODETALHE.NomeExtendido,
                            CodigoCategoria = op.PRODUTODETALHE.PRODUTOS.CODIGOETIQUETA,
                            Quantidade = op.QUANTIDADE,
                            PrecoNoCombo = op.PRECONOCOMBO,
                            Selecionado = false
                        };

                        combo.ComboItemOpcoes.Add(itemOpcao);
                    }

                    listaCombo.Add(combo);
                }

                return new ListResponse<ComboItemEstrutura>(listaCombo);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ComboItemEstrutura>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ComboItemEstrutura>(ex);
            }
        }

        /// <inheritdoc/>
        public ListResponse<SelecaoProdutosCombo> ObterProdutosParaCombo()
        {
            try
            {
                // Only product types 1 and 5 are offered, and products whose unit sigla is
                // UnidadesComercializacao.Quilo or Litro are excluded. The detail must not be
                // deleted and neither may its size.
                var tipos = new List<int?>() { 1, 5 };

                var filtros = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<PRODUTODETALHE>();

                filtros.Filter = r => tipos.Contains(r.PRODUTOS.CODIGOPRODUTOTIPO) 
                                      && r.PRODUTOS.UNIDADECOMERCIALIZACAO1.SIGLA != UnidadesComercializacao.Quilo
                                      && r.PRODUTOS.UNIDADECOMERCIALIZACAO1.SIGLA != UnidadesComercializacao.Litro
                                      && r.DATADELETE == null && r.PRODUTOTAMANHO.DATADELETE == null;

                // Sorted by category description, then by product name.
                filtros.Order = r => r.OrderBy(s => s.PRODUTOS.ETIQUETAS.DESCRICAO).ThenBy(s => s.PRODUTOS.NOME);

                var produtos = Options.Unit.ProdutoDetalhe.Select(filtros);

                var lista = new List<SelecaoProdutosCombo>();
                SelecaoProdutosCombo item;

                foreach (var produto in produtos)
                {
                    // PRECOVENDA is copied as PrecoVendaOriginal, and Selecionado starts false for
                    // every entry.
                    item = new SelecaoProdutosCombo
                    {
                        CodigoProdutoDetalhe = produto.CODIGO,
                        Nome = produto.PRODUTOS.NOME,
                        NomeExtendido = produto.NomeExtendido,
                        Categoria = produto.PRODUTOS.ETIQUETAS.DESCRICAO,
                        PrecoVendaOriginal = produto.PRECOVENDA,
                        Selecionado = false
                    };

                    lista.Add(item);
                }

                return new ListResponse<SelecaoProdutosCombo>(lista);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<SelecaoProdutosCombo>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<SelecaoProdutosCombo>(ex);
            }
        }
    }
}
