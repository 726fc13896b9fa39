/*
 * Edits the payment link (CODIGOPAGAMENTO) and the origin link (CODIGOITEMORIGEM) of order items
 * through Options.Unit.PedidoItem, and checks whether an item's payment belongs to a closed cash
 * register. Each method uses the same try pattern: a ResponseException is logged and its response
 * returned as is, and any other exception is logged and wrapped in a failed response. Items are
 * loaded by SelecionarValidacaoInternal, and every change is handed to PedidoItem.Modify.
 */
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using System;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService
    {
        /// <summary>
        /// Unlinks the payment from every order item that carries it; the payment itself is deleted by
        /// the payment service.
        /// </summary>
        public IExecutionResponse RemoverPagamento(int codPagamento)
        {
            try
            {
                // The filter picks every item linked to the payment, and TrackEntity is requested
                // so the returned entities can be changed and passed to Modify. When nothing
                // matches, the loop does nothing and the call still succeeds.
                var param = new EFSelectParam<ITENSPEDIDO>()
                {
                    Filter = r => r.CODIGOPAGAMENTO == codPagamento,
                    SelectOptions = { TrackEntity = true }
                };

                foreach (var item in Options.Unit.PedidoItem.Select(param))
                {
                    item.CODIGOPAGAMENTO = null;
                    Options.Unit.PedidoItem.Modify(item);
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
        /// Moves the payment from the edited item to the item that replaces it.
        /// </summary>
        public IExecutionResponse TransferirPagamento(TransferenciaPagamentoParam param)
        {
            try
            {
                // Both items are loaded before either is changed, so a failure while loading the
                // new item leaves the old one untouched.
                var itemAntigo = SelecionarValidacaoInternal(param.CodigoPedidoItem);
                var itemNovo = SelecionarValidacaoInternal(param.CodigoNovoItem);

                // The old item is cleared only if it still carries this payment; an item paid by
                // another payment is left as it is.
                if (itemAntigo.CODIGOPAGAMENTO == param.CodigoPagamento)
                {
                    itemAntigo.CODIGOPAGAMENTO = null;
                    Options.Unit.PedidoItem.Modify(itemAntigo);
                }

                // The new item always receives the payment, replacing any payment it already had.
                itemNovo.CODIGOPAGAMENTO = param.CodigoPagamento;
                Options.Unit.PedidoItem.Modify(itemNovo);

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
        /// Records the item an edited item came from (CODIGOITEMORIGEM).
        /// </summary>
        public IExecutionResponse AtribuirItemOrigem(int codPedidoItem, int codItemOrigem)
        {
            try
            {
                // Any previous origin is overwritten.
                var item = SelecionarValidacaoInternal(codPedidoItem);
                item.CODIGOITEMORIGEM = codItemOrigem;
                Options.Unit.PedidoItem.Modify(item);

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
        /// True when the item is paid by a payment whose cash register is already closed.
        /// </summary>
        public SingleResponse<bool> VerificarItemComPagamentoCaixaFechado(int codPedidoItem)
        {
            try
            {
                var item = SelecionarValidacaoInternal(codPedidoItem);
                // The answer stays false for an item without a payment, a payment that is not
                // found or has no cash register, a register that is not found, or a register with
                // no DATAFECHAMENTO.
                var caixaFechado = false;

                if (item.CODIGOPAGAMENTO.HasValue)
                {
                    var pagamento = Options.Unit.Pagamento.Find(item.CODIGOPAGAMENTO.Value);
                    if (pagamento?.CODIGOCAIXA != null)
                    {
                        var caixa = Options.Unit.Caixa.Find(pagamento.CODIGOCAIXA.Value);
                        // A register counts as closed once DATAFECHAMENTO has a value.
                        caixaFechado = caixa?.DATAFECHAMENTO != null;
                    }
                }

                return new SingleResponse<bool>(caixaFechado);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<bool>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }
        }
    }
}
