/*
 * Prices order items by resolving a product detail and running it through the promotion service,
 * with a wizard promotional price taking precedence for child items. The list methods handle their
 * entries one at a time and return results in input order. The processing helpers read these
 * results by the same index, so order and count must match the input.
 */
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Models.Responses;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Domain.Services.Promotions.Interfaces;

namespace ComandaApp.Domain.Services.Orders.CreateAndUpdate.Helpers
{
    public class CalculationsHelper(
        IPromotionService promotionService,
        OrderValidationHelper validationHelper,
        IReadOnlyWizardRepository wizardRepository)
    {
        private readonly IPromotionService _promotionService = promotionService;
        private readonly OrderValidationHelper _validationHelper = validationHelper;
        private readonly IReadOnlyWizardRepository _wizardRepository = wizardRepository;

        public async Task<ProductCalculationResponseDto> CalculateProductAsync(int productDetailId, int quantity, int? orderId = null)
        {
            // The detail is fetched and validated first, because both the availability check and
            // the promotion use it.
            var productDetail = await _validationHelper.GetAndValidateProductDetailAsync(productDetailId);
            // Checks that the requested quantity can be supplied before any price is computed.
            await _validationHelper.ValidateProductAvailabilityAsync(productDetail, quantity);

            return await _promotionService.ApplyPromotionAsync(productDetail, quantity, orderId);
        }

        /// <summary>
        /// Still validates the product detail, but skips the availability check and passes no order
        /// id to the promotion service.
        /// </summary>
        public async Task<ProductCalculationResponseDto> CalculateProductWithoutValidationAsync(int productDetailId, int quantity)
        {
            var productDetail = await _validationHelper.GetAndValidateProductDetailAsync(productDetailId);
            return await _promotionService.ApplyPromotionAsync(productDetail, quantity);
        }

        /// <summary>
        /// An empty list returns an empty list. Entries are awaited sequentially, so result i
        /// always belongs to complement i.
        /// </summary>
        public async Task<List<ProductCalculationResponseDto>> CalculateComplementsAsync(List<OrderComplementDto> complements)
        {
            var calculations = new List<ProductCalculationResponseDto>();

            foreach (var complement in complements)
            {
                var calculation = await CalculateProductWithoutValidationAsync(complement.ProductDetailId, complement.Quantity);
                calculations.Add(calculation);
            }

            return calculations;
        }

        public async Task<List<ProductCalculationResponseDto>> CalculateChildItemsAsync(List<OrderChildItemDto> childItems)
        {
            var calculations = new List<ProductCalculationResponseDto>();

            foreach (var child in childItems)
            {
                var wizardPrice = await GetWizardOptionPriceAsync(child.OptionId);

                // When the chosen wizard option has a promo price, the promotion service is
                // bypassed. For example, a promo price of 5.00 with quantity 3 gives a TotalPrice
                // of 15.00.
                if (wizardPrice.HasValue)
                {
                    var productDetail = await _validationHelper.GetAndValidateProductDetailAsync(child.ProductDetailId);
                    var calculation = new ProductCalculationResponseDto
                    {
                        ProductDetail = productDetail,
                        UnitPrice = wizardPrice.Value,
                        CostPrice = productDetail.CostPrice ?? 0,
                        TotalPrice = wizardPrice.Value * child.Quantity,
                        HasPromotion = true,
                        PromotionType = "WIZARD_PROMO"
                    };
                    calculations.Add(calculation);
                }
                else
                {
                    var calculation = await CalculateProductWithoutValidationAsync(child.ProductDetailId, child.Quantity);
                    calculations.Add(calculation);
                }
            }

            return calculations;
        }

        /// <summary>
        /// Returns null when the option does not exist or has no promo price, which sends the child
        /// through normal promotion pricing.
        /// </summary>
        private async Task<decimal?> GetWizardOptionPriceAsync(int optionId)
        {
            var wizardOption = await _wizardRepository.GetWizardOptionByIdAsync(optionId);
            return wizardOption?.PromoPrice;
        }
    }
}
