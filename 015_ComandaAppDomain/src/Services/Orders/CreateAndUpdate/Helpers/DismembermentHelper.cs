/*
 * Decides how one requested order item becomes the item DTOs that are actually created. It splits
 * free-item promotions into normal and free lines and breaks apart multi-unit items whose
 * complements or children have quantities above one. Otherwise it scales complement and child
 * quantities up to the item quantity. Every output except the plain case is a fresh copy, so the
 * request's lists are not shared with the results.
 */
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Models.Responses;

namespace ComandaApp.Domain.Services.Orders.CreateAndUpdate.Helpers
{
    public class DismembermentHelper
    {
        /// <summary>
        /// existingQuantityInOrder is how many units of this product the order already holds. It
        /// only affects the free-item promotion split.
        /// </summary>
        public static List<CreateOrUpdateOrderItemDto> DetermineItemsToCreate(
            CreateOrUpdateOrderItemDto originalItem,
            ProductCalculationResponseDto calculation,
            int existingQuantityInOrder = 0)
        {
            var itemsToCreate = new List<CreateOrUpdateOrderItemDto>();

            // Caso especial: Produto buy X get 1 free (ITEM_GRATIS)
            // Uma execução pode gerar itens mistos (normais + promo)
            if (calculation.PromotionType == "ITEM_GRATIS" && 
                calculation.PromotionQuantityRequired > 0)
            {
                // Every split line gets complement and child quantities multiplied by its own unit
                // count. For example, a complement of quantity 1 on a 2-unit normal line becomes
                // quantity 2.
                var split = CalculatePromotionSplit(
                    originalItem.Quantity, 
                    calculation.PromotionQuantityRequired,
                    existingQuantityInOrder);

                if (split.NormalItems > 0)
                {
                    var normalItem = CloneItem(originalItem);
                    normalItem.Quantity = split.NormalItems;
                    normalItem.Complements = MultiplyComplementQuantities(originalItem.Complements, split.NormalItems);
                    normalItem.ChildItems = MultiplyChildItemQuantities(originalItem.ChildItems, split.NormalItems);
                    normalItem.IsPromotionItem = false;
                    itemsToCreate.Add(normalItem);
                }

                if (split.FreeItems > 0)
                {
                    var promoFreeItem = CloneItem(originalItem);
                    promoFreeItem.Quantity = split.FreeItems;
                    promoFreeItem.Complements = MultiplyComplementQuantities(originalItem.Complements, split.FreeItems);
                    promoFreeItem.ChildItems = MultiplyChildItemQuantities(originalItem.ChildItems, split.FreeItems);
                    promoFreeItem.IsPromotionItem = true;
                    // Each free line is priced at 0.01 and carries the promotion id from the
                    // calculation.
                    promoFreeItem.PromotionPrice = 0.01m;
                    promoFreeItem.PromotionId = calculation.PromotionId;
                    itemsToCreate.Add(promoFreeItem);
                }

                return itemsToCreate;
            }

            // These checks decide between one line per unit and a single line with scaled
            // quantities.
            var hasComplementsWithMultiQuantity = originalItem.Complements.Any(c => c.Quantity > 1);
            var hasChildItemsWithMultiQuantity = originalItem.ChildItems.Any(c => c.Quantity > 1);

            // Per-unit quantities above 1 force one line per unit. For example, 3 units with a
            // complement of quantity 2 become three items of quantity 1, each keeping the
            // complement at quantity 2.
            if (originalItem.Quantity > 1 && (hasComplementsWithMultiQuantity || hasChildItemsWithMultiQuantity))
            {
                for (int i = 0; i < originalItem.Quantity; i++)
                {
                    var dismemberedItem = CloneItemForDismemberment(originalItem);
                    itemsToCreate.Add(dismemberedItem);
                }
                return itemsToCreate;
            }
            else if (originalItem.Quantity > 1 && (originalItem.Complements.Any() || originalItem.ChildItems.Any()))
            {
                // When every complement and child has quantity 1 or less, one line is kept. For
                // example, 3 units with a complement of quantity 1 become one item of quantity 3
                // with a complement of quantity 3.
                var itemWithMultipliedQuantities = CloneItemWithMultipliedQuantities(originalItem);
                itemsToCreate.Add(itemWithMultipliedQuantities);
                return itemsToCreate;
            }
            else
            {
                // A single unit, or an item with no complements or children, is returned as the
                // same instance without copying.
                itemsToCreate.Add(originalItem);
                return itemsToCreate;
            }
        }

        /// <summary>
        /// Holds the normal and free unit counts for one addition of a free-item promotion product.
        /// </summary>
        private class PromotionSplitResult
        {
            public int NormalItems { get; set; }
            public int FreeItems { get; set; }
        }

