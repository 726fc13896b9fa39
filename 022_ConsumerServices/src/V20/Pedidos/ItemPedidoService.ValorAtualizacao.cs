/*
 * Builds and recalculates the two-level tree that groups an order item with its complements and
 * child items. CriarEstruturaVisaoInternal turns a flat list of items into such trees.
 * RecalcularItemInternal loads one tree, passes it through the calculate, sum and update steps in
 * that order, and returns the value computed for the principal item. The public RecalcularItens
 * overloads apply it to each principal item code the repository lists. Each item gets one retry
 * after five seconds on a DbUpdateException, and any other failure ends the whole run with an
 * error response.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Threading.Tasks;
using Consumer.Abstractions.Data.V2;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.Common.Misc.Sequences;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using static Consumer.Utils.Extensions.Logging.LoggerExtensions;

#nullable enable

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService
    {
        /// <summary>
        /// Items with no CODIGOPAI become roots. A root's children of type 2 become complements of
        /// its group, and its other children become groups in Filhos. Each of those child groups
        /// then takes its own type-2 children as complements. Example: root 10, child 11 (type 1),
        /// child 12 (type 2), item 13 under 11 (type 2) gives Principal = 10 with complements [12]
        /// and Filhos = [11 with complement 13]. Deeper levels and non-type-2 grandchildren are
        /// left out.
        /// </summary>
        private List<TEstrutura> CriarEstruturaVisaoInternal<TEstrutura, TGrupo, TItem>(
            IEnumerable<ITENSPEDIDO> listaTodos,
            Func<ITENSPEDIDO, TItem> mapper
        )
            where TEstrutura : class, IItemEstrutura<TGrupo>, new()
            where TGrupo : class, IItemComplemento<TItem>, new()
            where TItem : class, IItemSalvo, new()
        {
            List<TEstrutura> retorno = [];

            // Indexes children by parent code, so each parent's children are found with one lookup
            // instead of a rescan of the list.
            Dictionary<int, List<ITENSPEDIDO>> dictComplementos = listaTodos
                .Where(r => r.CODIGOPAI.HasValue)
                .GroupBy(r => r.CODIGOPAI!.Value)
                .ToDictionary(g => g.Key, g => g.ToList());

            foreach (var principal in listaTodos.Where(r => !r.CODIGOPAI.HasValue).ToList())
            {
                var item = mapper(principal);
                var grupoPrincipal = new TGrupo
                {
                    Item = item.MapObject<TItem>(),
                    Complementos = new SequenceList32<TItem>()
                };
                var estrutura = new TEstrutura { Principal = grupoPrincipal };
                // A parent with no children leaves complementos null, and the "?? []" below turns
                // that into an empty loop.
                dictComplementos.TryGetValue(principal.CODIGO, out var complementos);

                foreach (var complemento in complementos ?? [])
                {
                    var itemFilho = mapper(complemento);
                    // Type 2 marks a complement that stays inside the current group. Any other
                    // type opens a new child group.
                    if (complemento.CODIGOITEMPEDIDOTIPO == 2)
                    {
                        var seq = new Sequence32<TItem>(itemFilho);
                        grupoPrincipal.Complementos.Add(seq);
                        continue;
                    }
                    var novoGrupo = new TGrupo
                    {
                        Item = itemFilho.MapObject<TItem>(),
                        Complementos = new SequenceList32<TItem>()
                    };
                    var seqFilho = new Sequence32<TGrupo>(novoGrupo);
                    estrutura.Filhos.Add(seqFilho);
                }

                foreach (var filho in estrutura.Filhos)
                {
                    // The lookup uses the mapped Item.Codigo, so the mapper must carry the
                    // entity's CODIGO into Codigo for the child's complements to be found.
                    dictComplementos.TryGetValue(filho.Content.Item.Codigo, out complementos);
                    foreach (var complemento in complementos ?? [])
                    {
                        var itemFilho = mapper(complemento);
                        // Children of a child group that are not type 2 are neither added nor
                        // turned into groups.
                        if (complemento.CODIGOITEMPEDIDOTIPO == 2)
                        {
                            var seq = new Sequence32<TItem>(itemFilho);
                            filho.Content.Complementos.Add(seq);
                        }
                    }
                }
                retorno.Add(estrutura);
            }

            return retorno;
        }

        /// <summary>
        /// Calls AtualizarValorItemInternal on the group's item and on each complement. Only the
        /// main item's result is returned, and the complements' results are discarded. A null
        /// complement list is treated as having none.
        /// </summary>
        private decimal? AtualizarValorGrupoInternal<TGrupo, TItem>(TGrupo grupo)
            where TGrupo : IItemComplemento<TItem>
            where TItem : IItemSalvo
        {
            decimal? principalValorTotal = AtualizarValorItemInternal(grupo.Item);

            if (grupo.Complementos is not null)
            {
                foreach (Sequence32<TItem> subItem in grupo.Complementos)
                {
                    AtualizarValorItemInternal(subItem.Content);
                }
            }

            return principalValorTotal;
        }

        /// <summary>
        /// Applies the group update to the principal group and then to each child group in Filhos.
        /// The result is the principal item's value alone.
        /// </summary>
        private decimal? AtualizarValorEstruturaInternal<TEstrutura, TGrupo, TItem>(TEstrutura estrutura)
            where TEstrutura : IItemEstrutura<TGrupo>
            where TGrupo : IItemComplemento<TItem>
            where TItem : IItemSalvo
        {
            TGrupo principal = estrutura.Principal;
            decimal? principalValorTotal = AtualizarValorGrupoInternal<TGrupo, TItem>(principal);

            foreach (Sequence32<TGrupo> subPrincipal in estrutura.Filhos)
            {
                AtualizarValorGrupoInternal<TGrupo, TItem>(subPrincipal.Content);
            }

            return principalValorTotal;
        }

        /// <summary>
        /// Each step receives the structure returned by the step before it, so the update step
        /// works on values already calculated and summed.
        /// </summary>
        private decimal? RecalcularItemInternal(int codPedidoItem)
        {
            decimal? result = default;
            string? logMessage = null;
            try
            {
                ItemPedidoEstrutura estrutura = SelecionarItemPedidoEstruturaInternal(codPedidoItem);
                estrutura = CalcularEstruturaGenericaInternal<ItemPedidoEstrutura, ItemPedidoGrupo, ItemValorModel>(estrutura);
                estrutura = SomarEstruturaGenericaInternal<ItemPedidoEstrutura, ItemPedidoGrupo, ItemValorModel>(estrutura);
                result = AtualizarValorEstruturaInternal<ItemPedidoEstrutura, ItemPedidoGrupo, ItemValorModel>(estrutura);

                // The message is set before the finally block, which logs both the success text
                // and the error text.
                logMessage = $"Calculo do item: {codPedidoItem} - {result}";
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                logMessage = $"Calculo do item com erro: {codPedidoItem} - {ex.Message}";
                // Rethrows with the original stack after the error message is set. The finally
                // block still writes that message.
                throw;
            }
            finally
            {
                if (!string.IsNullOrEmpty(logMessage))
                {
                    Logger?.WriteInfo(logMessage);
                }
            }
            return result;
        }

        /// <summary>
        /// The value computed by RecalcularItemInternal is discarded. The caller learns only
        /// whether the recalculation succeeded.
        /// </summary>
        public IExecutionResponse RecalcularItem(int codPedidoItem)
        {
            try
            {
                RecalcularItemInternal(codPedidoItem);
                return new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Each principal item code of the order is recalculated in turn. An empty list returns
        /// success without work. Any failure other than a first DbUpdateException stops the loop,
        /// so items handled earlier keep their new values and later ones are not touched.
        /// </summary>
        public IExecutionResponse RecalcularItens(int codPedido)
        {
            IExecutionResponse retorno;

            try
            {
                List<int> listaCodigos = Options.Unit.PedidoItem.ListarEstruturaCodigoPrincipalPedido(codPedido).ToList();

                foreach (int codPedidoItem in listaCodigos)
                {
                    try
                    {
                        RecalcularItemInternal(codPedidoItem);
                    }
                    catch (DbUpdateException ex)
                    {
                        Logger?.WriteException(ex);
                        this.HandleFbException(SrvFactory.OrigemOperacao, ex);
                        // Blocks the thread for five seconds before the single retry. A second
                        // DbUpdateException ends the loop through the outer Exception handler.
                        Task.Delay(TimeSpan.FromSeconds(5)).Wait();
                        RecalcularItemInternal(codPedidoItem);
                    }
                }

                retorno = new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                retorno = ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                retorno = new ExecutionResponse(ex);
            }

            return retorno;
        }

        /// <summary>
        /// Works the same way as the overload above, except that partirDe is passed to the
        /// repository to narrow which principal item codes are listed.
        /// </summary>
        public IExecutionResponse RecalcularItens(int codPedido, DateTime partirDe)
        {
            IExecutionResponse retorno;

            try
            {
                List<int> listaCodigos = Options.Unit.PedidoItem.ListarEstruturaCodigoPrincipalPedido(codPedido, partirDe).ToList();

                foreach (int codPedidoItem in listaCodigos)
                {
                    try
                    {
                        RecalcularItemInternal(codPedidoItem);
                    }
                    catch (DbUpdateException ex)
                    {
                        Logger?.WriteException(ex);
                        this.HandleFbException(SrvFactory.OrigemOperacao, ex);
                        Task.Delay(TimeSpan.FromSeconds(5)).Wait();
                        RecalcularItemInternal(codPedidoItem);
                    }
                }
                retorno = new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                retorno = ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                retorno = new ExecutionResponse(ex);
            }

            return retorno;
        }

        /// <summary>
        /// Works the same way as RecalcularItens, except that the repository is asked for the
        /// principal items it lists as having a null total.
        /// </summary>
        public IExecutionResponse RecalcularItensTotalNulo(int codPedido)
        {
            IExecutionResponse retorno;

            try
            {
                List<int> listaCodigos = Options.Unit.PedidoItem.ListarEstruturaCodigoPrincipalPedidoTotalNulo(codPedido).ToList();

                foreach (int codPedidoItem in listaCodigos)
                {
                    try
                    {
                        RecalcularItemInternal(codPedidoItem);
                    }
                    catch (DbUpdateException ex)
                    {
                        Logger?.WriteException(ex);
                        this.HandleFbException(SrvFactory.OrigemOperacao, ex);
                        Task.Delay(TimeSpan.FromSeconds(5)).Wait();
                        RecalcularItemInternal(codPedidoItem);
                    }
                }

                retorno = new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                retorno = ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // Unlike the other overloads, the caller gets a fixed message here instead of the
                // exception. The exception's details reach only the log.
                retorno = new ExecutionResponse(false, "Ocorreu um erro ao calcular totais nulos.");
            }

            return retorno;
        }
    }
}
