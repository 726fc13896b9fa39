/*
 * Validates order items in two ways. ValidarEstrutura walks an in-memory structure: the main
 * group, then each child group, and within each group its item and then its complements.
 * ValidarItens and VerificarItensNaoCalculados query the stored ITENSPEDIDO rows through
 * Options.Unit.PedidoItem. Each method catches its own errors, logs them when a Logger is set, and
 * returns them as a failed response instead of letting them propagate.
 */
using CALVONO.Common;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Misc.Sequences;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService
    {
        /// <summary>
        /// Validates every item of the structure (main item, children and their complements); with
        /// ValidarTotal an item without a total is refused.
        /// </summary>
        public IExecutionResponse ValidarEstrutura(ItemEstruturaModel estrutura, ValidacaoEstruturaParam param)
        {
            try
            {
                // Groups are validated in this order: main group first, then children in their
                // sequence order. A null estrutura leaves the list empty, which gives success.
                var grupos = new List<ItemGrupoModel>();
                if (estrutura?.Principal != null) grupos.Add(estrutura.Principal);
                // Child entries whose Content is null are dropped here, so the loop below never
                // meets a null group.
                if (estrutura?.Filhos != null) grupos.AddRange(estrutura.Filhos.Select(f => f.Content).Where(g => g != null));

                foreach (var grupo in grupos)
                {
                    // grupo.Item may be null. Null items, including null complement contents, are
                    // skipped by the Where in the loop.
                    var itens = new List<ItemModel> { grupo.Item };
                    if (grupo.Complementos != null) itens.AddRange(grupo.Complementos.Select(c => c.Content));

                    foreach (var item in itens.Where(i => i != null))
                    {
                        // The first item whose validation fails stops the whole check, and its
                        // failure is returned from the ResponseException handler below.
                        item.GetValidationResponse().ThrowWhenFalse();

                        // A null param skips the total check. Otherwise the first item without
                        // ValorTotal ends the method with that message, even though later items
                        // are never validated.
                        if (param != null && param.ValidarTotal && item.ValorTotal == null)
                            return new ExecutionResponse(false, PedidoServiceRes.EncontradoItemSemValorDefinido);
                    }
                }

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
        /// Checks the order's items before closing and returns every problem at once: items summing
        /// to zero quantity, combos and split products left without active children.
        /// </summary>
        public IExecutionResponse ValidarItens(int codPedido)
        {
            try
            {
                var msgs = new List<string>();
                // Deleted rows and ItemCombo rows are left out, so only top-level and non-combo
                // items count toward the checks below.
                var itens = Options.Unit.PedidoItem.ListarPorPedido(codPedido)
                    .Where(i => i.DATADELETE == null && i.CODIGOITEMPEDIDOTIPO != (int)PedidoItemTipos.ItemCombo)
                    .ToList();

                // Null quantities count as 0. An order with no live items therefore sums to 0 and
                // gets this message.
                if (itens.Sum(i => i.QUANTIDADE ?? 0) == 0)
                    msgs.Add(PedidoServiceRes.PedidoComSomaTotalItensIgualZero);

                // A child counts only while its DATADELETE is null. A combo whose children were
                // all deleted fails just like one with no children.
                if (itens.Any(i => i.CODIGOITEMPEDIDOTIPO == (int)PedidoItemTipos.Combo && !i.ITENSPEDIDOFILHOS.Any(f => f.DATADELETE == null)))
                    msgs.Add(PedidoServiceRes.PedidoComCombosSemItens);

                if (itens.Any(i => i.CODIGOITEMPEDIDOTIPO == (int)PedidoItemTipos.ProdutoFracionado && !i.ITENSPEDIDOFILHOS.Any(f => f.DATADELETE == null)))
                    msgs.Add(PedidoServiceRes.PedidoComProdutosFracionadosSemItens);

                if (msgs.Count == 0)
                    return new ExecutionResponse();

                // All three checks run before answering. For example, an empty order with a
                // childless combo returns both messages in ErrorMessages, with the first one as
                // the main message.
                return new ExecutionResponse(false, msgs[0]) { ErrorMessages = msgs };
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // The exception text is appended to the resource message rather than returned as
                // the exception response.
                return new ExecutionResponse(false, $"{PedidoServiceRes.ErroAoChecarItensDoPedido} {ex.Message}");
            }
        }

        /// <summary>
        /// True when a main item of the order still has no calculated total.
        /// </summary>
        public SingleResponse<bool?> VerificarItensNaoCalculados(int codPedido)
        {
            try
            {
                // The repository does the check itself. Its nullable result is passed through as
                // the model unchanged.
                return new SingleResponse<bool?>(Options.Unit.PedidoItem.VerificarItensTotalNulo(codPedido));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool?>(ex);
            }
        }
    }
}
