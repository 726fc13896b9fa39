/*
 * Persists one customized, fractioned product order as a tree of order items. A zero-priced
 * grouper row sits at the top, with the global complements and one row per flavor under it, and
 * each flavor's own complements under that flavor; child items are stored with no parent.
 * ProcessCustomizedProductAsync validates the request and loads names for every product detail id
 * involved in one batch. It saves the grouper first so its Id can parent later rows, then
 * processes complements, flavors and child items, and finally writes the totals back onto the
 * grouper. Each row is committed on its own before its Id is used for wizard options, promotions
 * or stock movements.
 */
using ComandaApp.Application.Common.Aggregates;
using ComandaApp.Application.Common.Extensions;
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Exception;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers;

/// <summary>
/// The constructor parameters are kept in readonly fields, and the private methods below share
/// them.
/// </summary>
public class CustomizedProductHelper(
    IUnitOfWork unitOfWork,
    IReadOnlyProductRepository productRepository,
    ISystemRepository systemRepository,
    ProductNameHelper productNameHelper,
    CalculationsHelper calculationsHelper,
    ItemCreationHelper itemCreationHelper,
    StockMovementHelper stockMovementHelper,
    PromotionHelper promotionHelper,
    WizardOptionHelper wizardOptionHelper
)
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly IReadOnlyProductRepository _productRepository = productRepository;
    private readonly ISystemRepository _systemRepository = systemRepository;
    private readonly ProductNameHelper _productNameHelper = productNameHelper;
    private readonly CalculationsHelper _calculationsHelper = calculationsHelper;
    private readonly ItemCreationHelper _itemCreationHelper = itemCreationHelper;
    private readonly StockMovementHelper _stockMovementHelper = stockMovementHelper;
    private readonly PromotionHelper _promotionHelper = promotionHelper;
    private readonly WizardOptionHelper _wizardOptionHelper = wizardOptionHelper;

    /// <summary>
    /// Validation runs before any write, so a rejected request saves nothing. The grouper must be
    /// committed before complements and flavors, because they use savedAgrupador.Id as their
    /// ParentId. The grouper is then updated a second time once the totals are known.
    /// </summary>
    public async Task ProcessCustomizedProductAsync(
        int orderId,
        OrderItemRequest item,
        User user,
        DateTime serverDateTime)
    {
        ValidateCustomFlavors(item);

        // This list may hold duplicate ids, since validation requires one flavor to reuse the
        // grouper's ProductDetailId.
        var allProductIds = new List<int> { item.ProductDetailId };
        allProductIds.AddRange(item.Complements.Select(c => c.ProductDetailId));
        allProductIds.AddRange(item.ChildItems.Select(c => c.ProductDetailId));
        foreach (var flavor in item.CustomFlavors)
        {
            allProductIds.Add(flavor.ProductDetailId);
            allProductIds.AddRange(flavor.ComplementFlavors.Select(c => c.ProductDetailId));
        }
        var namesCache = await _productNameHelper.GetProductNamesBatchAsync(allProductIds);

        // A missing grouper detail throws NotFound, and at that point no order item has been
        // written yet.
        var productDetail = await _productRepository.GetProductDetailsIdAsync(item.ProductDetailId)
            ?? throw ConsumerException.NotFound("ProductDetail do agrupador não encontrado");

        var grouperName = FormatGrouperName(productDetail, item);

        // All grouper prices start at zero; its values are filled in later from the complement and
        // flavor totals.
        var grouperAggregate = new ProductCalculationAggregates
        {
            ProductDetail = productDetail,
            UnitPrice = 0,
            CostPrice = 0,
            TotalPrice = 0,
            HasPromotion = false
        };

        // The productId 0, quantity 0 and CustomizedProductSize arguments make ItemCreationHelper
        // keep grouperName instead of building a name from the product.
        var grouperItem = _itemCreationHelper.CreateOrderItem(
            orderId, 0, item.ProductDetailId, grouperName, 0,
            item.FreeObservation, user, grouperAggregate, 0, 0, (int)OrderItemTypes.CustomizedProductSize, serverDateTime);

        // Changes are saved here so the grouper's Id can be used as the parent of the rows that
        // follow.
        var savedAgrupador = await _unitOfWork.AddWithoutCommitAsync(grouperItem);
        await _unitOfWork.SaveChangesAsync();

        var globalComplementValue = 0m;
        if (item.Complements.Count > 0)
        {
            var complementCalculations = await _calculationsHelper.CalculateComplementsAsync(item.Complements);
            globalComplementValue = await ProcessGlobalComplementsAsync(
                savedAgrupador.Id, orderId, item.Complements, complementCalculations, namesCache, user, serverDateTime);
        }

        var totalFlavorsValue = await ProcessFlavorsAsync(
            savedAgrupador.Id, orderId, item.CustomFlavors, namesCache, user, serverDateTime);

        if (item.ChildItems.Count > 0)
        {
            // Child items get their own calculations. They are saved without a parent, and their
            // values are not added to the grouper.
            var childCalculations = await _calculationsHelper.CalculateChildItemsAsync(item.ChildItems, orderId);
            await ProcessIndependentChildItemsAsync(orderId, item.ChildItems, childCalculations, namesCache, user, serverDateTime);
        }

        // Worked example: global complements total 3.00 and flavors (including their complements)
        // total 40.00. The grouper then gets ItemValue 0, ComplementValue 3.00, ChildValue 40.00
        // and TotalValue 43.00.
        savedAgrupador.ItemValue = 0;
        savedAgrupador.ComplementValue = globalComplementValue;
        savedAgrupador.ChildValue = totalFlavorsValue;

        savedAgrupador.TotalValue = globalComplementValue + totalFlavorsValue;

        await _unitOfWork.UpdateAsync(savedAgrupador);
        await _unitOfWork.SaveChangesAsync();
    }

    /// <summary>
    /// The name is built from the size's customized product and the size description; both must be
    /// loaded. Worked example: "Pizza" and "Grande" with two flavors and no wizard give "Pizza
    /// Grande - 2 Sabores". When any complement or child has both QuestionId and OptionId set, the
    /// flavor count is left out.
    /// </summary>
    private static string FormatGrouperName(ProductDetail productDetail, OrderItemRequest item)
    {
        var hasWizardComplement = item.Complements.Any(x => x.QuestionId > 0 && x.OptionId > 0);
        var hasWizardChild = item.ChildItems.Any(x => x.QuestionId > 0 && x.OptionId > 0);

        var flavorsCount = item.CustomFlavors.Count;

        var productSize = productDetail.ProductSize;

        if (hasWizardComplement || hasWizardChild)
        {
            var baseName = productSize.CustomizedProduct.Description;
            var sizeName = productSize.Description;
            return $"{baseName} {sizeName}".Trim();
        }

        var productName = productSize.CustomizedProduct.Description;
        var sizeDesc = productSize.Description;

        if (flavorsCount > 1)
        {
            return $"{productName} {sizeDesc} - {flavorsCount} Sabores".Trim();
        }

        return $"{productName} {sizeDesc}".Trim();
    }

    /// <summary>
    /// With one flavor or fewer, the name is returned unchanged. Worked example: two flavors turn
    /// "Mussarela" into "1/2 Mussarela", and five flavors give "1/5 Mussarela".
    /// </summary>
    private static string FormatFlavorName(string baseName, int totalFlavors)
    {
        if (totalFlavors <= 1) return baseName;

        var fractionPrefix = totalFlavors switch
        {
            2 => "1/2",
            3 => "1/3",
            4 => "1/4",
            _ => $"1/{totalFlavors}"
        };

        return $"{fractionPrefix} {baseName}";
    }

    /// <summary>
    /// Each complement is saved under the grouper, and the method returns the sum of their
    /// calculated TotalPrice. The calculations list must line up with complements by index. A
    /// wizard option is saved only when OptionId is positive, and a promotion is linked only when
    /// HasPromotion is set and a PromotionId is present.
    /// </summary>
    private async Task<decimal> ProcessGlobalComplementsAsync(
        int parentItemId,
        int orderId,
        List<ComplementRequest> complements,
        List<ProductCalculationAggregates> calculations,
        Dictionary<int, string> namesCache,
        User user,
        DateTime serverDateTime)
    {
        var total = 0m;

        for (int i = 0; i < complements.Count; i++)
        {
            var complement = complements[i];
            var calculation = calculations[i];
            var compName = ProductNameHelper.GetNameOrFallback(namesCache, complement.ProductDetailId);

            var item = _itemCreationHelper.CreateOrderItem(
                orderId, calculation.ProductDetail.ProductId, complement.ProductDetailId,
                compName, complement.Quantity, null, user, calculation,
                0, 0, (int)OrderItemTypes.Complement, serverDateTime,
                parentItemId);

            var saved = await _unitOfWork.AddWithoutCommitAsync(item);
            await _unitOfWork.SaveChangesAsync();

            if (complement.OptionId > 0)
            {
                await _wizardOptionHelper.SaveOrderItemWizardOptionAsync(saved.Id, complement.OptionId);
            }

            if (calculation.HasPromotion && calculation.PromotionId.HasValue)
            {
                await _promotionHelper.AddPromotionToItemAsync(saved.Id, calculation.PromotionId.Value);
            }

            await _stockMovementHelper.ProcessStockMovementAsync(saved, user.Id, serverDateTime);

            total += calculation.TotalPrice;
        }

        return total;
    }

    /// <summary>
    /// Child items are saved with a null parent, so they become top-level order items. Their type
    /// comes from DetermineChildItemType. Unlike complements, the wizard option is saved for every
    /// child whatever its OptionId.
    /// </summary>
    private async Task ProcessIndependentChildItemsAsync(
        int orderId,
        List<ChildItemRequest> childItems,
        List<ProductCalculationAggregates> calculations,
        Dictionary<int, string> namesCache,
        User user,
        DateTime serverDateTime)
    {
        for (int i = 0; i < childItems.Count; i++)
        {
            var child = childItems[i];
            var calculation = calculations[i];
            var childName = ProductNameHelper.GetNameOrFallback(namesCache, child.ProductDetailId);

            var childType = DetermineChildItemType(calculation.ProductDetail);

            var item = _itemCreationHelper.CreateOrderItem(
                orderId, calculation.ProductDetail.ProductId, child.ProductDetailId,
                childName, child.Quantity, null, user, calculation,
                0, 0, (int)childType, serverDateTime, null);

            var saved = await _unitOfWork.AddWithoutCommitAsync(item);
            await _unitOfWork.SaveChangesAsync();

            await _wizardOptionHelper.SaveOrderItemWizardOptionAsync(saved.Id, child.OptionId);

            if (calculation.HasPromotion && calculation.PromotionId.HasValue)
            {
                await _promotionHelper.AddPromotionToItemAsync(saved.Id, calculation.PromotionId.Value);
            }

            await _stockMovementHelper.ProcessStockMovementAsync(saved, user.Id, serverDateTime);
        }
    }

    /// <summary>
    /// Returns the combined TotalValue of all flavor rows, with each flavor's complements included.
    /// The calculations must line up with flavors by index.
    /// </summary>
    private async Task<decimal> ProcessFlavorsAsync(
        int agrupadorId,
        int orderId,
        List<FlavorRequest> flavors,
        Dictionary<int, string> namesCache,
        User user,
        DateTime serverDateTime)
    {
        var flavorCalculations = await _calculationsHelper.CalculateFlavorsAsync(flavors, orderId);

        // When the highest-price setting is on and there is more than one flavor, every flavor is
        // priced at the highest unit price. Worked example: halves at 40 and 50 both become 50, so
        // the pizza totals 0.5×50 + 0.5×50 = 50.00.
        var useMaxPriceValue = await UseMaxPriceValuePizzaAsync();
        if (useMaxPriceValue && flavorCalculations.Count > 1)
        {
            var maxUnitPrice = flavorCalculations.Max(c => c.UnitPrice);
            foreach (var calc in flavorCalculations)
            {
                calc.UnitPrice = maxUnitPrice;
            }
        }

        var totalPizzaPrice = 0m;
        // The pizza total is the sum of each flavor's rounded UnitPrice × Quantity, computed
        // before any row is built.
        for (int i = 0; i < flavors.Count; i++)
        {
            var calc = flavorCalculations[i];
            totalPizzaPrice += Math.Round(calc.UnitPrice * flavors[i].Quantity, 2);
        }

        var accumulatedValue = 0m;
        var totalFlavorsValue = 0m;

        for (int i = 0; i < flavors.Count; i++)
        {
            var flavor = flavors[i];
            var calculation = flavorCalculations[i];
            var productName = ProductNameHelper.GetNameOrFallback(namesCache, flavor.ProductDetailId);

            productName = FormatFlavorName(productName, flavors.Count);

            var complementCalcs = await _calculationsHelper
                .CalculateComplementFlavorsAsync(flavor.ComplementFlavors);

            // The complement total is computed before the flavor row so it can go into
            // ComplementValue. The same calculations are then passed on to
            // ProcessFlavorComplementsAsync.
            var complementTotal = Math.Round(complementCalcs.Sum(c => c.TotalPrice), 2);

            decimal itemValue;
            // The last flavor takes what remains of totalPizzaPrice after the earlier flavors, so
            // the flavor ItemValues add up exactly to totalPizzaPrice.
            if (i == flavors.Count - 1)
            {
                itemValue = totalPizzaPrice - accumulatedValue;
            }
            else
            {
                itemValue = Math.Round(calculation.UnitPrice * flavor.Quantity, 2);
                accumulatedValue += itemValue;
            }

            // The row is built directly rather than through ItemCreationHelper, so the
            // fraction-prefixed name and the split ItemValue are kept.
            var flavorItem = new OrderItem
            {
                OrderId = orderId,
                ProductDetailId = flavor.ProductDetailId,
                ParentId = agrupadorId,
                OrderItemTypeId = (byte)OrderItemTypes.FractionedProduct,
                Quantity = flavor.Quantity,
                UnitValue = calculation.UnitPrice,
                CostPrice = calculation.CostPrice,
                ItemValue = itemValue,
                ComplementValue = complementTotal,
                ChildValue = 0,
                TotalValue = itemValue + complementTotal,
                ProductName = productName,
                Details = flavor.FreeObservation ?? string.Empty,
                CollaboratorId = user.ContactId,
                RegistrationDateTime = serverDateTime,
                Printed = 'N',
                TableJunction = 'N',
                PrintedConsumptionForm = 'N',
                OrderOriginId = 2
            };

            var savedFlavor = await _unitOfWork.AddWithoutCommitAsync(flavorItem);
            await _unitOfWork.SaveChangesAsync();

            if (calculation.HasPromotion && calculation.PromotionId.HasValue)
            {
                await _promotionHelper.AddPromotionToItemAsync(savedFlavor.Id, calculation.PromotionId.Value);
            }

            await _stockMovementHelper.ProcessStockMovementAsync(savedFlavor, user.Id, serverDateTime);

            // Flavor complements are parented to the saved flavor row, which is why they can only
            // be written after it.
            if (flavor.ComplementFlavors.Count > 0)
            {
                await ProcessFlavorComplementsAsync(
                    savedFlavor.Id, orderId, flavor.ComplementFlavors, complementCalcs, namesCache, user, serverDateTime);
            }

            totalFlavorsValue += flavorItem.TotalValue;
        }

        return totalFlavorsValue;
    }

    /// <summary>
    /// Returns false when there is no configuration or the setting is null. Otherwise the setting
    /// counts as enabled when, trimmed and upper-cased, it equals "S", "TRUE" or "1".
    /// </summary>
    public async Task<bool> UseMaxPriceValuePizzaAsync()
    {
        var config = await _systemRepository.GetConfigurationSystemAsync();
        if (config == null) return false;

        var valor = config.PizzaHighestValue?.ToUpper()?.Trim();
        return valor == "S" || valor == "TRUE" || valor == "1";
    }

    /// <summary>
    /// Saves each flavor complement under its flavor row and records a stock movement, but no
    /// wizard option or promotion. The calculations must line up with complementFlavors by index.
    /// </summary>
    private async Task ProcessFlavorComplementsAsync(
        int flavorItemId,
        int orderId,
        List<ComplementCommonRequest> complementFlavors,
        List<ProductCalculationAggregates> calculations,
        Dictionary<int, string> namesCache,
        User user,
        DateTime serverDateTime)
    {
        for (int i = 0; i < complementFlavors.Count; i++)
        {
            var comp = complementFlavors[i];
            var calculation = calculations[i];
            var compName = ProductNameHelper.GetNameOrFallback(namesCache, comp.ProductDetailId);

            var item = _itemCreationHelper.CreateOrderItem(
                orderId, calculation.ProductDetail.ProductId, comp.ProductDetailId,
                compName, comp.Quantity, null, user, calculation,
                0, 0, (int)OrderItemTypes.Complement, serverDateTime,
                flavorItemId);

            var saved = await _unitOfWork.AddWithoutCommitAsync(item);
            await _unitOfWork.SaveChangesAsync();

            await _stockMovementHelper.ProcessStockMovementAsync(saved, user.Id, serverDateTime);
        }
    }

    /// <summary>
    /// Maps the product type to an item type: Services gives Service, and any other type, or a
    /// missing Product, gives Product.
    /// </summary>
    private static OrderItemTypes DetermineChildItemType(Domain.Entities.ProductDetail productDetail)
    {
        if (productDetail.Product == null)
            return OrderItemTypes.Product;

        return productDetail.Product.ProductTypeId switch
        {
            (int)ProductTypes.Product => OrderItemTypes.Product,
            (int)ProductTypes.Services => OrderItemTypes.Service,
            _ => OrderItemTypes.Product
        };
    }

    /// <summary>
    /// Three rules must hold: there is at least one flavor; the flavor quantities sum to 1 within
    /// 0.01, so 0.33 × 3 = 0.99 passes but 0.5 + 0.4 fails; and one flavor shares the grouper's
    /// ProductDetailId.
    /// </summary>
    private static void ValidateCustomFlavors(OrderItemRequest item)
    {
        if (item.CustomFlavors == null || item.CustomFlavors.Count == 0)
            throw ConsumerException.BadRequest("Produto customizado deve ter ao menos 1 sabor");

        var totalFractions = item.CustomFlavors.Sum(f => f.Quantity);
        if (Math.Abs(totalFractions - 1.0m) > 0.01m)
            throw ConsumerException.BadRequest($"Soma das frações deve ser 1.0 (recebido: {totalFractions})");

        if (!item.CustomFlavors.Any(f => f.ProductDetailId == item.ProductDetailId))
            throw ConsumerException.BadRequest("Um dos sabores deve ter ProductDetailId igual ao do agrupador");
    }
}