        /// <summary>
        /// Each completed set of promotionQuantity units makes one of its units free, counted
        /// across the whole order. For example, with 2 already in the order, 3 added and a set size
        /// of 3, the total is 5 and the sets go from 0 to 1, so 1 unit is free and 2 are normal.
        /// With 0 existing, 7 added and a set size of 3, 2 units are free and 5 are normal.
        /// </summary>
        private static PromotionSplitResult CalculatePromotionSplit(
            int currentQuantity, 
            int promotionQuantity, 
            int existingQuantityInOrder)
        {
            // A non-positive set size would divide by zero below, so everything counts as normal.
            if (promotionQuantity <= 0)
            {
                return new PromotionSplitResult 
                { 
                    NormalItems = currentQuantity, 
                    FreeItems = 0 
                };
            }

            var totalAfterAddition = existingQuantityInOrder + currentQuantity;
            var existingSetsCompleted = existingQuantityInOrder / promotionQuantity;
            var newSetsCompleted = totalAfterAddition / promotionQuantity;
            
            var freeItemsFromThisOperation = newSetsCompleted - existingSetsCompleted;
            var normalItemsFromThisOperation = currentQuantity - freeItemsFromThisOperation;

            // Both counts are clamped at zero, so a negative difference never yields a negative
            // quantity.
            return new PromotionSplitResult
            {
                NormalItems = Math.Max(0, normalItemsFromThisOperation),
                FreeItems = Math.Max(0, freeItemsFromThisOperation)
            };
        }

        /// <summary>
        /// Copies the complement and child lists, so the caller can replace or change them without
        /// affecting the original request.
        /// </summary>
        private static CreateOrUpdateOrderItemDto CloneItem(CreateOrUpdateOrderItemDto original)
        {
            return new CreateOrUpdateOrderItemDto
            {
                ProductId = original.ProductId,
                ProductDetailId = original.ProductDetailId,
                ProductName = original.ProductName,
                Quantity = original.Quantity,
                FreeObservation = original.FreeObservation,
                Complements = CloneComplements(original.Complements),
                ChildItems = CloneChildItems(original.ChildItems),
                IsPromotionItem = original.IsPromotionItem,
                PromotionPrice = original.PromotionPrice,
                PromotionId = original.PromotionId
            };
        }

        /// <summary>
        /// Used for per-unit lines. Quantity is forced to 1 while complement and child quantities
        /// stay per unit.
        /// </summary>
        private static CreateOrUpdateOrderItemDto CloneItemForDismemberment(CreateOrUpdateOrderItemDto original)
        {
            return new CreateOrUpdateOrderItemDto
            {
                ProductId = original.ProductId,
                ProductDetailId = original.ProductDetailId,
                ProductName = original.ProductName,
                Quantity = 1,
                FreeObservation = original.FreeObservation,
                Complements = CloneComplements(original.Complements),
                ChildItems = CloneChildItems(original.ChildItems),
                IsPromotionItem = original.IsPromotionItem,
                PromotionPrice = original.PromotionPrice,
                PromotionId = original.PromotionId
            };
        }

        /// <summary>
        /// Keeps the item quantity and multiplies each complement and child quantity by it.
        /// </summary>
        private static CreateOrUpdateOrderItemDto CloneItemWithMultipliedQuantities(CreateOrUpdateOrderItemDto original)
        {
            return new CreateOrUpdateOrderItemDto
            {
                ProductId = original.ProductId,
                ProductDetailId = original.ProductDetailId,
                ProductName = original.ProductName,
                Quantity = original.Quantity, 
                FreeObservation = original.FreeObservation,
                Complements = MultiplyComplementQuantities(original.Complements, original.Quantity),
                ChildItems = MultiplyChildItemQuantities(original.ChildItems, original.Quantity),
                IsPromotionItem = original.IsPromotionItem,
                PromotionPrice = original.PromotionPrice,
                PromotionId = original.PromotionId
            };
        }

        private static List<OrderComplementDto> CloneComplements(List<OrderComplementDto> originals)
        {
            return originals.Select(c => new OrderComplementDto
            {
                ProductId = c.ProductId,
                ProductDetailId = c.ProductDetailId,
                ProductName = c.ProductName,
                Quantity = c.Quantity,
                QuestionId = c.QuestionId,
                OptionId = c.OptionId
            }).ToList();
        }

        /// <summary>
        /// A multiplier of 1 gives a plain copy, and a zero multiplier gives zero quantities.
        /// </summary>
        private static List<OrderComplementDto> MultiplyComplementQuantities(List<OrderComplementDto> originals, int multiplier)
        {
            return originals.Select(c => new OrderComplementDto
            {
                ProductId = c.ProductId,
                ProductDetailId = c.ProductDetailId,
                ProductName = c.ProductName,
                Quantity = c.Quantity * multiplier,
                QuestionId = c.QuestionId,
                OptionId = c.OptionId
            }).ToList();
        }

        private static List<OrderChildItemDto> CloneChildItems(List<OrderChildItemDto> originals)
        {
            return originals.Select(c => new OrderChildItemDto
            {
                QuestionId = c.QuestionId,
                OptionId = c.OptionId,
                ProductDetailId = c.ProductDetailId,
                ProductId = c.ProductId,
                ProductName = c.ProductName,
                Quantity = c.Quantity
            }).ToList();
        }

        private static List<OrderChildItemDto> MultiplyChildItemQuantities(List<OrderChildItemDto> originals, int multiplier)
        {
            return originals.Select(c => new OrderChildItemDto
            {
                QuestionId = c.QuestionId,
                OptionId = c.OptionId,
                ProductDetailId = c.ProductDetailId,
                ProductId = c.ProductId,
                ProductName = c.ProductName,
                Quantity = c.Quantity * multiplier
            }).ToList();
        }
    }
}
