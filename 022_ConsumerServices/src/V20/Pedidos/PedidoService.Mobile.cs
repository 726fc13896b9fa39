/*
 * Sets the TAG column of an order and saves it through Options.Unit.Pedido. All three methods
 * share one pattern: load the order with SelecionarValidacaoInternal, turn a missing order into
 * DBKeyNotFoundException, log the old and new tag, call Modify, and map exceptions to an
 * ExecutionResponse. AtribuirTag writes any value, while the two mobile methods move the tag
 * between M-NV, M-P2 and M-P.
 */
using System;
using System.Linq;
using Consumer.Common.Db;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Pedidos
{
    public partial class PedidoService
    {

        public IExecutionResponse AtribuirTag(int codPedido, string tag)
        {
            try
            {
                var pedido = SelecionarValidacaoInternal(codPedido);

                // The not-found exception is caught by one of the handlers below and returned as a
                // failed response, not thrown to the caller.
                if (pedido == null)
                    throw new DBKeyNotFoundException(codPedido.ToString());

                Logger?.WriteInfo($"Pedido {pedido.CODIGO} - tag: '{pedido.TAG}' nova: '{tag}'.");

                // AtribuirTag writes even when the new tag equals the old one, and it accepts
                // null.
                pedido.TAG = tag;
                Options.Unit.Pedido.Modify(pedido);

                return new ExecutionResponse();
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response;
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ExecutionResponse(e);
            }
        }

        public IExecutionResponse AtualizarTagMobileNovoItem(int codPedido)
        {
            try
            {
                var pedido = SelecionarValidacaoInternal(codPedido);

                if (pedido == null)
                    throw new DBKeyNotFoundException(codPedido.ToString());

                string tag = null;

                // A null or empty tag becomes M-NV, M-NV stays as it is, and any other tag, such
                // as M-P, becomes M-P2.
                if (string.IsNullOrEmpty(pedido.TAG))
                    tag = "M-NV";
                else if (pedido.TAG != "M-NV")
                    tag = "M-P2";

                // Only a real change is logged and written, so calling this again on an M-NV order
                // touches nothing.
                if (tag != null)
                {
                    Logger?.WriteInfo($"Pedido {pedido.CODIGO} - tag: '{pedido.TAG}' nova: '{tag}' - {pedido.VALORTOTAL}.");

                    pedido.TAG = tag;
                    Options.Unit.Pedido.Modify(pedido);
                }

                return new ExecutionResponse();
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response;
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ExecutionResponse(e);
            }
        }

        public IExecutionResponse AtualizarTagMobileProcessado(int codPedido)
        {
            try
            {
                var pedido = SelecionarValidacaoInternal(codPedido);

                if (pedido == null)
                    throw new DBKeyNotFoundException(codPedido.ToString());

                string tag = null;
                var tagsEmEspera = new[] { "M-NV", "M-P2" };

                // Only M-NV and M-P2 move to M-P. Null, empty or any other tag is left unchanged,
                // and no write happens.
                if (tagsEmEspera.Contains(pedido.TAG ?? ""))
                    tag = "M-P";

                if (tag != null)
                {
                    Logger?.WriteInfo($"Pedido {pedido.CODIGO} - tag: '{pedido.TAG}' nova: '{tag}'.");

                    pedido.TAG = tag;
                    Options.Unit.Pedido.Modify(pedido);
                }

                return new ExecutionResponse();
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response;
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ExecutionResponse(e);
            }
        }
    }
}
