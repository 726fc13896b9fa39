/*
 * Sets or clears the flags that ask for an order's bill, after checking that the order exists, is
 * not deleted and is not closed. When closing is requested, a system setting decides whether
 * printing is requested as well. The order is then updated and saved through the unit of work.
 */
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Exception;

namespace ComandaApp.Application.Services.Orders.ChangeOrderStatus
{
    public class ChangeOrderStatusService : IChangeOrderStatusService
    {
        private readonly ISystemRepository _generalSystemRepository;
        private readonly IReadOnlyOrderRepository _orderRepository;
        private readonly IUnitOfWork _unitOfWork;

        public ChangeOrderStatusService(
            ISystemRepository generalSystemRepository,
            IReadOnlyOrderRepository orderRepository,
            IUnitOfWork unitOfWork)
        {
            _generalSystemRepository = generalSystemRepository;
            _orderRepository = orderRepository;
            _unitOfWork = unitOfWork;
        }

        public async Task<bool> ChangeOrderStatus(int orderId, bool requestClosing)
        {
            var order = await _orderRepository.GetOrderByIdAsync(orderId, false) ??
                throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);

            // Deletion is checked before closing, so an order that is both deleted and closed
            // reports the deleted error.
            if (order.DeleteDate.HasValue)
                throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_DELETED);

            if (order.CloseDate.HasValue)
                throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ALREADY_CLOSED);

            // Requesting closing sets the account flag to 'S'. It sets the printing flag to 'S'
            // only when the configuration exists and has PrintBillWhenClosing 'S'; otherwise the
            // printing flag keeps its current value. Cancelling sets both flags to 'N'.
            if (requestClosing)
            {
                order.RequestedAccount = 'S'; 

                var config = await _generalSystemRepository.GetConfigurationSystemAsync();

                if (config != null && config.PrintBillWhenClosing == 'S')
                {
                    order.RequestedPrinting = 'S';
                }
            }
            else
            {
                order.RequestedAccount = 'N';
                order.RequestedPrinting = 'N';
            }

            await _unitOfWork.UpdateAsync(order);
            await _unitOfWork.SaveChangesAsync();

            // Returns true whenever it completes; every failure surfaces as an exception instead.
            return true;
        }

    }
}
