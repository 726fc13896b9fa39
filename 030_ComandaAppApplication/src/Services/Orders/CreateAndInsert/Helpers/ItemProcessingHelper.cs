/*
 * Turns each requested order line into saved order items, with one database transaction per
 * request so that a failing request does not undo the others. ProcessItemsAsync loops over the
 * requests, opens a ReadCommitted transaction for each and clears change tracking. It then routes
 * the request through ProcessSingleItemAsync, commits, and records any failure as a STOCK,
 * VALIDATION or UNEXPECTED entry in the response. ProcessSingleItemAsync sends custom-flavor and
 * combo requests to their own helpers, splits free-item promotions into a normal line and a
 * 1.00-per-unit promotional line, and splits some multi-quantity items into single units. All
 * other paths end in ProcessStandardItemWithCustomCalculationAsync, which prices complements and
 * children, saves the order item, links the promotion, moves stock and then rewrites the totals.
 */
using ComandaApp.Application.Common.Aggregates;
using ComandaApp.Application.Services.Base.Interfaces;
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Contracts.Responses.Orders;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Exception;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers
{
    /// <summary>
    /// Coordinates the other order helpers. It keeps no state between calls apart from the injected
    /// collaborators, and all writes go through the shared unit of work.
    /// </summary>
    public class ItemProcessingHelper
    {
        /// <summary>
        /// Shared by every step. Nested methods call SaveChangesAsync inside the transaction opened
        /// by ProcessItemsAsync, and only ProcessItemsAsync commits or rolls back.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Receives one item-change notification per request item after that item's transaction has
        /// finished.
        /// </summary>
        private readonly IMessageQueueService _messageQueue;
        private readonly ProductNameHelper _productNameHelper;
        private readonly CalculationsHelper _calculationsHelper;
        private readonly ItemCreationHelper _itemCreationHelper;
        private readonly ComplementProcessingHelper _complementProcessingHelper;
        private readonly ChildItemProcessingHelper _childItemProcessingHelper;
        private readonly CustomizedProductHelper _customizedProductHelper;
        private readonly ComboProcessingHelper _comboProcessingHelper;
        private readonly StockMovementHelper _stockMovementHelper;
        private readonly PromotionHelper _promotionHelper;
        private readonly TagHelper _tagHelper;

        public ItemProcessingHelper(
            IUnitOfWork unitOfWork,
            IMessageQueueService messageQueue,
            ProductNameHelper productNameHelper,
            CalculationsHelper calculationsHelper,
            ItemCreationHelper itemCreationHelper,
            ComplementProcessingHelper complementProcessingHelper,
            ChildItemProcessingHelper childItemProcessingHelper,
            CustomizedProductHelper customizedProductHelper,
            ComboProcessingHelper comboProcessingHelper,
            StockMovementHelper stockMovementHelper,
            PromotionHelper promotionHelper,
            TagHelper tagHelper)
        {
            _unitOfWork = unitOfWork;
            _messageQueue = messageQueue;
            _productNameHelper = productNameHelper;
            _calculationsHelper = calculationsHelper;
            _itemCreationHelper = itemCreationHelper;
            _complementProcessingHelper = complementProcessingHelper;
            _childItemProcessingHelper = childItemProcessingHelper;
            _customizedProductHelper = customizedProductHelper;
            _comboProcessingHelper = comboProcessingHelper;
            _stockMovementHelper = stockMovementHelper;
            _promotionHelper = promotionHelper;
            _tagHelper = tagHelper;
        }

        /// <summary>
        /// Processa todos os itens do pedido com tratamento independente de erros
        /// </summary>
        public async Task<ItemProcessingResponse> ProcessItemsAsync(
            int orderId,
            List<OrderItemRequest> items,
            User user,
            DateTime serverDateTime)
        {
            // A committed request adds one to ProcessedCount. A caught failure adds one to
            // FailedCount and one entry to Errors. An empty list returns zero counts and publishes
            // no message.
            var result = new ItemProcessingResponse();

            foreach (var item in items)
            {
                // Each request gets its own transaction, disposed at the end of the iteration. A
                // rollback therefore removes only the writes for the current request, and earlier
                // committed requests stay saved.
                using var transaction = await _unitOfWork.BeginTransactionAsync(System.Data.IsolationLevel.ReadCommitted);

                try
                {
                    // Limpar tracking antes de processar item (evita conflito com pedidos simultâneos)
                    _unitOfWork.ClearTracking();

                    // Everything this request writes, including the intermediate SaveChangesAsync
                    // calls in the helpers, becomes permanent only with the commit on the next
                    // line.
                    await ProcessSingleItemAsync(orderId, item, user, serverDateTime);
                    await _unitOfWork.CommitAsync();

                    result.ProcessedCount++;
                    // Leaves the tracker empty, so entities from this request are not carried into
                    // the next request's transaction.
                    _unitOfWork.ClearTracking();
                }
                catch (ConsumerException ex) when (ex.Message.Contains(ResourceErrorMessages.NEGATIVE_STOCK_NOT_ALLOWED))
                {
                    // The filter above matches by message text containing the negative-stock
                    // resource message. This clause must stay before the general ConsumerException
                    // clause, or stock errors would be reported as VALIDATION.
                    await _unitOfWork.RollbackAsync();
                    _unitOfWork.ClearTracking();

                    result.FailedCount++;
                    result.Errors.Add(new ItemErrorResponse
                    {
                        ItemName = item.Name,
                        ErrorMessage = ex.Message,
                        ErrorType = "STOCK"
                    });
                }
                catch (ConsumerException ex)
                {
                    // Any other ConsumerException is passed to the caller with its own message as
                    // a VALIDATION error.
                    await _unitOfWork.RollbackAsync();
                    _unitOfWork.ClearTracking();

                    result.FailedCount++;
                    result.Errors.Add(new ItemErrorResponse
                    {
                        ItemName = item.Name,
                        ErrorMessage = ex.Message,
                        ErrorType = "VALIDATION"
                    });
                }
                catch (System.Exception ex)
                {
                    // For any other exception, the caller gets a formatted message naming the
                    // item, and the raw exception text goes into Details.
                    await _unitOfWork.RollbackAsync();
                    _unitOfWork.ClearTracking();

                    result.FailedCount++;
                    result.Errors.Add(new ItemErrorResponse
                    {
                        ItemName = item.Name,
                        ErrorMessage = string.Format(ResourceErrorMessages.ORDER_ERROR_PROCESSING_ITEM, item.Name),
                        ErrorType = "UNEXPECTED",
                        Details = ex.Message
                    });
                }

                // Runs outside the try block, so it fires for successful and failed requests
                // alike. If it throws, the loop stops, but requests already committed stay saved.
                await _messageQueue.OrderMessage(orderId, OrderChanges.Itens);
            }

            return result;
        }

        /// <summary>
        /// Processa um item individual do pedido
        /// </summary>
        private async Task ProcessSingleItemAsync(
            int orderId,
            OrderItemRequest item,
            User user,
            DateTime serverDateTime)
        {
            // The name is filled on the request object itself, so both the downstream helpers and
            // the error entries in ProcessItemsAsync see it.
            if (string.IsNullOrWhiteSpace(item.Name))
                item.Name = await _productNameHelper.GetProductNameAsync(item.ProductDetailId);

            // Marca o pedido com a tag M-P2
            await _tagHelper.UpdateOrderTagAsync(orderId, "M-P2");

            // Custom flavors take precedence over combo items. Both routes return early and skip
            // the promotion split and the unit split below.
            if (item.CustomFlavors != null && item.CustomFlavors.Count > 0)
            {
                await _customizedProductHelper.ProcessCustomizedProductAsync(orderId, item, user, serverDateTime);
                return;
            }

            if (item.ComboItems != null && item.ComboItems.Count > 0)
            {
                await _comboProcessingHelper.ProcessComboAsync(orderId, item, user, serverDateTime);
                return;
            }

            // Calcular promoção para verificar se é ITEM_GRATIS
            var preliminaryCalc = await _calculationsHelper.CalculateProductAsync(
                item.ProductDetailId,
                item.Quantity,
                orderId);

            // Se tem promoção ITEM_GRATIS com quantidade exigida definida
            if (preliminaryCalc.PromotionType == "ITEM_GRATIS" && preliminaryCalc.PromotionQuantityRequired > 0)
            {
                // Taken only for ITEM_GRATIS with a positive required quantity. Every other
                // request falls through and is priced again in ProcessStandardItemAsync, and the
                // preliminary calculation is discarded.
                await ProcessItemWithFreeItemPromotionAsync(
                    orderId,
                    item,
                    user,
                    serverDateTime,
                    preliminaryCalc);
                return;
            }

            // Unit splitting is checked only after the free-item route, so a free-item promotion
            // is never split into units.
            if (ShouldDismember(item))
            {
                var dismemberedItems = DismemberItem(item);
                foreach (var dismemberedItem in dismemberedItems)
                {
                    // Each unit is saved separately, so the tracker is cleared before each one to
                    // drop the entities added for the previous unit.
                    _unitOfWork.ClearTracking();
                    await ProcessStandardItemAsync(orderId, dismemberedItem, user, serverDateTime);
                }
                return;
            }

            await ProcessStandardItemAsync(orderId, item, user, serverDateTime);
        }

        /// <summary>
        /// Processa item com promoção de item grátis
        /// Separa os itens: X itens promocionais + N itens normais (todos numa única linha)
        /// Conta quantidade total já existente no pedido para aplicar promoção corretamente
        /// </summary>
        private async Task ProcessItemWithFreeItemPromotionAsync(
            int orderId,
            OrderItemRequest item,
            User user,
            DateTime serverDateTime,
            ProductCalculationAggregates preliminaryCalc)
        {
            // The decimal quantity is truncated toward zero, so 2.5 becomes 2 for the split.
            var currentQuantity = (int)item.Quantity;
            var promotionQuantity = preliminaryCalc.PromotionQuantityRequired;

            // Contar quantidade já existente desse produto no pedido
            var existingQuantityInOrder = await _calculationsHelper.CountExistingItemsInOrderAsync(
                orderId,
                item.ProductDetailId);

            // Example with a required quantity of 3, 2 units already in the order and 4 requested:
            // the total is 6, promotions before are 0 and after are 2, giving 2 free items and 2
            // normal ones.
            var promoSplit = CalculatePromotionSplit(currentQuantity, promotionQuantity, existingQuantityInOrder);

            // Processar itens normais (se houver) - pagos pelo preço normal
            if (promoSplit.NormalItems > 0)
            {
                // Works on a copy, so the original request keeps its quantity. The normal part is
                // priced again through the regular calculation for its reduced quantity.
                var normalItem = CloneItemJson(item);
                normalItem.Quantity = promoSplit.NormalItems;
                _unitOfWork.ClearTracking();
                await ProcessStandardItemAsync(orderId, normalItem, user, serverDateTime);
            }

            // Processar itens promocionais (se houver) - 1 REAL cada
            if (promoSplit.FreeItems > 0)
            {
                var promoItem = CloneItemJson(item);
                promoItem.Quantity = promoSplit.FreeItems;

                // The promotional line is fixed at 1.00 per unit regardless of catalog price,
                // while the cost price and promotion id come from the preliminary calculation.
                // IsPromotionApplied makes the later step link the promotion to the item.
                var promoCalculation = new ProductCalculationAggregates
                {
                    ProductDetail = preliminaryCalc.ProductDetail,
                    UnitPrice = 1.00m,
                    CostPrice = preliminaryCalc.CostPrice,
                    TotalPrice = 1.00m * promoSplit.FreeItems,
                    HasPromotion = true,
                    PromotionType = "ITEM_GRATIS",
                    PromotionId = preliminaryCalc.PromotionId,
                    IsPromotionApplied = true
                };

                _unitOfWork.ClearTracking();
                await ProcessStandardItemWithCustomCalculationAsync(
                    orderId,
                    promoItem,
                    user,
                    serverDateTime,
                    promoCalculation);
            }
        }

        /// <summary>
        /// Calcula a divisão entre itens normais e promocionais considerando itens já existentes
        /// </summary>
        private static PromotionSplitAggregates CalculatePromotionSplit(
            int currentQuantity,
            int promotionQuantity,
            int existingQuantityInOrder)
        {
            // Puts every unit on the normal line when no positive required quantity is given,
            // which also prevents dividing by zero below.
            if (promotionQuantity <= 0)
            {
                return new PromotionSplitAggregates { NormalItems = currentQuantity, FreeItems = 0 };
            }

            // Quantidade total após adicionar o item atual
            var totalQuantityAfter = existingQuantityInOrder + currentQuantity;

            // Promoções já "usadas" antes (itens que já existiam no pedido)
            var promosUsedBefore = existingQuantityInOrder / promotionQuantity;

            // Promoções totais após adicionar o item
            var promosTotalAfter = totalQuantityAfter / promotionQuantity;

            // Promoções disponíveis para este item
            var promosForThisItem = promosTotalAfter - promosUsedBefore;

            // Quantidade de itens pagamento especial (1 REAL) = promoções disponíveis
            var freeItems = promosForThisItem;
            // Free items come from whole promotion thresholds crossed by this request. With a
            // required quantity of 3, 5 existing and 1 requested, the total is 6, promotions
            // before are 1 and after are 2, giving 1 free and 0 normal. Math.Max keeps both counts
            // from going below zero.
            var normalItems = currentQuantity - freeItems;

            return new PromotionSplitAggregates
            {
                NormalItems = Math.Max(0, normalItems),
                FreeItems = Math.Max(0, freeItems)
            };
        }

        /// <summary>
        /// Clona item copiando suas propriedades, complementos e itens filhos
        /// </summary>
        private static OrderItemRequest CloneItemJson(OrderItemRequest original)
        {
            // Complements and ChildItems must not be null, because Select is called on them
            // directly. CustomFlavors and ComboItems are not copied, since this is reached only
            // after those routes have returned.
            return new OrderItemRequest
            {
                ProductId = original.ProductId,
                ProductDetailId = original.ProductDetailId,
                Quantity = original.Quantity,
                ProductTypeId = original.ProductTypeId,
                FreeObservation = original.FreeObservation,
                Name = original.Name,
                Complements = original.Complements
                    .Select(c => new ComplementRequest
                    {
                        ProductId = c.ProductId,
                        ProductDetailId = c.ProductDetailId,
                        Quantity = c.Quantity,
                        QuestionId = c.QuestionId,
                        OptionId = c.OptionId
                    })
                    .ToList(),
                ChildItems = original.ChildItems
                    .Select(c => new ChildItemRequest
                    {
                        QuestionId = c.QuestionId,
                        OptionId = c.OptionId,
                        ProductDetailId = c.ProductDetailId,
                        ProductId = c.ProductId,
                        Quantity = c.Quantity,
                        FreeObservation = c.FreeObservation
                    })
                    .ToList()
            };
        }

        /// <summary>
        /// Returns true only when the quantity is above one and at least one complement or child
        /// item has a quantity above one. A quantity of 1, or one with all add-ons at quantity 1,
        /// stays as a single line.
        /// </summary>
        private static bool ShouldDismember(OrderItemRequest item)
        {
            if (item.Quantity <= 1)
                return false;

            var hasComplementsWithMultipleQuantity =
                item.Complements.Any(c => c.Quantity > 1);

            var hasChildItemsWithMultipleQuantity =
                item.ChildItems.Any(c => c.Quantity > 1);

            return hasComplementsWithMultipleQuantity || hasChildItemsWithMultipleQuantity;
        }

        private static List<OrderItemRequest> DismemberItem(OrderItemRequest originalItem)
        {
            var dismemberedItems = new List<OrderItemRequest>();

            // Produces one request per whole unit, so a quantity of 3 gives three items of
            // quantity 1 and 2.5 gives two. Complement and child quantities are copied unchanged,
            // so each unit keeps the full add-on quantities of the original.
            for (int i = 0; i < (int)originalItem.Quantity; i++)
            {
                var dismemberedItem = new OrderItemRequest
                {
                    ProductId = originalItem.ProductId,
                    ProductDetailId = originalItem.ProductDetailId,
                    Quantity = 1,
                    ProductTypeId = originalItem.ProductTypeId,
                    FreeObservation = originalItem.FreeObservation,
                    Name = originalItem.Name,
                    Complements = originalItem.Complements.Select(c => new ComplementRequest
                    {
                        ProductId = c.ProductId,
                        ProductDetailId = c.ProductDetailId,
                        Quantity = c.Quantity,
                        QuestionId = c.QuestionId,
                        OptionId = c.OptionId
                    }).ToList(),
                    ChildItems = originalItem.ChildItems.Select(c => new ChildItemRequest
                    {
                        QuestionId = c.QuestionId,
                        OptionId = c.OptionId,
                        ProductDetailId = c.ProductDetailId,
                        ProductId = c.ProductId,
                        Quantity = c.Quantity,
                        FreeObservation = c.FreeObservation
                    }).ToList()
                };

                dismemberedItems.Add(dismemberedItem);
            }

            return dismemberedItems;
        }

        /// <summary>
        /// Used for whole requests, for single units and for the normal part of a free-item split.
        /// The price is always recalculated from the product and the quantity passed in.
        /// </summary>
        private async Task ProcessStandardItemAsync(
            int orderId,
            OrderItemRequest item,
            User user,
            DateTime serverDateTime)
        {
            // Garantir que o nome do produto está preenchido
            if (string.IsNullOrWhiteSpace(item.Name))
                item.Name = await _productNameHelper.GetProductNameAsync(item.ProductDetailId);

            // Calcular produto principal
            var calculation = await _calculationsHelper.CalculateProductAsync(
                item.ProductDetailId,
                item.Quantity,
                orderId);

            // Hands the calculation on unchanged. Only the free-item path supplies a calculation
            // built by hand instead.
            await ProcessStandardItemWithCustomCalculationAsync(
                orderId,
                item,
                user,
                serverDateTime,
                calculation);
        }

        /// <summary>
        /// Processa um item com cálculo pré-calculado (para promoções de item grátis)
        /// </summary>
        private async Task ProcessStandardItemWithCustomCalculationAsync(
            int orderId,
            OrderItemRequest item,
            User user,
            DateTime serverDateTime,
            ProductCalculationAggregates calculation)
        {
            // Verificar se é BEBIDA alcoólica (type=4) que é dismembrada
            var shouldDismembleComplements =
                calculation.ProductDetail.Product?.ProductTypeId == (int)ProductTypes.Combo &&
                item.Quantity > 1 &&
                item.Complements.Count == 1 &&
                item.Complements.Any(c => c.Quantity == 1);

            // Processar complementos primeiro
            var preliminaryComplements = item.Complements;

            // The flag is set for combo-type products with a quantity above one and exactly one
            // complement of quantity 1. Then that complement's quantity is raised to the item
            // quantity: a quantity of 3 with a complement of 1 becomes a complement of 3.
            // item.Complements itself is not modified.
            if (shouldDismembleComplements)
            {
                preliminaryComplements = item.Complements.Select(c => new ComplementRequest
                {
                    ProductId = c.ProductId,
                    ProductDetailId = c.ProductDetailId,
                    Quantity = c.Quantity == 1 ? (int)item.Quantity : c.Quantity,
                    QuestionId = c.QuestionId,
                    OptionId = c.OptionId
                }).ToList();
            }

            // Prices the possibly adjusted complement list. The summed totals feed CreateOrderItem
            // below, and the per-complement results are reused when the complements are saved.
            var complementCalcsPreliminary = await _calculationsHelper.CalculateComplementsAsync(preliminaryComplements);
            var complementTotalValue = complementCalcsPreliminary.Sum(c => c.TotalPrice);

            // Processar child items
            var childCalcsPreliminary = await _calculationsHelper.CalculateChildItemsAsync(
                item.ChildItems, orderId, isCombo: shouldDismembleComplements);
            // The same flag is passed as isCombo to the child pricing, so combo-type items with
            // one unit complement are priced differently there.
            var childTotalValue = childCalcsPreliminary.Sum(c => c.TotalPrice);

            var productTotalValue = calculation.TotalPrice;
            var finalTotalValue = productTotalValue + complementTotalValue + childTotalValue;

            // Determinar tipo do item
            var itemType = DetermineItemType(calculation.ProductDetail);

            // Criar item do pedido
            var orderItem = _itemCreationHelper.CreateOrderItem(
                orderId,
                item.ProductId,
                item.ProductDetailId,
                item.Name ?? "Produto",
                item.Quantity,
                item.FreeObservation,
                user,
                calculation,
                complementTotalValue,
                childTotalValue,
                (int)itemType,
                serverDateTime);

            // Saves inside the open transaction so that orderItem.Id can be passed to the
            // promotion, complement and child helpers below. The commit still waits for
            // ProcessItemsAsync.
            orderItem = await _unitOfWork.AddWithoutCommitAsync(orderItem);
            await _unitOfWork.SaveChangesAsync();
            // Sets the detail loaded by the calculation on the saved entity after SaveChangesAsync
            // and before it is handed to the stock movement helper.
            orderItem.ProductDetail = calculation.ProductDetail;

            // Criar OrderItemPromotion se houver promoção aplicada
            if (calculation.HasPromotion && calculation.PromotionId.HasValue && calculation.IsPromotionApplied)
            {
                // Runs only when a promotion exists, has an id and is marked as applied. Free-item
                // promotional lines meet all three as long as the preliminary calculation had a
                // PromotionId.
                await _promotionHelper.AddPromotionToItemAsync(orderItem.Id, calculation.PromotionId.Value);
            }

            // Processar movimentação de estoque
            await _stockMovementHelper.ProcessStockMovementAsync(orderItem, user.Id, serverDateTime);

            // Processar complementos
            decimal complementValue = 0;
            // The count is taken from item.Complements, but the adjusted preliminaryComplements
            // list is saved. Both have the same number of entries.
            if (item.Complements.Count > 0)
            {
                complementValue = await _complementProcessingHelper.ProcessComplementsAsync(
                    orderItem.Id,
                    orderId,
                    preliminaryComplements,
                    complementCalcsPreliminary,
                    user,
                    serverDateTime);
            }

            // Processar itens filhos
            decimal childValue = 0;
            if (item.ChildItems.Count > 0)
            {
                childValue = await _childItemProcessingHelper.ProcessChildItemsAsync(
                    orderItem.Id,
                    orderId,
                    item.ChildItems,
                    childCalcsPreliminary,
                    user,
                    serverDateTime);
            }

            // Atualizar valores se houver complementos ou filhos
            if (complementValue > 0 || childValue > 0)
            {
                // Totals are rewritten only when a helper returned a positive value. Otherwise the
                // values set by CreateOrderItem from the preliminary sums stay. Example: ItemValue
                // 20, complements 5 and children 0 give a TotalValue of 25, with null parts
                // counted as 0.
                orderItem.ComplementValue = complementValue;
                orderItem.ChildValue = childValue;
                orderItem.TotalValue = (orderItem.ItemValue ?? 0) + (orderItem.ComplementValue ?? 0) + (orderItem.ChildValue ?? 0);

                await _unitOfWork.UpdateAsync(orderItem);
                await _unitOfWork.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Maps the product type to the order item type. A detail without a loaded Product, or with
        /// any other type id, is treated as a plain product.
        /// </summary>
        private static OrderItemTypes DetermineItemType(ProductDetail productDetail)
        {
            if (productDetail.Product == null)
                return OrderItemTypes.Product;

            return productDetail.Product.ProductTypeId switch
            {
                (int)ProductTypes.Product => OrderItemTypes.Product,
                (int)ProductTypes.ProductBySize => OrderItemTypes.ProductSize,
                (int)ProductTypes.Combo => OrderItemTypes.Combo,
                _ => OrderItemTypes.Product
            };
        }
    }
}
