/*
 * Provides order-item queries for kitchen printing and for which edits an item allows, returning
 * results in SingleResponse or ListResponse wrappers instead of throwing. Most queries build an
 * Entity Framework filter on ITENSPEDIDO, optionally joined with the shared print filter from
 * CriarFiltroBaseImpresso, and pass it to the PedidoItem repository on Options.Unit.
 * VerificarOperacaoPermitida uses the command repository on Options.CmdUnit instead. Every public
 * method uses the same error path: a ResponseException has its Response logged and converted, and
 * any other exception is logged and wrapped. Logging is skipped when Logger is null.
 */
using Consumer.Common.Filters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Consumer.CommonObjects;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using Consumer.Abstractions.Data.Filters;
using CALVONO.Common.Data.Command.Patterns.V2.Repositories;
using Consumer.ServiceAbstractions.Repositories.Models;
using Consumer.Services.Infra.Filters.PedidoItens;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common.Data.EF;
using Consumer.Common.Db;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService : ServiceUnit, IItemPedidoService
    {
        #region Listar

        /// <summary>
        /// Returns every item of the order as DTOs, mapped one by one through MapperItem in the
        /// order the repository yields them; an order with no items gives an empty list, not an
        /// error.
        /// </summary>
        public ListResponse<PedidoItemDto> ListarPedido(int codPedido, bool apenasAtivos)
        {
            try
            {
                var param = new FiltroItem(apenasAtivos, false, false);

                var itens = Options.Unit.PedidoItem.ListarPorPedido(codPedido, param);
                var lista = new List<PedidoItemDto>();
                itens.ForEach(r =>
                {
                    var elto = MapperItem.Map(r);
                    lista.Add(elto);
                });
                return new ListResponse<PedidoItemDto>(lista);
            }
            catch (ResponseException rex)
            {
                Logger?.WriteResponse(rex.Response);
                return rex.Response.ToListResponse<PedidoItemDto>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<PedidoItemDto>(ex);
            }
        }


        #endregion



        /// <summary>
        /// Builds the shared print predicate used by the print queries. An item matches when
        /// IMPRESSO equals opcaoImpresso and its product type code is 1 or 5. It must also either
        /// belong to a product with ITEMCOZINHA set to Sim or belong to an order whose origin code
        /// is 3 or 8. Example: type 5, ITEMCOZINHA not Sim, origin 8 matches; type 2 never matches.
        /// </summary>
        private Expression<Func<ITENSPEDIDO, bool>> CriarFiltroBaseImpresso(string opcaoImpresso)
        {
            // Declared as int? so Contains compares directly against the nullable product type
            // column; a null type is not in the list and is excluded.
            var tipos = new List<int?>
            {
                1,
                5
            };

            return r => r.IMPRESSO == opcaoImpresso && tipos.Contains(r.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO) && 
                        (r.PRODUTODETALHE.PRODUTOS.ITEMCOZINHA == OpcoesSN.Sim ||
                        r.PEDIDOS.CODIGOPEDIDOORIGEM == 3 ||
                        r.PEDIDOS.CODIGOPEDIDOORIGEM == 8);
        }

        /// <summary>
        /// True when the item with this code exists and passes the print filter with IMPRESSO set
        /// to Sim. An unknown code, or an item outside the filter, yields false rather than an
        /// error.
        /// </summary>
        public SingleResponse<bool> VerificarItemImpresso(int codPedidoItem)
        {
            try
            {
                var filtroBase = CriarFiltroBaseImpresso(OpcoesSN.Sim);
                var param = new EFFilterParam<ITENSPEDIDO>();
                param.Filter = r => r.CODIGO == codPedidoItem;
                // The code match and the print filter are combined with And, so both conditions
                // must hold.
                param.Filter = param.Filter.And(filtroBase);

                var existe = false;
                var count = Options.Unit.PedidoItem.Count(param);

                if (count > 0)
                {
                    existe = true;

                }

                return new SingleResponse<bool>(existe);
            }
            catch (ResponseException rex)
            {
                Logger?.WriteResponse(rex.Response);
                return rex.Response.ToSingleResponse<bool>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }

        }


        /// <summary>
        /// Passes the repository's list of main item codes for the order straight into the
        /// response.
        /// </summary>
        public ListResponse<int> SelecionarItensPrincipais(int codPedido)
        {
            try
            {
                return new ListResponse<int>(Options.Unit.PedidoItem.ListarEstruturaCodigoPrincipalPedido(codPedido));
            }
            catch (ResponseException rex)
            {
                Logger?.WriteResponse(rex.Response);
                return rex.Response.ToListResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<int>(ex);
            }
        }


        public ListResponse<int> SelecionarItensImpressos(int codPedido)
        {
            try
            {
                // Adicionando filtro do pedido
                var filtroBase = CriarFiltroBaseImpresso(OpcoesSN.Sim);
                var param = new EFSelectParam<ITENSPEDIDO>();
                param.Filter = r => r.CODIGOPEDIDO == codPedido;
                param.Filter = param.Filter.And(filtroBase);

                // Adicionando uma ordenação para forçar o EF a fazer a query com ORDER BY
                param.Order = r => r.OrderBy(s => s.CODIGO);

                // Only CODIGO is projected, so the response holds item codes in ascending code
                // order.
                var itens = Options.Unit.PedidoItem.Select(param)
                                                    .Select(r => r.CODIGO).ToList();

                return new ListResponse<int>(itens);
            }
            catch (ResponseException rex)
            {
                Logger?.WriteResponse(rex.Response);
                return rex.Response.ToListResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<int>(ex);
            }
        }


        /// <summary>
        /// Same check as VerificarItemImpresso but over the whole order and with IMPRESSO set to
        /// Nao: true as soon as one matching item in the order is still not printed.
        /// </summary>
        public SingleResponse<bool> VerificarImpressaoPendente(int codPedido)
        {
            try
            {
                var filtroBase = CriarFiltroBaseImpresso(OpcoesSN.Nao);
                var param = new EFFilterParam<ITENSPEDIDO>();
                param.Filter = r => r.CODIGOPEDIDO == codPedido;
                param.Filter = param.Filter.And(filtroBase);

                var existe = false;
                var count = Options.Unit.PedidoItem.Count(param);

                if (count > 0)
                {
                    existe = true;

                }

                return new SingleResponse<bool>(existe);
            }
            catch (ResponseException rex)
            {
                Logger?.WriteResponse(rex.Response);
                return rex.Response.ToSingleResponse<bool>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }
        }


        /// <summary>
        /// Starts from a default OperacaoPermitidaItem and switches flags off rule by rule. The
        /// blocks are independent ifs, not else-ifs, so several can apply to the same item. A
        /// deleted item also goes through the later blocks.
        /// </summary>
        public SingleResponse<OperacaoPermitidaItem> VerificarOperacaoPermitida(int codPedidoItem)
        {
            try
            {
                var item = new OperacaoPermitidaItem();

                var filterItens = new List<IFilterItem>();
                filterItens.AddFilter(PedidoItemColunas.Codigo, FilterOperators.Equal, codPedidoItem);

                var param = new CmdSelectParam
                {
                    Filters = filterItens
                };

                var itemPedido = Options.CmdUnit.VendaCmd.SelecionarItemPedidoValidacao(param);

                // A missing item raises DBKeyNotFoundException with the item code, which the catch
                // blocks below turn into an error response.
                if (itemPedido == null)
                {
                    throw new DBKeyNotFoundException(codPedidoItem.ToString());
                }

                if (itemPedido.DataExclusao.HasValue)
                {
                    item.NegarTodos();
                }

                // Quantities of 1 or less cannot be decreased; for example, quantity 1 turns
                // PermiteDiminuir off while 2 leaves it as it was.
                if (itemPedido.Quantidade <= 1)
                {
                    item.PermiteDiminuir = false;
                }

                if (itemPedido.CodigoPromocao != null)
                {
                    item.PermiteAumentar = false;
                    item.PermiteDiminuir = false;
                    item.PermiteDuplicar = false;

                    // The promotion type is stored as text, so it is compared with the description
                    // string of the PromocionalItemCombo enum value.
                    var tipoPromocaoPromocionalItemCombo = Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels.TiposPromocao.PromocionalItemCombo.ToDescription();
                    if (itemPedido.TipoPromocao == tipoPromocaoPromocionalItemCombo)
                    {
                        item.PermiteAlterarQuantidadeValor = false;
                    }
                }



                if (itemPedido.PorKilo == true)
                {
                    item.PermiteAumentar = false;
                    item.PermiteDiminuir = false;
                    item.PermiteDuplicar = false;
                    // Runs last, so PermiteEditar ends true for every per-kilo item that is not
                    // deleted, whatever the earlier blocks set.
                    item.PermiteEditar = !itemPedido.DataExclusao.HasValue;
                }


                return new SingleResponse<OperacaoPermitidaItem>(item);
            }
            catch (ResponseException rex)
            {
                Logger?.WriteResponse(rex.Response);
                return rex.Response.ToSingleResponse<OperacaoPermitidaItem>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<OperacaoPermitidaItem>(ex);
            }
        }


        /// <summary>
        /// Counts the order's items for the consumption slip in two passes, reusing one param
        /// object and replacing its filter between them. Both passes keep only top-level items
        /// (CODIGOPAI null) that are not deleted and whose item type is not 8. The first counts
        /// items whose IMPRESSOFICHACONSUMO is not "S", the second counts items where it is "S".
        /// </summary>
        public SingleResponse<ItemFichaImpressa> RetornarQuantidadeItensFichas(int codPedido)
        {
            try
            {
                var retorno = new ItemFichaImpressa();

                var param = new EFSelectParam<ITENSPEDIDO>();
                param.Filter = r => r.CODIGOPEDIDO == codPedido &&
                                    r.CODIGOPAI == null &&
                                    r.CODIGOITEMPEDIDOTIPO != 8 &&
                                    r.IMPRESSOFICHACONSUMO != "S" &&
                                    r.DATADELETE == null;

                retorno.Quantidade = Options.Unit.PedidoItem.Count(param);

                // Overwrites the first filter rather than combining with it, so the second count
                // is independent of the first.
                param.Filter = r => r.CODIGOPEDIDO == codPedido &&
                                    r.CODIGOPAI == null &&
                                    r.CODIGOITEMPEDIDOTIPO != 8 &&
                                    r.IMPRESSOFICHACONSUMO == "S" &&
                                    r.DATADELETE == null;

                retorno.QuantidadeImpressa = Options.Unit.PedidoItem.Count(param);

                return new SingleResponse<ItemFichaImpressa>(retorno);
            }
            catch (ResponseException rex)
            {
                Logger?.WriteResponse(rex.Response);
                return rex.Response.ToSingleResponse<ItemFichaImpressa>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ItemFichaImpressa>(ex);
            }
        }


        /// <summary>
        /// Lists codes of the order's items still waiting to be printed, using the print filter
        /// with IMPRESSO set to Nao. A null param applies only the order and print filters.
        /// </summary>
        public ListResponse<int> ListarItensParaImpressao(int codPedido, ItemPedidoImpressaoParam param)
        {
            try
            {
                var filtroBase = CriarFiltroBaseImpresso(OpcoesSN.Nao);
                var p = new EFSelectParam<ITENSPEDIDO>();
                p.Filter = r => r.CODIGOPEDIDO == codPedido;

                // The kitchen filter is added only for a positive CodigoCozinha; null, zero or
                // negative means all kitchens.
                if (param?.CodigoCozinha != null && param?.CodigoCozinha > 0)
                {
                    p.Filter = p.Filter.And(r => r.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == param.CodigoCozinha);
                }

                p.Filter = p.Filter.And(filtroBase);

                // A non-empty ItensImpressos narrows the result to those item codes; an empty or
                // null list adds no restriction.
                if (param?.ItensImpressos?.Count() > 0)
                {
                    p.Filter = p.Filter.And(r => param.ItensImpressos.Contains(r.CODIGO));
                }

                // Only CODIGO is read from each entity, so change tracking is turned off for this
                // read.
                p.SelectOptions.TrackEntity = false;

                var itensPedido = Options.Unit.PedidoItem.Select(p);

                var lista = new List<int>();
                foreach (var entity in itensPedido)
                {
                    lista.Add(entity.CODIGO);
                }

                return new ListResponse<int>(lista);
            }
            catch (ResponseException rex)
            {
                Logger?.WriteResponse(rex.Response);
                return rex.Response.ToListResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<int>(ex);
            }
        }





    }
}
