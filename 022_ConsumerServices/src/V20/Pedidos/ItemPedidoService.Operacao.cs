/*
 * Copies the printed flag, the production and delivery timestamps and the collaborator codes from
 * one order item onto another item and all of that item's children. Failures are logged and
 * returned inside an ExecutionResponse instead of being thrown to the caller.
 */
using System;
using System.Data.Entity.Infrastructure;
using Consumer.CommonObjects;
using Consumer.Utils.Extensions.Logging;
using Consumer.CommonObjects.Responses;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService
    {
        #region Métodos, Funções e Rotinas

        public IExecutionResponse CopiarDadosMonitor(int codItemPedidoAntigo, int codItemPedidoNovo)
        {
            try
            {
                var itemPedidoAntigo = Options.Unit.PedidoItem.Localizar(codItemPedidoAntigo);
                var itemPedidoNovo = Options.Unit.PedidoItem.Localizar(codItemPedidoNovo);

                // A missing item throws here, but the general catch below turns it into a failed
                // ExecutionResponse, so callers never receive this exception.
                if(itemPedidoAntigo == null || itemPedidoNovo == null)
                {
                    throw new RuleValidationException("Não encontrado");
                }

                itemPedidoNovo.IMPRESSO = itemPedidoAntigo.IMPRESSO;
                itemPedidoNovo.DATAHORAENTREGUE = itemPedidoAntigo.DATAHORAENTREGUE;
                itemPedidoNovo.DATAHORAPRODUZIDO = itemPedidoAntigo.DATAHORAPRODUZIDO;
                itemPedidoNovo.CODIGOCOLABORADORPRODUZIDO = itemPedidoAntigo.CODIGOCOLABORADORPRODUZIDO;
                itemPedidoNovo.CODIGOCOLABORADORENTREGUE = itemPedidoAntigo.CODIGOCOLABORADORENTREGUE;

                // Each child of the new item takes the old parent's values, not those of any child
                // of the old item, so every child ends up matching the old parent.
                foreach (var item in itemPedidoNovo.ITENSPEDIDOFILHOS)
                {
                    item.IMPRESSO = itemPedidoAntigo.IMPRESSO;
                    item.DATAHORAENTREGUE = itemPedidoAntigo.DATAHORAENTREGUE;
                    item.DATAHORAPRODUZIDO = itemPedidoAntigo.DATAHORAPRODUZIDO;
                    item.CODIGOCOLABORADORPRODUZIDO = itemPedidoAntigo.CODIGOCOLABORADORPRODUZIDO;
                    item.CODIGOCOLABORADORENTREGUE = itemPedidoAntigo.CODIGOCOLABORADORENTREGUE;
                }

                // Only the new item is passed to Modify; the old item is read and left unchanged.
                Options.Unit.PedidoItem.Modify(itemPedidoNovo);

                return new ExecutionResponse();
            }
            catch (DbUpdateException exception)
            {
                // Database update failures are logged and wrapped like any other exception; the
                // null-conditional call skips logging when no Logger is set.
                Logger?.WriteException(exception);

                return new ExecutionResponse(exception);
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);

                return new ExecutionResponse(exception);
            }
        }

        #endregion

    }
}
