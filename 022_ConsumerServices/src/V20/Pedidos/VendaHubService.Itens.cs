/*
 * Exposes read operations for order items and their item structures, each opening its own database
 * unit, delegating to the item service built by Factory, logging any exception into a failed
 * response and disconnecting in finally. It also holds private helpers that reshape an
 * ItemEstruturaModel, a principal item with its complements and child groups. One helper decides
 * whether a structure fits a single-product case. Another redistributes child complements into a
 * rebuilt clone. A third expands a structure into a list of clones according to quantity and
 * product kind.
 */
using Consumer.Abstractions.Data;
using Consumer.Common.Db;
using Consumer.Common.Misc.Sequences;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.Utils.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

#nullable enable

namespace Consumer.Services.V20.Pedidos
{
    partial class VendaHubService
    {
        public SingleResponse<PedidoItemDto> SelecionarItem(int codPedidoItem)
        {
            SingleResponse<PedidoItemDto> result;
            IUnitOptions? options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                result = Factory.CriarItemPedidoService(options).Selecionar(codPedidoItem);
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);
                result = new(exception);
            }
            finally
            {
                options?.Disconnect();
            }
            return result;
        }

        public SingleResponse<PedidoItemVisaoModel> SelecionarItemVisao(int codPedidoItem)
        {
            SingleResponse<PedidoItemVisaoModel> result;
            IUnitOptions? options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                result = Factory.CriarItemPedidoService(options).SelecionarItemVisao(codPedidoItem);
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);
                result = new(exception);
            }
            finally
            {
                options?.Disconnect();
            }
            return result;
        }

        public ListResponse<PedidoItemVisaoEstrutura> ListarItemVisaoEstrutura(int codPedido)
        {
            ListResponse<PedidoItemVisaoEstrutura> result;
            IUnitOptions? options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var service = Factory.CriarItemPedidoService(options);
                // Only active structure entries are requested; the same filter is used by
                // ListarEstrutura.
                var param = new SelecaoEstruturaParam() { ApenasAtivos = true };
                result = service.ListarItemVisaoEstrutura(codPedido, param);
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);
                result = new(exception);
            }
            finally
            {
                options?.Disconnect();
            }
            return result;
        }

        public SingleResponse<ItemEstruturaModel> SelecionarEstrutura(int codPedidoItem)
        {
            SingleResponse<ItemEstruturaModel> result;
            IUnitOptions? options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                result = Factory.CriarItemPedidoService(options).SelecionarItemEstruturaModel(codPedidoItem);
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);
                result = new(exception);
            }
            finally
            {
                options?.Disconnect();
            }
            return result;
        }


        public ListResponse<ItemEstruturaModel> ListarEstrutura(int codPedido)
        {
            ListResponse<ItemEstruturaModel> result;
            IUnitOptions? options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var service = Factory.CriarItemPedidoService(options);
                var param = new SelecaoEstruturaParam() { ApenasAtivos = true };
                result = service.ListarItemEstruturaModel(codPedido, param);
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);
                result = new(exception);
            }
            finally
            {
                options?.Disconnect();
            }
            return result;
        }

        /// <summary>
        /// Returns true only when the principal item is a product with quantity at most 1 and at
        /// least one child group's item is also a product; every other case returns false.
        /// </summary>
        private bool VerificarEstruturaPergunta(ItemEstruturaModel estrutura)
        {
            bool retorno = false;
            if (!(estrutura.Principal.Item.TipoItem == PedidoItemTipos.Produto && estrutura.Principal.Item.Quantidade <= 1))
            {
                return retorno;
            }
            if (estrutura.Filhos.Any(r => r.Content.Item.TipoItem == PedidoItemTipos.Produto))
            {
                retorno = true;
            }
            return retorno;
        }

        private ItemEstruturaModel ReorganizarComplementosEstruturaPergunta(ItemEstruturaModel estrutura)
        {
            // Works on a clone of the structure and rebuilds its child list.
            ItemEstruturaModel retorno = estrutura.Clone();
            if (retorno.Principal.Complementos == null)
            {
                retorno.Principal.Complementos = new SequenceList32<ItemModel>();
            }
            retorno.Filhos = new SequenceList32<ItemGrupoModel>();

            foreach (var filho in estrutura.Filhos) 
            {
                var filhoClone = new Sequence32<ItemGrupoModel>(filho.Content.Clone());
                if (filhoClone.Content.Complementos == null)
                    filhoClone.Content.Complementos = new SequenceList32<ItemModel>();

                // A child with quantity 1, or with no complements, is kept whole as its clone.
                if (filho.Content.Item.Quantidade == 1)
                {
                    retorno.Filhos.Add(filhoClone);
                }
                else if (filho.Content.Complementos == null)
                {
                    retorno.Filhos.Add(filhoClone);
                }
                else
                {
                    filhoClone.Content.Complementos = new SequenceList32<ItemModel>();
                    // For a child with quantity above or below 1, each complement whose quantity
                    // is a multiple of the child's quantity stays with that child, and the rest
                    // move to the principal's complements. For example, with child quantity 2, a
                    // complement of 4 stays and a complement of 3 moves to the principal.
                    foreach (var filhoFilho in filho.Content.Complementos)
                    {
                        if (filhoFilho.Content.Quantidade % filho.Content.Item.Quantidade == 0)
                        {
                            filhoClone.Content.Complementos.Add(filhoFilho);
                        }
                        else
                        {
                            retorno.Principal.Complementos.Add(filhoFilho);
                        }
                    }
                    retorno.Filhos.Add(filhoClone);
                }
            }
            return retorno;
        }

        /// <summary>
        /// Expands one structure into the list of structures to process. A combo becomes one clone
        /// per unit of its quantity, each with quantity 0. A product not sold by kilo or litre,
        /// with quantity above 1 and any complement or child quantity above 1, becomes one clone
        /// per unit, each with quantity 1. Otherwise a single unchanged clone is returned.
        /// </summary>
        private List<ItemEstruturaModel> CriarListaEstruturaInternal(IUnitOptions options, ItemEstruturaModel estrutura)
        {
            int quantidade = 1;
            List<ItemEstruturaModel> retorno = new();
            ItemEstruturaModel itemEstrutura;
            int loop = 1;
            decimal? NovaQtdique = null;
            bool isPorKOuLt = false;

            if (estrutura.Principal.Item.TipoItem == PedidoItemTipos.Combo)
            {
                loop = Helper.ToInt32(estrutura.Principal.Item.Quantidade);
                NovaQtdique = 0;
            }
            else
            {
                // The product detail is read through the caller's unit to learn whether the item
                // is sold by weight or volume, and such items are never split.
                var detalheProduto = options.Unit.Produto.SelecionarPorDetalhe(estrutura.Principal.Item.CodigoProdutoDetalhe);
                if(detalheProduto.PorKgOuLt)
                    isPorKOuLt = true;

                if (estrutura.Principal.Item.Quantidade > 1 && isPorKOuLt == false)
                {
                    // Splitting is triggered by any principal complement or any child group item
                    // with quantity above 1. For example, quantity 3 with a complement of 2 gives
                    // three clones of quantity 1, while quantity 3 with all quantities at 1 keeps
                    // one clone of quantity 3.
                    bool qtInvalida = estrutura.Principal.Complementos != null && estrutura.Principal.Complementos.Any(r => r.Content.Quantidade > 1);
                    if (!qtInvalida && estrutura.Filhos != null)
                    {
                        if (estrutura.Filhos.Any(r => r.Content.Item.Quantidade > 1))
                        {
                            qtInvalida = true;
                        }
                    }
                    if (qtInvalida)
                    {
                        loop = Helper.ToInt32(estrutura.Principal.Item.Quantidade);
                        NovaQtdique= quantidade;
                    }
                }
            }

            // loop stays 1 unless one of the split cases above set it, so the default path adds
            // exactly one clone.
            for (int i = 0; i < loop; i++)
            {
                itemEstrutura = estrutura.Clone();
                if (NovaQtdique != null)
                {
                    itemEstrutura.Principal.Item.Quantidade = NovaQtdique.Value;
                }

                retorno.Add(itemEstrutura);
            }

            // If loop came out zero or negative, for instance a combo with quantity 0, the
            // original structure itself is returned so the list is never empty.
            if (retorno.Count == 0)
            {                
                retorno.Add(estrutura);
            }

            return retorno;
        }
    }
}
