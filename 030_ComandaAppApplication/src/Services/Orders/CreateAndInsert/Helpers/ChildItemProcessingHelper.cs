/*
 * Saves each child item of a parent order item in turn, pairing every request with the calculation
 * at the same index. For each child it maps its complement children, prices them, creates and
 * saves the order item, then records its wizard option, any promotion and its stock movement.
 * Complements are then saved under the child, and the child's totals are rewritten from what that
 * step returns. The method returns the summed value of all children, which the caller can add to
 * the parent.
 */
using ComandaApp.Application.Common.Aggregates;
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Repositories.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers
{
    public class ChildItemProcessingHelper
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ProductNameHelper _productNameHelper;
        private readonly ItemCreationHelper _itemCreationHelper;
        private readonly PromotionHelper _promotionHelper;
        private readonly StockMovementHelper _stockMovementHelper;
        private readonly WizardOptionHelper _wizardOptionHelper;
        private readonly CalculationsHelper _calculationsHelper;
        private readonly ComplementProcessingHelper _complementProcessingHelper;

        public ChildItemProcessingHelper(
            IUnitOfWork unitOfWork,
            ProductNameHelper productNameHelper,
            ItemCreationHelper itemCreationHelper,
            PromotionHelper promotionHelper,
            StockMovementHelper stockMovementHelper,
            WizardOptionHelper wizardOptionHelper,
            CalculationsHelper calculationsHelper,
            ComplementProcessingHelper complementProcessingHelper)
        {
            _unitOfWork = unitOfWork;
            _productNameHelper = productNameHelper;
            _itemCreationHelper = itemCreationHelper;
            _promotionHelper = promotionHelper;
            _stockMovementHelper = stockMovementHelper;
            _wizardOptionHelper = wizardOptionHelper;
            _calculationsHelper = calculationsHelper;
            _complementProcessingHelper = complementProcessingHelper;
        }

        /// <summary>
        /// Returns the sum over all children of each calculation's TotalPrice plus the complement
        /// value actually saved for that child; an empty list returns 0.
        /// </summary>
        public async Task<decimal> ProcessChildItemsAsync(
            int parentItemId,
            int orderId,
            List<ChildItemRequest> childItems,
            List<ProductCalculationAggregates> calculations,
            User user,
            DateTime serverDateTime)
        {
            // The lists are matched by position, so a length mismatch is rejected before anything
            // is saved.
            if (childItems.Count != calculations.Count)
            {
                throw new InvalidOperationException("Quantidade de child items não corresponde aos cálculos");
            }

            decimal totalChildValueForParent = 0;

            for (var i = 0; i < childItems.Count; i++)
            {
                var child = childItems[i];
                var calculation = calculations[i];
                var productName = await _productNameHelper.GetProductNameAsync(child.ProductDetailId);
                // The item type comes from the calculation's product detail, not from the request.
                var itemType = DetermineChildItemType(calculation.ProductDetail);

                // Map ComplementChildren para Complements
                var mappedComplements = new List<ComplementRequest>();
                var childComplementCalculations = new List<ProductCalculationAggregates>();
                decimal calculatedComplementValue = 0;

                // A child with null or empty ComplementChildren keeps zero complement value and
                // skips complement processing below.
                if (child.ComplementChildren != null && child.ComplementChildren.Any())
                {
                    mappedComplements = child.ComplementChildren.Select(c => new ComplementRequest
                    {
                        ProductId = c.ProductId,
                        ProductDetailId = c.ProductDetailId,
                        Quantity = (int)c.Quantity,
                        QuestionId = c.QuestionId,
                        OptionId = c.OptionId
                    }).ToList();

                    childComplementCalculations = await _calculationsHelper.CalculateComplementsAsync(mappedComplements);
                    // This priced estimate is what the new item starts with as its complement
                    // value, before complements are actually saved.
                    calculatedComplementValue = childComplementCalculations.Sum(c => c.TotalPrice);
                }

                var orderItem = _itemCreationHelper.CreateOrderItem(
                    orderId,
                    calculation.ProductDetail.ProductId,
                    child.ProductDetailId,
                    productName,
                    child.Quantity,
                    child.FreeObservation,
                    user,
                    calculation,
                    calculatedComplementValue,
                    0m,  // IncrementValue
                    (int)itemType,
                    serverDateTime,
                    parentItemId,
                    0);  // WizardOptionId

                var savedChild = await _unitOfWork.AddWithoutCommitAsync(orderItem);
                // Saved at once, ahead of the later steps, because the wizard option, promotion
                // and stock helpers all receive this child's Id.
                await _unitOfWork.SaveChangesAsync();

                await _wizardOptionHelper.SaveOrderItemWizardOptionAsync(savedChild.Id, child.OptionId);

                // A promotion is linked only when the calculation both flags one and carries its
                // Id.
                if (calculation.HasPromotion && calculation.PromotionId.HasValue)
                {
                    await _promotionHelper.AddPromotionToItemAsync(savedChild.Id, calculation.PromotionId.Value);
                }

                await _stockMovementHelper.ProcessStockMovementAsync(savedChild, user.Id, serverDateTime);

                // The value from complement processing can differ from the estimate above, and it
                // is this value that the parent total uses.
                decimal actualChildComplementValue = 0;
                if (mappedComplements.Any())
                {
                    actualChildComplementValue = await _complementProcessingHelper.ProcessComplementsAsync(
                        savedChild.Id, orderId, mappedComplements, childComplementCalculations, user, serverDateTime);
                }

                // Totals are rewritten only for a positive complement value, so a zero result
                // leaves the estimated values in place.
                if (actualChildComplementValue > 0)
                {
                    savedChild.ComplementValue = actualChildComplementValue;
                    // For example, an ItemValue of 10 and a ComplementValue of 3 give a TotalValue
                    // of 13; a missing value counts as 0.
                    savedChild.TotalValue = (savedChild.ItemValue ?? 0) + (savedChild.ComplementValue ?? 0);
                    await _unitOfWork.UpdateAsync(savedChild);
                    await _unitOfWork.SaveChangesAsync();
                }

                // For example, a calculation TotalPrice of 12 and a saved complement value of 3
                // add 15 to the parent's total.
                totalChildValueForParent += calculation.TotalPrice + actualChildComplementValue;
            }

            return totalChildValueForParent;
        }

        /// <summary>
        /// A product detail with no loaded Product, or with any product type other than
        /// ProductBySize, becomes a Product item; ProductBySize becomes a Combo item.
        /// </summary>
        private static OrderItemTypes DetermineChildItemType(ProductDetail productDetail)
        {
            if (productDetail.Product == null)
            {
                return OrderItemTypes.Product;
            }

            switch (productDetail.Product.ProductTypeId)
            {
                case (int)ProductTypes.Product: return OrderItemTypes.Product;
                case (int)ProductTypes.ProductBySize: return OrderItemTypes.Combo;
                default: return OrderItemTypes.Product;
            }
        }
    }
}
