/*
 * Holds a read-only snapshot of an order's amounts and applies the rules for changing its service
 * fee or discount. Calculate turns an entered percentage or value into a pair holding both.
 * Validate checks that pair against the order's locks and its resulting total, and
 * CalculateOrderTotal gives the total to store with it. Percentages convert to values at two
 * decimal places and values to percentages at four, both rounding midpoints away from zero.
 */
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Exception;

namespace ComandaApp.Application.Services.Orders.FeesDiscounts;

public readonly record struct FeesDiscountsAmount(decimal Percentage, decimal Value);

public sealed class OrderFeesDiscounts
{
    /// <summary>
    /// Only a non-null InvoiceIssued equal to 1 locks the order; null, 0 or any other value does
    /// not.
    /// </summary>
    private const short InvoiceIssuedFlag = 1;

    public int OrderId { get; init; }

    public int? OrderNumber { get; init; }

    public DateTime? CloseDate { get; init; }

    public DateTime? DeleteDate { get; init; }

    public short? InvoiceIssued { get; init; }

    public decimal ItemsValue { get; init; }

    public decimal ServiceBaseValue { get; init; }

    public decimal DeliveryValue { get; init; }

    public decimal IcmsExemptionValue { get; init; }

    public decimal IvaValue { get; init; }

    public decimal IcmsExemptionDiscountTotal { get; init; }

    public decimal TotalPaid { get; init; }

    public decimal ServiceValue { get; init; }

    public decimal? ServicePercentage { get; init; }

    public decimal DiscountValue { get; init; }

    public decimal? DiscountPercentage { get; init; }

    public bool HasCoupon { get; init; }

    public bool HasCashback { get; init; }

    /// <summary>
    /// False when the service base is zero or negative, which makes Validate reject any service fee
    /// change.
    /// </summary>
    public bool CanChargeService => ServiceBaseValue > 0;

    public string? DiscountBlockedReason
    {
        get
        {
            // A coupon is checked before cashback, so an order with both reports the coupon
            // reason.
            if (HasCoupon)
                return ResourceErrorMessages.DISCOUNT_BLOCKED_COUPON;

            if (HasCashback)
                return ResourceErrorMessages.DISCOUNT_BLOCKED_CASHBACK;

            return null;
        }
    }

    /// <summary>
    /// Checks run closed, deleted, then invoice; the first match wins, and null means the order may
    /// change.
    /// </summary>
    public string? ValidateOrderCanChange()
    {
        if (CloseDate.HasValue)
            return ResourceErrorMessages.ORDER_ALREADY_CLOSED;

        if (DeleteDate.HasValue)
            return ResourceErrorMessages.ORDER_DELETED;

        if (InvoiceIssued is InvoiceIssuedFlag)
            return string.Format(
                ResourceErrorMessages.ORDER_INVOICE_ISSUED_VALUES_LOCKED,
                OrderId);

        return null;
    }

    /// <summary>
    /// Example: items 100, service 10, delivery 5, discount 20 and exemption 0 give 95. Unlike
    /// CalculateOrderTotal it leaves out IvaValue and subtracts IcmsExemptionValue rather than
    /// IcmsExemptionDiscountTotal.
    /// </summary>
    public decimal CalculateCorrectedTotal(decimal serviceValue, decimal discountValue)
    {
        return ItemsValue
               + serviceValue
               + DeliveryValue
               - discountValue
               - IcmsExemptionValue;
    }

    public FeesDiscountsAmount Calculate(
        FeesDiscountsOption option,
        FeesDiscountsField field,
        decimal amount)
    {
        // A discount is a share of ItemsValue, a service fee a share of ServiceBaseValue.
        var baseValue = option == FeesDiscountsOption.Discount
            ? ItemsValue
            : ServiceBaseValue;

        if (field == FeesDiscountsField.Percentage)
            return new FeesDiscountsAmount(
                amount,
                CalculateValue(baseValue, amount));

        // Example: a discount of 30 on items of 200 gives 30 / 200 * 100 = 15.0000 percent. A zero
        // base yields 0 percent instead of dividing by zero, while the value is kept as entered.
        var percentage = baseValue == 0
            ? 0m
            : Math.Round(
                amount / baseValue * 100m,
                4,
                MidpointRounding.AwayFromZero);

        return new FeesDiscountsAmount(percentage, amount);
    }

