/*
 * Rejects an order that cannot take new items. The checks run in order: table-number mismatch,
 * closed, deleted, account requested. The first one that fails throws a bad-request error.
 */
using ComandaApp.Exception;
using ComandaApp.Domain.Entities;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers
{
    public class ValidationHelper
    {
        /// <summary>
        /// Valida se o pedido é válido para uso.
        /// </summary>
        /// <param name="order">Pedido a validar</param>
        public static void ValidateOrder(Order order, int numberTable)
        {
            // A numberTable of zero or less skips this check. Example: order 12 passes with 0 and
            // fails with 7.
            if (order.Number != numberTable && numberTable > 0)
            {
                throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_NUMBER_TABLE_MISMATCH);
            }

            if (order.CloseDate.HasValue)
            {
                throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ALREADY_CLOSED);
            }

            if (order.DeleteDate.HasValue)
            {
                throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_DELETED);
            }

            // Only the value 'S' blocks the order.
            if (order.RequestedAccount == 'S')
            {
                throw ConsumerException.BadRequest(ResourceErrorMessages.ACCOUNT_REQUESTED_REOPEN_TO_MODIFY);
            }
        }
    }
}
