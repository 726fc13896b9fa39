/*
 * Changes an order's status through the order-status service. It passes the requestClosing flag in
 * and the service's boolean result back unchanged.
 */
using ComandaApp.Application.Services.Orders.ChangeOrderStatus;
using ComandaApp.Exception;

namespace ComandaApp.Application.UseCases.Tables.UpdateStatus
{
    public class UpdateTableStatusUseCase : IUpdateTableStatusUseCase
    {
        private readonly IChangeOrderStatusService _changeOrderStatus;

        public UpdateTableStatusUseCase(IChangeOrderStatusService changeOrderStatus)
        {
            _changeOrderStatus = changeOrderStatus;
        }

        public async Task<bool> Execute(int orderId, bool requestClosing)
        {
            // Only zero is rejected here, with a bad-request error, before the service is called;
            // a negative id still reaches the service.
            if (orderId == 0)
            {
                throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ID_REQUIRED);
            }

            return await _changeOrderStatus.ChangeOrderStatus(orderId, requestClosing); 
        }
    }
}
