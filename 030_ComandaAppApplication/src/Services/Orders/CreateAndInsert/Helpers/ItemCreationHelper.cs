/*
 * Builds an unsaved OrderItem from a price calculation, and callers persist it themselves. Values
 * are rounded to two places with midpoints away from zero. The display name comes from the
 * product, its size, the flavor count and the promotion state, except for customized-size
 * groupers, which keep the caller's name.
 */
using ComandaApp.Application.Common.Aggregates;
using ComandaApp.Application.Common.Extensions;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers;

public class ItemCreationHelper
{
    /// <summary>
    /// Worked example: a UnitPrice of 2.125 with quantity 1 gives ItemValue 2.13. TotalValue adds
    /// complementSum and childSum, then rounds again. A non-null parentId marks the item as a
    /// complement or child, which suppresses the promo suffix.
    /// </summary>
    public OrderItem CreateOrderItem(
        int orderId,
        int productId,
        int productDetailId,
        string productName,
        decimal quantity,
        string? freeObservation,
        User user,
        ProductCalculationAggregates calculation,
        decimal complementSum,
        decimal childSum,
        int itemType,
        DateTime serverDateTime,
        int? parentId = null,
        int quantityFlavores = 0)
    {
        var itemValue = Math.Round(calculation.UnitPrice * quantity, 2, MidpointRounding.AwayFromZero);
        var totalValue = Math.Round(itemValue + complementSum + childSum, 2, MidpointRounding.AwayFromZero);

        var isComplementOrChild = parentId.HasValue;
        var formattedProductName = FormatProductName(calculation, quantity, quantityFlavores, isComplementOrChild);
        // Only this grouper shape (productId 0, quantity 0, a positive detail id,
        // CustomizedProductSize) uses the productName argument. In every other case that argument
        // is ignored.
        if (productId == 0
            && quantity == 0
            && productDetailId > 0
            && itemType == (int)OrderItemTypes.CustomizedProductSize)
        {
            formattedProductName = productName;
        }

        var item = new OrderItem
        {
            OrderId = orderId,
            Quantity = quantity,
            UnitValue = calculation.UnitPrice,
            CostPrice = calculation.CostPrice,
            ProductDetailId = productDetailId,
            ParentId = parentId,
            OrderItemTypeId = itemType,
            ItemValue = itemValue,
            ComplementValue = complementSum,
            ChildValue = childSum,
            TotalValue = totalValue,
            ProductName = formattedProductName,
            Details = freeObservation?.Truncate(250) ?? string.Empty,
            CollaboratorId = user.ContactId,
            RegistrationDateTime = serverDateTime,
            Printed ='N',
            TableJunction = 'N',
            PrintedConsumptionForm = 'N',
            OrderOriginId = 2
        };
        return item;
    }

    /// <summary>
    /// Uses "Produto" when the product is missing. It adds a fraction prefix only for more than one
    /// flavor and wraps the name as "customized name size" when a size exists. It appends "
    /// (promo)" only to top-level items whose applied promotion is not WIZARD_PROMO. Worked
    /// example: "Calabresa" with two flavors and size "Grande" of "Pizza" becomes "Pizza 1/2
    /// Calabresa Grande".
    /// </summary>
    private string FormatProductName(
        ProductCalculationAggregates calculation,
        decimal quantity,
        int totalFlavors = 0,
        bool isComplementOrChild = false)
    {
        var productName = calculation.ProductDetail.Product?.Name ?? "Produto";

        if (totalFlavors > 1)
        {
            var fractionPrefix = totalFlavors switch
            {
                2 => "1/2",
                3 => "1/3",
                4 => "1/4",
                _ => $"1/{totalFlavors}"
            };

            productName = $"{fractionPrefix} {productName}";
        }

        if (calculation.ProductDetail.ProductSize != null)
        {
            var size = calculation.ProductDetail.ProductSize;
            var customizedProductName = size.CustomizedProduct.Description;
            var sizeName = size.Description;

            productName = $"{customizedProductName} {productName} {sizeName}".Trim();
        }

        if (!isComplementOrChild && calculation.IsPromotionApplied && calculation.PromotionType != "WIZARD_PROMO")
            productName += " (promo)";

        return productName;
    }

}
