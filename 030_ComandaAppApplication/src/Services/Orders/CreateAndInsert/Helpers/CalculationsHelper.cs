/*
 * Prices order lines from catalog data: each public method looks up product details through the
 * read-only repositories, rejects discontinued, deleted or paused products, and returns one
 * ProductCalculationAggregates per requested item with unit, cost and total prices plus promotion
 * markers. Main products and flavors go through CalculateWithPromotionAsync, which applies the
 * first currently active scheduled promotion. Wizard complements and child items may instead take
 * a wizard option's PromoPrice. Plain complements and combo complement flavors use the sale price.
 * List methods process items one at a time in input order, and the first failing item throws and
 * aborts the whole list.
 */
using ComandaApp.Application.Common.Aggregates;
using ComandaApp.Application.Services.Orders.CreateAndInsert.Extensions;
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Repositories.Promotions;
using ComandaApp.Exception;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers
{
    public class CalculationsHelper
    {
        /// <summary>
        /// Repositories are only read; the helper holds no per-order state, so one instance can
        /// price several requests.
        /// </summary>
        private readonly IReadOnlyProductRepository _productRepository;
        private readonly IReadOnlyPromotionRepository _promotionRepository;
        private readonly IReadOnlyWizardRepository _wizardRepository;
        private readonly IReadOnlyOrderItemRepository _orderItemRepository;

        public CalculationsHelper(
            IReadOnlyProductRepository productRepository,
            IReadOnlyPromotionRepository promotionRepository,
            IReadOnlyWizardRepository wizardRepository,
            IReadOnlyOrderItemRepository orderItemRepository)
        {
            _productRepository = productRepository;
            _promotionRepository = promotionRepository;
            _wizardRepository = wizardRepository;
            _orderItemRepository = orderItemRepository;
        }

        /// <summary>
        /// Adds up the quantities of the order's lines returned for this product detail, counting a
        /// null Quantity as 0; the int cast drops any fractional part of the sum, so 1.5 + 2 gives
        /// 3.
        /// </summary>
        public async Task<int> CountExistingItemsInOrderAsync(int orderId, int productDetailId)
        {
            var existingItems = await _orderItemRepository
                .GetOrderItemsForPromotionAsync(orderId, productDetailId);

            return (int)existingItems.Sum(i => i.Quantity ?? 0);
        }

        /// <summary>
        /// A missing detail throws NotFound before availability is checked, and availability is
        /// checked before any promotion lookup, so unavailable products never reach promotion
        /// pricing.
        /// </summary>
        public async Task<ProductCalculationAggregates> CalculateProductAsync(
            int productDetailId,
            decimal quantity,
            int orderId)
        {
            var productDetail = await _productRepository.GetProductDetailsIdAsync(productDetailId);
            if (productDetail == null)
            {
                throw ConsumerException.NotFound(ResourceErrorMessages.PRODUCT_NOT_FOUND);
            }

            ValidateProductAvailability(productDetail);

            return await CalculateWithPromotionAsync(productDetail, quantity, orderId);
        }

        /// <summary>
        /// Results keep the input order. An item counts as a wizard complement only when both
        /// QuestionId and OptionId are positive; if either is zero or negative, its option is
        /// ignored and it is priced at plain sale price.
        /// </summary>
        public async Task<List<ProductCalculationAggregates>> CalculateComplementsAsync(List<ComplementRequest> complements)
        {
            var calculations = new List<ProductCalculationAggregates>();

            foreach (var complement in complements)
            {
                ProductCalculationAggregates calculation;
                if (complement.QuestionId > 0 && complement.OptionId > 0)
                {
                    calculation = await CalculateWizardComplementAsync(complement.ProductDetailId, complement.Quantity, complement.OptionId);
                }
                else
                {
                    calculation = await CalculateComplementAsync(complement.ProductDetailId, complement.Quantity);
                }
                calculations.Add(calculation);
            }

            return calculations;
        }

        /// <summary>
        /// Unlike child items, a missing wizard option here throws NotFound instead of falling back
        /// to the sale price.
        /// </summary>
        private async Task<ProductCalculationAggregates> CalculateWizardComplementAsync(
            int productDetailId,
            int quantity,
            int optionId)
        {
            var productDetail = await _productRepository.GetProductDetailsIdAsync(productDetailId);
            if (productDetail == null)
            {
                throw ConsumerException.NotFound($"Complemento não encontrado: {productDetailId}");
            }

            ValidateProductAvailability(productDetail);

            var option = await _wizardRepository.GetWizardOptionByIdAsync(optionId);
            if (option == null)
            {
                throw ConsumerException.NotFound($"Opção de pergunta não encontrada: {optionId}");
            }

            decimal unitPrice;
            var hasPromotion = false;

            // A PromoPrice on the option replaces the sale price outright, for example PromoPrice
            // 4.50 with quantity 3 gives a total of 13.50; the total here is not rounded.
            if (option.PromoPrice.HasValue)
            {
                unitPrice = option.PromoPrice.Value;
                hasPromotion = true;
            }
            else
            {
                unitPrice = productDetail.SalePrice;
            }

            var totalPrice = unitPrice * quantity;

            return new ProductCalculationAggregates
            {
                ProductDetail = productDetail,
                UnitPrice = unitPrice,
                CostPrice = productDetail.CostPrice ?? 0,
                TotalPrice = totalPrice,
                HasPromotion = hasPromotion,
                PromotionType = hasPromotion ? "WIZARD_PROMO" : null,
                WizardOptionId = optionId,
                IsPromotionApplied = hasPromotion
            };
        }

        /// <summary>
        /// Plain sale price with no promotion lookup; the total is rounded to cents away from zero,
        /// e.g. 3.99 × 0.5 = 1.995 becomes 2.00, while UnitPrice stays unrounded.
        /// </summary>
        private async Task<ProductCalculationAggregates> CalculateComplementAsync(int productDetailId, decimal quantity)
        {
            var productDetail = await _productRepository.GetProductDetailsIdAsync(productDetailId);
            if (productDetail == null)
            {
                throw ConsumerException.NotFound($"Complemento não encontrado: {productDetailId}");
            }

            ValidateProductAvailability(productDetail);

            var unitPrice = productDetail.SalePrice;
            var totalPrice = Math.Round(unitPrice * quantity, 2, MidpointRounding.AwayFromZero);

            return new ProductCalculationAggregates
            {
                ProductDetail = productDetail,
                UnitPrice = unitPrice,
                CostPrice = productDetail.CostPrice ?? 0,
                TotalPrice = totalPrice,
                HasPromotion = false,
                IsPromotionApplied = false
            };
        }

        /// <summary>
        /// Each child is priced independently and appended in input order; the first failure throws
        /// and no partial list is returned.
        /// </summary>
        public async Task<List<ProductCalculationAggregates>> CalculateChildItemsAsync(
            List<ChildItemRequest> childItems,
            int orderId,
            bool isCombo = false)
        {
            var calculations = new List<ProductCalculationAggregates>();

            foreach (var child in childItems)
            {
                var calculation = await CalculateChildItemAsync(
                    child.ProductDetailId,
                    child.Quantity,
                    orderId,
                    isCombo,
                    child.OptionId);

                calculations.Add(calculation);
            }

            return calculations;
        }

        private async Task<ProductCalculationAggregates> CalculateChildItemAsync(
            int productDetailId,
            int quantity,
            int orderId,
            bool isCombo,
            int optionId = 0)
        {
            var productDetail = await _productRepository.GetProductDetailsIdAsync(productDetailId);
            if (productDetail == null)
            {
                throw ConsumerException.NotFound($"Filho não encontrado: {productDetailId}");
            }

            ValidateProductAvailability(productDetail);

            // An option that is missing or has no PromoPrice is not an error here: the code falls
            // through to the sale-price path below.
            if (optionId > 0)
            {
                var option = await _wizardRepository.GetWizardOptionByIdAsync(optionId);
                if (option != null && option.PromoPrice.HasValue)
                {
                    var unitPrice = option.PromoPrice.Value;
                    var totalPrice = unitPrice * quantity;

                    return new ProductCalculationAggregates
                    {
                        ProductDetail = productDetail,
                        UnitPrice = unitPrice,
                        CostPrice = productDetail.CostPrice ?? 0,
                        TotalPrice = totalPrice,
                        HasPromotion = true,
                        PromotionType = "WIZARD_PROMO",
                        WizardOptionId = optionId,
                        IsPromotionApplied = true
                    };
                }
            }

            var calculationUnitPrice = productDetail.SalePrice;
            var calculationTotalPrice = calculationUnitPrice * quantity;

            return new ProductCalculationAggregates
            {
                ProductDetail = productDetail,
                UnitPrice = calculationUnitPrice,
                CostPrice = productDetail.CostPrice ?? 0,
                TotalPrice = calculationTotalPrice,
                HasPromotion = false,
                IsPromotionApplied = false
            };
        }

        /// <summary>
        /// Each flavor gets full promotion pricing via CalculateFlavorAsync, in input order.
        /// </summary>
        public async Task<List<ProductCalculationAggregates>> CalculateFlavorsAsync(
            List<FlavorRequest> flavors,
            int orderId)
        {
            var calculations = new List<ProductCalculationAggregates>();

            foreach (var flavor in flavors)
            {
                var calculation = await CalculateFlavorAsync(flavor.ProductDetailId, flavor.Quantity, orderId);
                calculations.Add(calculation);
            }

            return calculations;
        }

        private async Task<ProductCalculationAggregates> CalculateFlavorAsync(
            int productDetailId,
            decimal quantity,
            int orderId)
        {
            var productDetail = await _productRepository.GetProductDetailsIdAsync(productDetailId);
            if (productDetail == null)
            {
                throw ConsumerException.NotFound($"Sabor não encontrado: {productDetailId}");
            }

            ValidateProductAvailability(productDetail);

            // TotalPrice is computed from the unrounded unit price and then rounded separately, so
            // it can differ from rounded UnitPrice × quantity: 10% off 2.95 gives 2.655 → 2.66,
            // but 2.655 × 3 = 7.965 → 7.97, not 7.98.
            var calculation = await CalculateWithPromotionAsync(productDetail, quantity, orderId);

            // Arredondar resultados
            calculation.UnitPrice = Math.Round(calculation.UnitPrice, 2, MidpointRounding.AwayFromZero);
            calculation.TotalPrice = Math.Round(calculation.TotalPrice, 2, MidpointRounding.AwayFromZero);

            return calculation;
        }

        /// <summary>
        /// Reuses CalculateComplementAsync, so these are priced at plain sale price with the total
        /// rounded to cents and no promotion or wizard option applied.
        /// </summary>
        public async Task<List<ProductCalculationAggregates>> CalculateComplementFlavorsAsync(
            List<ComplementCommonRequest> complementFlavors)
        {
            var calculations = new List<ProductCalculationAggregates>();

            foreach (var complementFlavor in complementFlavors)
            {
                var calculation = await CalculateComplementAsync(complementFlavor.ProductDetailId, complementFlavor.Quantity);
                calculations.Add(calculation);
            }

            return calculations;
        }

        /// <summary>
        /// Only the first promotion in repository order whose IsActiveNow() is true is used; others
        /// are ignored. Prices are not rounded here, so callers round if needed.
        /// </summary>
        private async Task<ProductCalculationAggregates> CalculateWithPromotionAsync(ProductDetail productDetail, decimal quantity, int orderId)
        {
            var unitPrice = productDetail.SalePrice;
            var costPrice = productDetail.CostPrice ?? 0;

            var activePromotions = await _promotionRepository
                .GetActivePromotionsWithScheduleAsync(productDetail.Id);

            var promotionDetail = activePromotions.FirstOrDefault(p => p.Promotion.IsActiveNow());

            if (promotionDetail == null)
            {
                return new ProductCalculationAggregates
                {
                    ProductDetail = productDetail,
                    UnitPrice = unitPrice,
                    CostPrice = costPrice,
                    TotalPrice = unitPrice * quantity,
                    HasPromotion = false,
                    IsPromotionApplied = false
                };
            }

            var type = promotionDetail.Type;
            // A null promotional value becomes 0, which makes a "Valor" promotion price the item
            // at 0 and a "Desconto" change nothing.
            var promotionValue = promotionDetail.PromotionalValueQuantity ?? 0;

            // Type is matched against exact, case-sensitive strings; any other value falls to
            // default and is treated as no promotion.
            switch (type)
            {
                case "Desconto":
                    // Percentage discount: a value of 20 on a 12.50 sale price gives 12.50 − 2.50
                    // = 10.00 per unit.
                    var discountedPrice = unitPrice - (unitPrice * promotionValue / 100);
                    return new ProductCalculationAggregates
                    {
                        ProductDetail = productDetail,
                        UnitPrice = discountedPrice,
                        CostPrice = costPrice,
                        TotalPrice = discountedPrice * quantity,
                        HasPromotion = true,
                        PromotionType = "DESCONTO",
                        PromotionId = promotionDetail.PromotionId,
                        PromotionValue = promotionValue,
                        IsPromotionApplied = true
                    };

                // Fixed promotional price: the value replaces the unit price instead of being
                // subtracted from it.
                case "Valor":
                    return new ProductCalculationAggregates
                    {
                        ProductDetail = productDetail,
                        UnitPrice = promotionValue,
                        CostPrice = costPrice,
                        TotalPrice = promotionValue * quantity,
                        HasPromotion = true,
                        PromotionType = "VALOR",
                        PromotionId = promotionDetail.PromotionId,
                        PromotionValue = promotionValue,
                        IsPromotionApplied = true
                    };

                // The price stays at sale price and IsPromotionApplied is false; the promotion is
                // only flagged, with the value truncated to an int as the quantity required.
                case "Item Grátis":
                    return new ProductCalculationAggregates
                    {
                        ProductDetail = productDetail,
                        UnitPrice = unitPrice,
                        CostPrice = costPrice,
                        TotalPrice = unitPrice * quantity,
                        HasPromotion = true,
                        PromotionType = "ITEM_GRATIS",
                        PromotionId = promotionDetail.PromotionId,
                        PromotionQuantityRequired = (int)promotionValue,
                        IsPromotionApplied = false
                    };

                default:
                    return new ProductCalculationAggregates
                    {
                        ProductDetail = productDetail,
                        UnitPrice = unitPrice,
                        CostPrice = costPrice,
                        TotalPrice = unitPrice * quantity,
                        HasPromotion = false,
                        IsPromotionApplied = false
                    };
            }
        }

        /// <summary>
        /// Checks run in this order and the first match throws, so a discontinued product is
        /// reported as such even if also deleted or paused. A null Product skips the discontinued
        /// check, and later messages fall back to "Produto" for the name.
        /// </summary>
        private static void ValidateProductAvailability(ProductDetail productDetail)
        {
            if (productDetail.Product?.Discontinued == 'S') // 'S' = Discontinued
            {
                throw ConsumerException.BadRequest("Produto descontinuado: " + productDetail.Product.Name);
            }

            if (productDetail.DeleteDate.HasValue)
            {
                throw ConsumerException.BadRequest("Produto deletado: " + (productDetail.Product?.Name ?? "Produto"));
            }

            if (productDetail.PausedDate.HasValue)
            {
                throw ConsumerException.BadRequest("Produto pausado: " + (productDetail.Product?.Name ?? "Produto"));
            }
        }

        /// <summary>
        /// Works in two directions: a positive perc returns the amount base × perc / 100 rounded to
        /// cents (base 200, perc 10 → 20.00); otherwise a positive val returns the percentage val /
        /// base × 100 rounded to four places (base 200, val 15 → 7.5000). perc wins when both are
        /// positive.
        /// </summary>
        public static decimal? CalculateInternalOrder(decimal baseCalculo, decimal? perc, decimal? val)
        {
            if (perc.HasValue && perc.Value > 0)
                return Math.Round(baseCalculo * (perc.Value / 100), 2, MidpointRounding.AwayFromZero);
            if (val.HasValue && val.Value > 0)
                return baseCalculo != 0 ? Math.Round((val.Value / baseCalculo) * 100, 4, MidpointRounding.AwayFromZero) : 0;
            // Neither input positive means there is nothing to compute, signalled by null.
            return null;
        }
    }
}
