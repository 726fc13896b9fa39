/*
 * Guards order operations by checking two things: that the acting user exists and has an open
 * cashier, and that the order is neither closed nor deleted and still has an amount left to pay.
 * Each check throws a ConsumerException with a BadRequest or NotFound message on failure and
 * returns nothing on success. CheckOrderAndCashierOpen runs the cashier checks first, so a user
 * without a cashier gets that error even when the order is also invalid.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Repositories.Payments;
using ComandaApp.Domain.Repositories.Users;
using ComandaApp.Domain.Services.Base.Interfaces;
using ComandaApp.Exception;

namespace ComandaApp.Domain.Services.Base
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

        public async Task CheckOrderAndCashierOpen(User user, int orderId)
        {
            await ValidateCashierOpen(user);
            await ValidateOrder(orderId);
        }

        public async Task ValidateCashierOpen(User user)
        {
            // The user is looked up again by username, while the cashier lookup below uses the id
            // from the object passed in.
            var userToken = await _userRepository.GetUserByUsername(user.Username);
            if (userToken == null)
                throw ConsumerException.BadRequest(ResourceErrorMessages.USER_NOT_ACTIVE);

            var cashier = await _generalSystemRepository.GetCashierByUserIdAsync(user.Id);
            if (cashier == null)
                throw ConsumerException.BadRequest(ResourceErrorMessages.CASHIER_NOT_OPEN);
        }

        public async Task ValidateOrder(int orderId)
        {
            var order = (await _orderRepository.GetOrderByIdAsync(orderId, true)) ??
                throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);

            ValidateOrderStatus(order);

            await ValidateRemainingPaymentValue(order);
        }

        private static void ValidateOrderStatus(Order order)
        {
            // When both dates are set, the closed error is raised before the deleted one.
            if (order.CloseDate != null)
                throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ALREADY_CLOSED);

            if (order.DeleteDate != null)
                throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_DELETED);
        }

        private async Task ValidateRemainingPaymentValue(Order order)
        {
            var payments = await _paymentRepository.GetPaymentMethod(order.Id);

            // The paid amount is the sum of the listed payment values plus the repository's order
            // total. For example, payments of 30 and 20 plus a total of 10 give 60, which rejects
            // an order whose TotalValue is 60 or less. A null TotalValue counts as zero.
            decimal? totalValue = payments.Sum(payment => payment.Value)
                + await _paymentRepository.GetTotalByOrderIdAsync(order.Id);

            if (totalValue >= order.TotalValue.GetValueOrDefault())
                throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_NO_REMAINING_VALUE);
        }
    }
}
