/*
 * Saves the complements of a parent order item as Complement-type order items. For each complement
 * it saves the row and links any wizard option and promotion. It then records stock movement and
 * sums the calculated prices. The calculations list must match the complements list by index, as
 * produced by CalculationsHelper.CalculateComplementsAsync.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Models.Responses;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Domain.Services.Orders.CreateAndUpdate.Helpers
{
    public class ComplementProcessingHelper(
        IUnitOfWork unitOfWork,
        ItemCreationHelper itemCreationHelper,
        PromotionHelper promotionHelper,
        StockMovementHelper stockMovementHelper,
        WizardOptionHelper wizardOptionHelper)
    {
        private readonly IUnitOfWork _unitOfWork = unitOfWork;
        private readonly ItemCreationHelper _itemCreationHelper = itemCreationHelper;
        private readonly PromotionHelper _promotionHelper = promotionHelper;
        private readonly StockMovementHelper _stockMovementHelper = stockMovementHelper;
        private readonly WizardOptionHelper _wizardOptionHelper = wizardOptionHelper;

        public async Task<decimal> ProcessComplementsAsync(
            int parentItemId,
            int orderId,
            List<OrderComplementDto> complements,
            List<ProductCalculationResponseDto> calculations,
            User user,
            DateTime registrationDate)
        {
            decimal totalComplementValue = 0;

            // An empty list returns 0 without saving anything.
            for (int i = 0; i < complements.Count; i++)
            {
                var complement = complements[i];
                var calculation = calculations[i];
           
                var orderItem = _itemCreationHelper.CreateOrderItem(
                    orderId, 
                    new CreateOrUpdateOrderItemDto
                    {
                        ProductId = complement.ProductId,
                        ProductDetailId = complement.ProductDetailId,
                        ProductName = complement.ProductName,
                        Quantity = complement.Quantity
                    }, 
                    user,
                    calculation,
                    decimal.Zero,
                    decimal.Zero,
                    registrationDate,
                    parentItemId,
                    OrderItemTypes.Complement);

                var savedComplement = await _unitOfWork.AddWithoutCommitAsync(orderItem);
                // Committed per complement, so the saved Id is used for the option and promotion
                // links below.
                await _unitOfWork.SaveChangesAsync();


                // Here a null OptionId, not a non-positive one, means no wizard option.
                if (complement.OptionId != null)
                    await _wizardOptionHelper.SaveOrderItemWizardOptionAsync(savedComplement.Id, complement.OptionId);

                // A promotion is linked only when the calculation both flags one and carries its
                // id. For example, a wizard-priced result has no PromotionId and is skipped.
                if (calculation.HasPromotion && calculation.PromotionId.HasValue)
                    await _promotionHelper.AddPromotionToItemAsync(savedComplement.Id, calculation.PromotionId.Value);

                await _stockMovementHelper.ProcessStockMovementAsync(savedComplement, user.Id, registrationDate);

                // Sums the TotalPrice of the calculation rather than a value read back from the
                // saved row.
                totalComplementValue += calculation.TotalPrice;
            }

            return totalComplementValue;
        }
    }
}
