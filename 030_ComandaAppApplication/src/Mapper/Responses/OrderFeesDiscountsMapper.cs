/*
 * Copies the fees and discounts already computed for an order into the response type and adds the
 * caller-supplied canApply flag. That flag is the only field not taken from the source, and no
 * value is recalculated here.
 */
using ComandaApp.Application.Services.Orders.FeesDiscounts;
using ComandaApp.Contracts.Responses.Orders;

namespace ComandaApp.Application.Mapper.Responses;

public static class OrderFeesDiscountsMapper
{
    /// <summary>
    /// Every member of values is read directly, so a null values throws a NullReferenceException on
    /// the first access.
    /// </summary>
    public static OrderFeesDiscountsResponse ToResponse(this OrderFeesDiscounts values, bool canApply)
    {
        return new OrderFeesDiscountsResponse
        {
            OrderId = values.OrderId,
            OrderNumber = values.OrderNumber,
            CanApply = canApply,
            ItemsValue = values.ItemsValue,
            ServiceBaseValue = values.ServiceBaseValue,
            DeliveryValue = values.DeliveryValue,
            IcmsExemptionValue = values.IcmsExemptionValue,
            TotalPaid = values.TotalPaid,
            ServiceValue = values.ServiceValue,
            ServicePercentage = values.ServicePercentage,
            DiscountValue = values.DiscountValue,
            DiscountPercentage = values.DiscountPercentage,
            CanChargeService = values.CanChargeService,
            DiscountBlockedReason = values.DiscountBlockedReason
        };
    }
}
