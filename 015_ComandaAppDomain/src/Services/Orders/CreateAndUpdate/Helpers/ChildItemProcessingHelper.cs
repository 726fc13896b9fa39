/*
 * Saves the child items of a parent order item, one per entry. For each entry it links any wizard
 * option, records stock movement and adds the saved row's value to the total it returns. The
 * childCalculations list must line up by index with childItems and be at least as long.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Models.Responses;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Domain.Services.Orders.CreateAndUpdate.Helpers
{
    public class ChildItemProcessingHelper(
        IUnitOfWork unitOfWork,
        ItemCreationHelper itemCreationHelper,
        StockMovementHelper stockMovementHelper,
        WizardOptionHelper wizardOptionHelper)
    {
        private readonly IUnitOfWork _unitOfWork = unitOfWork;
        private readonly ItemCreationHelper _itemCreationHelper = itemCreationHelper;
        private readonly StockMovementHelper _stockMovementHelper = stockMovementHelper;
        private readonly WizardOptionHelper _wizardOptionHelper = wizardOptionHelper;

        public async Task<decimal> ProcessChildItemsAsync(
            int parentItemId,
            int orderId,
            List<OrderChildItemDto> childItems,
            List<ProductCalculationResponseDto> childCalculations,
            User user,
            DateTime registrationDate)
        {
            // An empty list returns 0 immediately, without touching the unit of work.
            if (childItems.Count == 0)
                return 0;

            decimal totalChildValue = 0;

            for (int i = 0; i < childItems.Count; i++)
            {
                var childDto = childItems[i];
                var childCalculation = childCalculations[i];

                // Child rows are created as Product-type items under parentItemId, with both zero
                // arguments passed as 0.
                var childOrderItem = _itemCreationHelper.CreateOrderItem(
                    orderId,
                    new CreateOrUpdateOrderItemDto
                    {
                        ProductId = childDto.ProductId,
                        ProductDetailId = childDto.ProductDetailId,
                        ProductName = childDto.ProductName,
                        Quantity = childDto.Quantity
                    },
                    user,
                    childCalculation,
                    0,
                    0,
                    registrationDate,
                    parentItemId,
                    OrderItemTypes.Product);

                var savedChildItem = await _unitOfWork.AddWithoutCommitAsync(childOrderItem);
                // Saved before the wizard option and the stock movement use savedChildItem.
                await _unitOfWork.SaveChangesAsync();

                // An OptionId of zero or less means no wizard option was chosen, so no link is
                // stored.
                if (childDto.OptionId > 0)
                    await _wizardOptionHelper.SaveOrderItemWizardOptionAsync(savedChildItem.Id, childDto.OptionId);

                await _stockMovementHelper.ProcessStockMovementAsync(savedChildItem, user.Id, registrationDate);

                // The running total uses the TotalValue of the saved item, not the TotalPrice of
                // the calculation.
                totalChildValue += savedChildItem.TotalValue;
            }

            return totalChildValue;
        }
    }
}
