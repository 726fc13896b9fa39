/*
 * Prices a product line against any promotion in force at the current server time.
 * ApplyPromotionAsync asks GetActivePromotionForProductAsync for the first candidate promotion
 * whose weekly schedule covers that moment. It then maps the promotion's type text to one of three
 * pricing rules, or to the normal price when nothing applies. Each path returns a
 * ProductCalculationResponseDto carrying unit, total and cost price plus promotion details for the
 * caller.
 */
using ComandaApp.Domain.Common.Extensions;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Models.Responses;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Repositories.Promotions;
using ComandaApp.Domain.Services.Promotions.Interfaces;

namespace ComandaApp.Domain.Services.Promotions
{
    /// <summary>
    /// Serviço responsável por gerenciar operações relacionadas a promoções
    /// </summary>
    public class PromotionService : IPromotionService
    {
        private readonly IReadOnlyOrderItemRepository _orderItemRepository;
        private readonly IReadOnlyPromotionRepository _promotionRepository;        
        /// <summary>
        /// Supplies the date and time against which promotion schedules are matched.
        /// </summary>
        private readonly ISystemRepository _systemRepository;

        public PromotionService(
            IReadOnlyOrderItemRepository orderItemRepository, 
            IReadOnlyPromotionRepository promotionRepository, 
            ISystemRepository systemRepository)
        {
            _orderItemRepository = orderItemRepository;
            _promotionRepository = promotionRepository;
            _systemRepository = systemRepository;
        }

        /// <summary>
        /// Obtém a promoção ativa para um produto em específico, se houver
        /// </summary>
        /// <param name="productDetailId">ID do detalhhe do produto</param>
        /// <returns>Promoção ativa ou null se nenhuma se aplicar</returns>
        public async Task<PromotionProductDetail?> GetActivePromotionForProductAsync(int productDetailId)
        {
            // The time is read once, so every schedule of every candidate is checked against the
            // same instant.
            var now = await _systemRepository.GetServerDateTime();

            var promotions = await _promotionRepository.GetActivePromotionsWithScheduleAsync(productDetailId);

            if (promotions == null || promotions.Count == 0)
                return null;

            // DayOfWeek casts to 0 for Sunday through 6 for Saturday, so stored schedule days must
            // use that numbering.
            var currentDayOfWeek = (int)now.DayOfWeek;
            var currentTime = now.TimeOfDay;

            foreach (var promotion in promotions)
            {
                // Both bounds are inclusive, so a 18:00–22:00 schedule still matches at exactly
                // 22:00:00; schedules with a DeleteDate set are ignored.
                var hasMatchingSchedule = promotion.Promotion.PromotionSchedules.FirstOrDefault(s =>
                    s.DayOfWeek == currentDayOfWeek &&
                    s.StartTime <= currentTime &&
                    s.EndTime >= currentTime &&
                    s.DeleteDate == null);

                // The first promotion, in repository order, with a matching schedule wins; any
                // later ones are never considered.
                if (hasMatchingSchedule != null)
                    return promotion;
            }

            return null;
        }

        /// <summary>
        /// Aplica promoção em um produto com uma quantidade em específico
        /// </summary>
        /// <param name="productDetail">Detalhe do produto</param>
        /// <param name="quantity">Quantidade do produto</param>
        /// <param name="orderId">ID da ordem/comanda</param>
        /// <returns>Regra da promoção</returns>
        public async Task<ProductCalculationResponseDto> ApplyPromotionAsync(
            ProductDetail productDetail,
            int quantity,
            int? orderId = null)
        {
            var promotion = await GetActivePromotionForProductAsync(productDetail.Id);

            if (promotion == null)
            {
                return CalculateNormalPrice(productDetail, quantity);
            }

            // An empty or unrecognised type lands in the default arm and the product is priced
            // normally.
            var promotionType = GetPromotionType(promotion.Type);

            return promotionType switch
            {
                PromotionType.Discount => ApplyDiscountPromotion(productDetail, quantity, promotion),
                PromotionType.FixedPrice => ApplyFixedPricePromotion(productDetail, quantity, promotion),
                PromotionType.FreeItem => ApplyFreeItemPromotion(productDetail, quantity, promotion, orderId),
                _ => CalculateNormalPrice(productDetail, quantity)
            };
        }

        private static ProductCalculationResponseDto CalculateNormalPrice(ProductDetail productDetail, int quantity)
        {
            // Unit and total are each passed through TruncateValue, e.g. SalePrice 12.50 and
            // quantity 4 give a total of 50.00.
            var unitPrice = productDetail.SalePrice.TruncateValue();
            var totalPrice = (unitPrice * quantity).TruncateValue();

            return new ProductCalculationResponseDto
            {
                ProductDetail = productDetail,
                UnitPrice = unitPrice,
                CostPrice = productDetail.CostPrice ?? 0,
                TotalPrice = totalPrice,
                HasPromotion = false,
                PromotionId = null,
                PromotionType = null
            };
        }

