/*
 * Item creation and item queries for the sales hub, one part of a partial class. Each public
 * method opens its own unit of work with UnitUtils.Create and hands it to services built by
 * Factory or to repositories on options.Unit. Each one logs any exception and turns it into a
 * failed response, then disconnects the unit in finally. CriarItemInternal is the shared item
 * builder: it loads the product detail, fills an ItemModel, and resolves the item type and price.
 * CriarItem, CriarGrupo and CriarNovaEstrutura call it on their open unit. The structure methods
 * chain service calls, and ThrowWhenFalse guards each step so the next step only runs on the
 * previous step's Model.
 */
using System;
using System.Collections.Generic;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Db.Firebird.EF;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.Services.V20.Produtos;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService : HubService, IVendaHubService
    {
        /// <summary>
        /// Prices a structure with promotions applied, then computes its values. A failure from
        /// AtribuirPrecoEstrutura goes through the catch block, but the final
        /// CalcularValorEstrutura response is returned as is, even when it failed.
        /// </summary>
        public SingleResponse<ItemEstruturaModel> CalcularValorEstrutura(ItemEstruturaModel estrutura)
        {
            SingleResponse<ItemEstruturaModel> retorno;
            // These settings go only to AtribuirPrecoEstrutura. IgnorarPromocao false means
            // promotions are applied.
            ValorEstruturaParam param = new()
            {
                IgnorarPromocao = false,
                ManterValorAtual = true
            };

            // The variable is declared outside try so finally can reach it. It stays null if
            // Create throws, which is why Disconnect is called through ?.
            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                IItemPedidoService itemPedidoService = this.Factory.CriarItemPedidoService(options);
                // Pricing must come first, because CalcularValorEstrutura works on the priced
                // model that atribuir.Model returns, not on the caller's estrutura.
                var atribuir = itemPedidoService.AtribuirPrecoEstrutura(estrutura, param);
                atribuir.ThrowWhenFalse();

                retorno = itemPedidoService.CalcularValorEstrutura(atribuir.Model);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                retorno = new SingleResponse<ItemEstruturaModel>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return retorno;
        }

        /// <summary>
        /// The caller owns options and disconnects it. Any exception here, including failed price
        /// lookups, reaches the caller's catch block.
        /// </summary>
        private ItemModel CriarItemInternal(IUnitOptions options, CriarItemParam param)
        {
            var calculoPrecoService = this.Factory.CriarCalculoPrecoService(options);

            // Find works on the detail key. A missing row raises DBKeyNotFoundException, with the
            // key as text.
            PRODUTODETALHE produtoDetalhe = options.Unit.ProdutoDetalhe.Find(param.CodigoProdutoDetalhe);
            if (produtoDetalhe == null)
            {
                throw new Common.Db.DBKeyNotFoundException(param.CodigoProdutoDetalhe.ToString());
            }

            // A null PRECOCUSTO becomes 0, and a null Origem becomes PedidoOrigens.Desktop.
            var item = new ItemModel
            {
                CodigoProdutoDetalhe = produtoDetalhe.CODIGO,
                CodigoProduto = produtoDetalhe.CODIGOPRODUTO,
                NomeProduto = produtoDetalhe.NomeExtendido,
                Quantidade = param.Quantidade,
                PrecoCusto = produtoDetalhe.PRECOCUSTO.GetValueOrDefault(),
                OrigemEnum = param.Origem.GetValueOrDefault(PedidoOrigens.Desktop),
                CodigoColaborador = param.CodigoColaborador,
            };

            // A null or empty Nome keeps the product's extended name.
            if (!String.IsNullOrEmpty(param.Nome))
            {
                item.NomeProduto = param.Nome;
            }

            // An explicit Tipo skips the product-type mapping below. That also keeps any custom
            // Nome, because the size case is what replaces the name.
            if (param.Tipo.HasValue)
            {
                item.TipoItem = param.Tipo.Value;
            }
            else
            {
                // The product's type code picks the item type. A null CODIGOPRODUTOTIPO makes
                // .Value throw, and that reaches the caller's catch.
                switch ((CALVONO.Common.ProdutoTipos)produtoDetalhe.PRODUTOS.CODIGOPRODUTOTIPO.Value)
                {
                    case CALVONO.Common.ProdutoTipos.Combo:
                        item.TipoItem = PedidoItemTipos.COMBO;
                        break;
                    case CALVONO.Common.ProdutoTipos.Complemento:
                        item.TipoItem = PedidoItemTipos.COMPLEMENTO;
                        break;
                    case CALVONO.Common.ProdutoTipos.ProdutoTamanho:
                        item.TipoItem = PedidoItemTipos.TAMANHO;
                        // For size products the name becomes the size-specific extended name,
                        // overwriting any Nome set above.
                        item.NomeProduto = produtoDetalhe.NomeExtendidoTamanho;
                        break;
                    default:
                        item.TipoItem = PedidoItemTipos.Produto;
                        break;
                }
            }

            if (param.Origem.HasValue)
            {
                item.OrigemEnum = param.Origem;
            }

            // An explicit ValorUnitario skips the whole price lookup, so no promotion is applied
            // to the item.
            if (param.ValorUnitario.HasValue)
            {
                item.ValorUnitario = param.ValorUnitario;
            }
            else
            {
                // The price lookup works on the item built so far, with null as its second
                // argument.
                var precoVendaResponse = calculoPrecoService.SelecionarPreco(item, null);
                precoVendaResponse.ThrowWhenFalse();

                var precos = precoVendaResponse.Model;
                item.ValorUnitario = precos.PrecoVenda;

                // param.Valor must not be null on this path. Example: PrecoVenda 10 with
                // promotional price 8 gives ValorUnitario 8, but with IgnorarPromocao it stays 10.
                // The promotion code is applied whenever it is present, even without a promotional
                // price.
                if (!param.Valor.IgnorarPromocao)
                {
                    if (precos.PrecoVendaPromocional.HasValue)
                    {
                        item.ValorUnitario = precos.PrecoVendaPromocional;
                    }

                    if (precos.CodigoPromocao.HasValue)
                    {
                        item.AplicarPromocao(precos.CodigoPromocao.Value);
                    }
                }
            }

            // ValorItem overrides the item value directly and is not derived from ValorUnitario or
            // Quantidade.
            if (param.ValorItem.HasValue)
            {
                item.ValorItem = param.ValorItem;
            }

            return item;
        }

        /// <summary>
        /// Builds a single item in its own unit of work. Any failure comes back as a failed
        /// response rather than an exception.
        /// </summary>
        public SingleResponse<ItemModel> CriarItem(CriarItemParam param)
        {
            SingleResponse<ItemModel> retorno;
            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                retorno = new SingleResponse<ItemModel>(this.CriarItemInternal(options, param));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                retorno = new SingleResponse<ItemModel>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return retorno;
        }

        /// <summary>
        /// Wraps one new item as a group with an empty complements list. param.CriarItem carries
        /// every creation setting.
        /// </summary>
        public SingleResponse<ItemGrupoModel> CriarGrupo(CriarGrupoParam param)
        {
            SingleResponse<ItemGrupoModel> retorno;

            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                retorno = new SingleResponse<ItemGrupoModel>(new()
                {
                    Item = this.CriarItemInternal(options, param.CriarItem),
                    Complementos = new(),
                });
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                retorno = new SingleResponse<ItemGrupoModel>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return retorno;
        }

        /// <summary>
        /// Builds a new structure whose principal group holds one item, and prices and totals it
        /// when CalcularTotais is set.
        /// </summary>
        public SingleResponse<ItemEstruturaModel> CriarNovaEstrutura(CriarEstruturaItemParam param)
        {
            SingleResponse<ItemEstruturaModel> retorno;

            // A quantity of zero or less falls back to 1. For example, -2 becomes 1 and 3 stays 3.
            decimal qtd = 1;
            IUnitOptions options = null;
            try
            {
                if (param.Quantidade > 0)
                {
                    qtd = param.Quantidade;
                }

                options = UnitUtils.Create(Logger, DbSettings);

                String codProduto;
                IItemPedidoService itemPedidoService = this.Factory.CriarItemPedidoService(options);

                PRODUTODETALHE produtoDetalhe;
                // CodigoProduto wins when both codes are given. SelecionarPorProduto resolves a
                // product to one of its details.
                if (param.CodigoProduto.HasValue)
                {
                    produtoDetalhe = options.Unit.ProdutoDetalhe.SelecionarPorProduto(param.CodigoProduto.Value);
                    // codProduto only supplies the text for the not-found error below.
                    codProduto = param.CodigoProduto.ToString();
                }
                else if (param.CodigoProdutoDetalhe.HasValue)
                {
                    produtoDetalhe = options.Unit.ProdutoDetalhe.Find(param.CodigoProdutoDetalhe.Value);
                    codProduto = param.CodigoProdutoDetalhe.ToString();
                }
                else
                {
                    // With neither identifier given, the RuleValidationException is caught by the
                    // general catch and becomes a failed response.
                    throw new CommonObjects.RuleValidationException("Identificado do produto não informado.");
                }

                if (produtoDetalhe == null)
                {
                    throw new Common.Db.DBKeyNotFoundException(codProduto);
                }

                // Tipo and Nome are left unset here, so CriarItemInternal takes both the type and
                // the name from the product.
                CriarItemParam itemParam = new()
                {
                    CodigoProdutoDetalhe = produtoDetalhe.CODIGO,
                    CodigoColaborador = param.CodigoColaborador,
                    Quantidade = qtd,
                    ValorUnitario = param.ValorUnitario,
                    ValorItem = param.ValorItem,
                    Origem = param.Origem,
                    Valor = param.Valor,
                };
                ItemGrupoModel principal = new();
                principal.Item = this.CriarItemInternal(options, itemParam);
                principal.Complementos = new();
                ItemEstruturaModel estrutura = new()
                {
                    Principal = principal,
                };

                // When CalcularTotais is false, the structure is returned with only the item-level
                // prices set by CriarItemInternal.
                if (param.CalcularTotais)
                {
                    // param.Valor is passed unchanged to both item creation and structure pricing,
                    // so both see the same promotion settings.
                    var atribuir = itemPedidoService.AtribuirPrecoEstrutura(estrutura, param.Valor);
                    atribuir.ThrowWhenFalse();
                    retorno = itemPedidoService.CalcularValorEstrutura(atribuir.Model);
                }
                else
                {
                    retorno = new SingleResponse<ItemEstruturaModel>(estrutura);
                }
            }
            catch (ResponseException respEx)
            {
                Logger?.WriteException(respEx);
                retorno = respEx.Response.ToSingleResponse<ItemEstruturaModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                retorno = new SingleResponse<ItemEstruturaModel>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return retorno;
        }

        /// <summary>
        /// Delegates combo child creation to the item service in a fresh unit. The service's
        /// response is returned unchanged.
        /// </summary>
        public ListResponse<ItemGrupoModel> CriarFilhosCombo(List<ComboItemInfo> filhos)
        {
            ListResponse<ItemGrupoModel> retorno;

            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                retorno = this.Factory.CriarItemPedidoService(options).CriarFilhosCombo(filhos);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                retorno = new ListResponse<ItemGrupoModel>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return retorno;
        }

        /// <summary>
        /// Builds a size structure from the current one, prices it, then applies the highest size
        /// price. Each step takes the previous step's Model.
        /// </summary>
        public SingleResponse<ItemEstruturaModel> CriarEstruturaTamanho(ItemEstruturaModel estruturaAtual, CriacaoEstruturaTamanhoParam param)
        {
            SingleResponse<ItemEstruturaModel> retorno;

            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                IItemPedidoService itemPedidoService = this.Factory.CriarItemPedidoService(options);

                var criarEstrutura = itemPedidoService.CriarEstruturaTamanho(estruturaAtual, param);
                criarEstrutura.ThrowWhenFalse();
                var atribuir = itemPedidoService.AtribuirPrecoEstrutura(criarEstrutura.Model, param.Valor);
                atribuir.ThrowWhenFalse();

                var atribuirTamanhos = itemPedidoService.AtribuirMaiorPrecoTamanho(atribuir.Model);
                atribuirTamanhos.ThrowWhenFalse();

                // The result is the response from the last step, which already passed
                // ThrowWhenFalse, so it is always a success here.
                retorno = atribuirTamanhos;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                retorno = new SingleResponse<ItemEstruturaModel>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return retorno;
        }

        /// <summary>
        /// Either filter may be null and is passed through to the repository as is. No matching
        /// rows gives a successful empty list.
        /// </summary>
        public ListResponse<PedidoItemDevolucao> SelecionarItensDevolucao(int? codPedido, int? codItem)
        {
            ListResponse<PedidoItemDevolucao> retorno;
            List<PedidoItemDevolucao> itens = new();

            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                IEnumerable<ITENSPEDIDO> source = options.Unit.PedidoItem.SelecionarPassivelDevolucao(codPedido, codItem);

                foreach (ITENSPEDIDO itemPedido in source)
                {
                    // Each row is mapped one by one, in the order the repository returns them.
                    PedidoItemDevolucao item = MapperItem.MapPedidoItemDevolucao(itemPedido);
                    itens.Add(item);
                }

                retorno = new ListResponse<PedidoItemDevolucao>(itens);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                retorno = new ListResponse<PedidoItemDevolucao>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return retorno;
        }

        /// <summary>
        /// Gathers everything needed before deleting an item: payment status, item view, returnable
        /// rows and print status. Any failed check aborts the whole result.
        /// </summary>
        public SingleResponse<PrepararExclusaoItemResult> PrepararExclusaoItem(int codPedidoItem)
        {
            SingleResponse<PrepararExclusaoItemResult> retorno;

            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                IItemPedidoService itemPedidoService = this.Factory.CriarItemPedidoService(options);

                SingleResponse<bool> verificarPagamento = itemPedidoService.VerificarItemComPagamento(codPedidoItem);
                verificarPagamento.ThrowWhenFalse();

                SingleResponse<PedidoItemVisaoModel> visao = itemPedidoService.SelecionarItemVisao(codPedidoItem);
                visao.ThrowWhenFalse();

                // This is the same query SelecionarItensDevolucao runs, filtered only by the item
                // code.
                IEnumerable<ITENSPEDIDO> source = options.Unit.PedidoItem.SelecionarPassivelDevolucao(null, codPedidoItem);
                List<PedidoItemDevolucao> itensDevolucao = new();
                foreach (ITENSPEDIDO itemPedido in source)
                {
                    itensDevolucao.Add(MapperItem.MapPedidoItemDevolucao(itemPedido));
                }

                SingleResponse<bool> verificarImpresso = itemPedidoService.VerificarItemImpresso(codPedidoItem);
                verificarImpresso.ThrowWhenFalse();

                retorno = new SingleResponse<PrepararExclusaoItemResult>(new PrepararExclusaoItemResult()
                {
                    TemPagamento = verificarPagamento.Model,
                    Item = visao.Model,
                    ItensDevolucao = itensDevolucao,
                    ItemImpresso = verificarImpresso.Model,
                });
            }
            catch (ResponseException rex)
            {
                // A response failure is logged as a response rather than as an exception, and its
                // own messages are returned.
                Logger?.WriteResponse(rex.Response);
                retorno = rex.Response.ToSingleResponse<PrepararExclusaoItemResult>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                retorno = new SingleResponse<PrepararExclusaoItemResult>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return retorno;
        }

        /// <summary>
        /// The order-level pending check runs first. The item-level check runs only when that check
        /// succeeded and did not return true.
        /// </summary>
        public SingleResponse<bool?> VerificarCalculoPendente(int codPedido)
        {
            SingleResponse<bool?> retorno;

            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                retorno = this.Factory.CriarPedidoService(options).VerificarProcessamentoPendente(codPedido);
                // A null Model is not true, so it falls through to the item check. Returning from
                // inside try still runs finally, so the unit is disconnected.
                if (!retorno.Success || retorno.Model == true)
                {
                    return retorno;
                }

                retorno = this.Factory.CriarItemPedidoService(options).VerificarItensNaoCalculados(codPedido);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                retorno = new SingleResponse<bool?>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return retorno;
        }

        /// <summary>
        /// Delegates the comparison for the given original item to the item service in a fresh
        /// unit.
        /// </summary>
        public SingleResponse<ComparacaoResult> CompararItemEditado(int codItemOriginal)
        {
            SingleResponse<ComparacaoResult> retorno;

            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                retorno = this.Factory.CriarItemPedidoService(options).CompararItemEditado(codItemOriginal);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                retorno = new SingleResponse<ComparacaoResult>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return retorno;
        }
    }
}
