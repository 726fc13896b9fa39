/*
 * Guards operations on an order by throwing consumer exceptions when preconditions fail. It checks
 * that the user still exists and has an open cashier, that the order exists and is neither closed
 * nor deleted, and that the order still has an unpaid amount. Methods return nothing on success,
 * so callers rely solely on the absence of an exception.
 */
using ComandaApp.Application.Services.Base.Interfaces;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Repositories.Payments;
using ComandaApp.Domain.Repositories.Users;
using ComandaApp.Exception;

namespace ComandaApp.Application.Services.Base
{
    public class SystemValidatorService(
        ISystemRepository generalSystemRepository,
        IReadOnlyUserRepository userRepository,
        IReadOnlyOrderRepository orderRepository,
        IReadOnlyPaymentRepository paymentRepository) : ISystemValidatorService
    {
        private readonly ISystemRepository _generalSystemRepository = generalSystemRepository;
        private readonly IReadOnlyUserRepository _userRepository = userRepository;
        private readonly IReadOnlyOrderRepository _orderRepository = orderRepository;
        private readonly IReadOnlyPaymentRepository _paymentRepository = paymentRepository;

        /// <summary>
        /// The cashier check runs before any order lookup, so a user without an open cashier gets
        /// the cashier error even when the order is also invalid.
        /// </summary>
        public async Task CheckOrderAndCashierOpen(User user, int orderId)
        {
            await ValidateCashierOpen(user);
            await ValidateOrder(orderId);
        }

        public async Task ValidateCashierOpen(User user)
        {
            // The user is re-read by username, and a missing record is reported as an inactive
            // user.
            if (await _userRepository.GetUserByUsername(user.Username) == null)
            {
                throw ConsumerException.BadRequest(ResourceErrorMessages.USER_NOT_ACTIVE);
            }

            // An open cashier means the repository returned a cashier record for this user id.
            if (await _generalSystemRepository.GetCashierByUserIdAsync(user.Id) == null)
            {
                throw ConsumerException.BadRequest(ResourceErrorMessages.CASHIER_NOT_OPEN);
            }
        }

        public async Task ValidateOrder(int orderId)
        {
            var order = await _orderRepository.GetOrderByIdAsync(orderId, true) ?? throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);

            ValidateOrderStatus(order);
            await ValidateRemainingPaymentValue(order);
        }

        /// <summary>
        /// Closure is checked before deletion, so an order that is both closed and deleted reports
        /// as already closed.
        /// </summary>
        private static void ValidateOrderStatus(Order order)
        {
            if (order.CloseDate.HasValue)
            {
                throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ALREADY_CLOSED);
            }

            if (order.DeleteDate.HasValue)
            {
                throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_DELETED);
            }
        }


        /// <summary>
        /// Throws when the existing payments plus the repository's order total already cover the
        /// order value. For example, a 100 total with 60 in payments plus 40 gives 100, which is at
        /// least 100 and throws. A null TotalValue becomes 0, so any non-negative sum throws.
        /// </summary>
        private async Task ValidateRemainingPaymentValue(Order order)
        {
            var payments = await _paymentRepository.GetPaymentMethod(order.Id);
            var totalOrderValueMaxDiscount = await _paymentRepository.GetTotalByOrderIdAsync(order.Id);

            var totalPaymentsOrder = payments.Sum(payment => payment.Value) + totalOrderValueMaxDiscount;
            var totalValueOrder = order.TotalValue.GetValueOrDefault();

            if (totalPaymentsOrder >= totalValueOrder)
            {
                throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_NO_REMAINING_VALUE);
            }
        }
    }
}
