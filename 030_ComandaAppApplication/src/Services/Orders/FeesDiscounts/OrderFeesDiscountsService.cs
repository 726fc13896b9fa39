/*
 * Loads an order's fee and discount snapshot from its stored order, item totals, payments and
 * reward use, and saves a changed service fee or discount back to it. SaveAsync takes a snapshot
 * from LoadAsync plus a change already holding both percentage and value. It writes only fee,
 * discount and total fields, and then queues a notice that the order's total changed.
 */
using ComandaApp.Application.Services.Base.Interfaces;
using ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers;
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Repositories.Payments;
using ComandaApp.Domain.Repositories.Rewards;
using ComandaApp.Exception;
using Microsoft.Extensions.Logging;

namespace ComandaApp.Application.Services.Orders.FeesDiscounts;

public class OrderFeesDiscountsService : IOrderFeesDiscountsService
{
    private readonly IReadOnlyOrderRepository _orderRepository;
    private readonly IReadOnlyPaymentRepository _paymentRepository;
    private readonly IReadOnlyRewardsRepository _rewardsRepository;
    private readonly IMessageQueueService _messageQueue;
    private readonly OrderCalculationHelper _orderCalculationHelper;
    private readonly ILogger<OrderFeesDiscountsService> _logger;

    public OrderFeesDiscountsService(
        IReadOnlyOrderRepository orderRepository,
        IReadOnlyPaymentRepository paymentRepository,
        IReadOnlyRewardsRepository rewardsRepository,
        IMessageQueueService messageQueue,
        OrderCalculationHelper orderCalculationHelper,
        ILogger<OrderFeesDiscountsService> logger)
    {
        _orderRepository = orderRepository;
        _paymentRepository = paymentRepository;
        _rewardsRepository = rewardsRepository;
        _messageQueue = messageQueue;
        _orderCalculationHelper = orderCalculationHelper;
        _logger = logger;
    }

    public async Task<OrderFeesDiscounts> LoadAsync(int orderId)
    {
        // An unknown id raises a not-found error before any totals or payments are read.
        var order = await _orderRepository.GetOrderByIdAsync(orderId)
                    ?? throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);

        var totals = await _orderCalculationHelper.CalculateItens(orderId);

        // TotalPaid is the sum of both repository totals; Validate compares the new order total
        // against this sum.
        var totalPaid = await _paymentRepository.GetTotalPaymentsByOrderIdAsync(orderId)
                        + await _paymentRepository.GetTotalByOrderIdAsync(orderId);

        // ServiceValue and DiscountValue are recomputed from the stored percentage when it is
        // positive, and otherwise fall back to the stored total or 0. For example, 10 percent of a
        // 150 service base gives 15.00. The service uses ValueBaseCalculationService as its base
        // and the discount uses ValueBaseCalculationDiscount, while Calculate uses ItemsValue for
        // a newly entered discount.
        return new OrderFeesDiscounts
        {
            OrderId = order.Id,
            OrderNumber = order.Number,
            CloseDate = order.CloseDate,
            DeleteDate = order.DeleteDate,
            InvoiceIssued = order.InvoiceIssued,
            ItemsValue = totals.ValueTotalItens,
            ServiceBaseValue = totals.ValueBaseCalculationService,
            DeliveryValue = order.DeliveryAmount,
            IcmsExemptionValue = totals.ValueTotalIcmsExemption,
            IvaValue = order.IvaValue ?? 0m,
            IcmsExemptionDiscountTotal = order.IcmsExemptionDiscountTotal ?? 0m,
            TotalPaid = totalPaid,
            ServiceValue = OrderFeesDiscounts.ValueByPercentage(
                totals.ValueBaseCalculationService,
                order.ServiceTaxPercentage,
                order.ServiceFeeTotal ?? 0m),
            ServicePercentage = order.ServiceTaxPercentage,
            DiscountValue = OrderFeesDiscounts.ValueByPercentage(
                totals.ValueBaseCalculationDiscount,
                order.DiscountPercentage,
                order.DiscountTotal ?? 0m),
            DiscountPercentage = order.DiscountPercentage,
            HasCoupon = order.CouponId.HasValue,
            HasCashback = await _rewardsRepository.HasCashbackUsedInOrderAsync(orderId)
        };
    }

    /// <summary>
    /// Performs no checks of its own and writes whatever change it receives. Example: a discount
    /// change of 15 percent and 30 keeps the current service percentage and value and stores 15 and
    /// 30 as the discount.
    /// </summary>
    public async Task SaveAsync(
        OrderFeesDiscounts current,
        FeesDiscountsOption option,
        FeesDiscountsAmount change)
    {
        // Any option other than Discount sends the change to the service percentage and total
        // fields.
        var isDiscount = option == FeesDiscountsOption.Discount;

        // Gravação escopada no campo alterado: o percentual vai para o campo
        // calculado na baixa (ServiceTaxPercentage/DiscountPercentage) e o
        // outro percentual permanece como está.
        var order = new Order
        {
            Id = current.OrderId,
            ServiceTaxPercentage = isDiscount ? current.ServicePercentage : change.Percentage,
            ServiceFeeTotal = isDiscount ? current.ServiceValue : change.Value,
            DiscountPercentage = isDiscount ? change.Percentage : current.DiscountPercentage,
            DiscountTotal = isDiscount ? change.Value : current.DiscountValue,
            ItemsTotal = current.ItemsValue,
            TotalValue = current.CalculateOrderTotal(option, change)
        };

        // The partial Order holds only the id, fee, discount and total fields, and goes to
        // UpdateOrderFeesAndDiscountAsync rather than a general update.
        await _orderRepository.UpdateOrderFeesAndDiscountAsync(order);

        _logger.LogInformation(
            "[FeesDiscounts] Pedido {OrderId}: serviço {ServiceValue} ({ServicePercentage}%), desconto {DiscountValue} ({DiscountPercentage}%), total {TotalValue}",
            order.Id,
            order.ServiceFeeTotal,
            order.ServiceTaxPercentage,
            order.DiscountTotal,
            order.DiscountPercentage,
            order.TotalValue);

        // Queued only after the update completes, so a failed update sends no message.
        await _messageQueue.OrderMessage(order.Id, OrderChanges.ValorTotal, false);
    }
}