        private static ProductCalculationResponseDto ApplyDiscountPromotion(
            ProductDetail productDetail,
            int quantity,
            PromotionProductDetail promotion)
        {
            var originalPrice = productDetail.SalePrice;            
            // For discounts PromotionalValueQuantity holds a percentage, and null counts as 0,
            // leaving the price unchanged. Example: SalePrice 10.00 at 15 gives a discount of 1.50
            // and a unit price of 8.50, so quantity 3 totals 25.50.
            var discountPercentage = promotion.PromotionalValueQuantity ?? 0; 
            var discountAmount = originalPrice * (discountPercentage / 100);
            var promotionalUnitPrice = originalPrice - discountAmount;

            promotionalUnitPrice = promotionalUnitPrice.TruncateValue();

            // A discount of 100% or more would give a zero or negative price, so the unit price is
            // held at a floor of 0.01.
            if (promotionalUnitPrice <= 0)
                promotionalUnitPrice = 0.01m;

            var totalPrice = (promotionalUnitPrice * quantity).TruncateValue();

            return new ProductCalculationResponseDto
            {
                ProductDetail = productDetail,
                UnitPrice = promotionalUnitPrice,
                CostPrice = productDetail.CostPrice ?? 0,
                TotalPrice = totalPrice,
                HasPromotion = true,
                PromotionId = promotion.PromotionId,
                PromotionType = "DESCONTO",
                OriginalPrice = originalPrice,
                DiscountPercentage = discountPercentage
            };
        }

        private ProductCalculationResponseDto ApplyFixedPricePromotion(
            ProductDetail productDetail,
            int quantity,
            PromotionProductDetail promotion)
        {
            // For fixed-price promotions the same field is the promotional unit price itself. The
            // regular SalePrice is still reported as OriginalPrice.
            var promotionalUnitPrice = promotion.PromotionalValueQuantity ?? 0;
            promotionalUnitPrice = promotionalUnitPrice.TruncateValue();

            if (promotionalUnitPrice <= 0)
                promotionalUnitPrice = 0.01m;

            var totalPrice = (promotionalUnitPrice * quantity).TruncateValue();

            return new ProductCalculationResponseDto
            {
                ProductDetail = productDetail,
                UnitPrice = promotionalUnitPrice,
                CostPrice = productDetail.CostPrice ?? 0,
                TotalPrice = totalPrice,
                HasPromotion = true,
                PromotionId = promotion.PromotionId,
                PromotionType = "VALOR",
                OriginalPrice = productDetail.SalePrice,
            };
        }

        private static ProductCalculationResponseDto ApplyFreeItemPromotion(
            ProductDetail productDetail,
            int quantity,
            PromotionProductDetail promotion,
            int? orderId)
        {            
            
            // Free-item pricing needs an existing order, so a missing or non-positive orderId
            // falls back to normal pricing.
            if (orderId == null || orderId <= 0)
            {
                return CalculateNormalPrice(productDetail, quantity);
            }

            // Here the field is the quantity required by the promotion, and the int cast drops any
            // fraction, e.g. 2.9 becomes 2.
            var requiredQuantity = (int)(promotion.PromotionalValueQuantity ?? 0);            

            // TotalPrice is 0 while UnitPrice stays at the full sale price, and
            // PromotionQuantityRequired is passed on in the result.
            return new ProductCalculationResponseDto
            {
                ProductDetail = productDetail,
                UnitPrice = productDetail.SalePrice,
                CostPrice = productDetail.CostPrice ?? 0,
                TotalPrice = 0,
                HasPromotion = true,
                PromotionId = promotion.PromotionId,
                PromotionType = "ITEM_GRATIS",
                OriginalPrice = productDetail.SalePrice,
                PromotionQuantityRequired = requiredQuantity
            };
        }        
        
        private PromotionType GetPromotionType(string? type)
        {
            if (string.IsNullOrWhiteSpace(type))
                return PromotionType.None;

            // The text is upper-cased before matching, so "desconto" or "Valor" also match. The
            // free-item case needs the exact spaced, accented text "ITEM GRÁTIS".
            return type.ToUpper() switch
            {
                "DESCONTO" => PromotionType.Discount,
                "VALOR" => PromotionType.FixedPrice,
                "ITEM GRÁTIS" => PromotionType.FreeItem,
                _ => PromotionType.None
            };
        }
    }
}