    public string? Validate(
        FeesDiscountsOption option,
        FeesDiscountsAmount change)
    {
        // Desconto é travado por cupom ou cashback.

        if (option == FeesDiscountsOption.Discount)
        {
            if (DiscountBlockedReason is not null)
                return DiscountBlockedReason;

            if (change.Value < 0m)
                return ResourceErrorMessages.DISCOUNT_VALUE_NEGATIVE;

            if (change.Percentage < 0m)
                return ResourceErrorMessages.DISCOUNT_PERCENTAGE_NEGATIVE;
        }
        else
        {
            if (!CanChargeService)
                return ResourceErrorMessages.SERVICE_FEE_ALL_ITEMS_EXEMPT;

            if (change.Value < 0m)
                return ResourceErrorMessages.SERVICE_FEE_VALUE_NEGATIVE;

            if (change.Percentage < 0m)
                return ResourceErrorMessages.SERVICE_FEE_PERCENTAGE_NEGATIVE;
        }

        // The changed amount replaces its own side of the total and the stored amount of the other
        // side is kept. A negative total is reported before the below-paid check, and both amounts
        // in that message are formatted with n2 under the current culture.
        var correctedTotal = option == FeesDiscountsOption.Discount
            ? CalculateCorrectedTotal(ServiceValue, change.Value)
            : CalculateCorrectedTotal(change.Value, DiscountValue);

        // A comanda nunca pode cobrar um valor abaixo de zero.
        if (correctedTotal < 0m)
            return ResourceErrorMessages.FEES_DISCOUNTS_NEGATIVE_TOTAL;

        // O cliente já pagou acima do saldo novo: o pedido ficaria com
        // pagamentos maiores que o total.
        if (correctedTotal < TotalPaid)
            return string.Format(
                option == FeesDiscountsOption.Discount
                    ? ResourceErrorMessages.FEES_DISCOUNTS_BELOW_PAID
                    : ResourceErrorMessages.FEES_DISCOUNTS_SERVICE_BELOW_PAID,
                TotalPaid.ToString("n2"),
                correctedTotal.ToString("n2"));

        return null;
    }

    public decimal CalculateOrderTotal(
        FeesDiscountsOption option,
        FeesDiscountsAmount change)
    {
        // Example: items 100, a service change of 12, delivery 5, IVA 3, a stored discount of 10
        // and an exemption discount of 0 give 110.
        var serviceValue = option == FeesDiscountsOption.ServiceFee
            ? change.Value
            : ServiceValue;
        var discountValue = option == FeesDiscountsOption.Discount
            ? change.Value
            : DiscountValue;

        return ItemsValue
               + serviceValue
               + DeliveryValue
               + IvaValue
               - discountValue
               - IcmsExemptionDiscountTotal;
    }

    /// <summary>
    /// Reaplica percentual sobre a base quando ele existe; sem percentual,
    /// mantém o valor já persistido.
    /// </summary>
    public static decimal ValueByPercentage(
        decimal baseValue,
        decimal? percentage,
        decimal storedValue)
    {
        // A null percentage makes the comparison false, as do zero and negative ones, so the
        // stored value is kept in all those cases.
        return percentage > 0m
            ? CalculateValue(baseValue, percentage.Value)
            : storedValue;
    }

    private static decimal CalculateValue(decimal baseValue, decimal percentage)
    {
        // Example: a base of 0.25 at 10 percent gives 0.025, which rounds to 0.03; a base of 33.33
        // at 10 percent gives 3.333, which rounds to 3.33.
        return Math.Round(
            baseValue * (percentage / 100m),
            2,
            MidpointRounding.AwayFromZero);
    }
}
