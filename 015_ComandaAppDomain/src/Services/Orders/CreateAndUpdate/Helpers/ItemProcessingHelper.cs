using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Auxiliary;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Models.Responses;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Services.Base.Interfaces;
using ComandaApp.Exception;
using System.Linq;

namespace ComandaApp.Domain.Services.Orders.CreateAndUpdate.Helpers
{
    /// <summary>
    /// Helper que coordena o processamento de itens em transações isoladas
    /// </summary>
    public class ItemProcessingHelper(
        IUnitOfWork unitOfWork,
        IReadOnlyOrderItemRepository orderItemRepository,
        IMessageQueueService messageQueue,
        TagHelper tagHelper,
        QuestionValidationHelper questionValidationHelper,
        ComplementValidationHelper complementValidationHelper,
        OrderValidationHelper orderValidationHelper,
        CalculationsHelper calculationsHelper,
        DismembermentHelper dismembermentHelper,
        ItemCreationHelper itemCreationHelper,
        PromotionHelper promotionHelper,
        StockMovementHelper stockMovementHelper,
        ComplementProcessingHelper complementProcessingHelper,
        ChildItemProcessingHelper childItemProcessingHelper)
    {
        #region Fields
        private readonly IUnitOfWork _unitOfWork = unitOfWork;
        private readonly IReadOnlyOrderItemRepository _orderItemRepository = orderItemRepository;
        private readonly IMessageQueueService _messageQueue = messageQueue;
        private readonly TagHelper _tagHelper = tagHelper;
        private readonly QuestionValidationHelper _questionValidationHelper = questionValidationHelper;
        private readonly ComplementValidationHelper _complementValidationHelper = complementValidationHelper;
        private readonly OrderValidationHelper _orderValidationHelper = orderValidationHelper;
        private readonly CalculationsHelper _calculationsHelper = calculationsHelper;
        private readonly DismembermentHelper _dismembermentHelper = dismembermentHelper;
        private readonly ItemCreationHelper _itemCreationHelper = itemCreationHelper;
        private readonly PromotionHelper _promotionHelper = promotionHelper;
        private readonly StockMovementHelper _stockMovementHelper = stockMovementHelper;
        private readonly ComplementProcessingHelper _complementProcessingHelper = complementProcessingHelper;
        private readonly ChildItemProcessingHelper _childItemProcessingHelper = childItemProcessingHelper;
        #endregion Fields
        #region Public Methods
        /// <summary>
        /// Each item gets its own transaction. A failing item is rolled back, counted and recorded,
        /// and the loop goes on to the next item, so the caller learns of failures only through the
        /// returned counts and messages.
        /// </summary>
        public async Task<CreateOrUpdateItemResult> ProcessOrderItemsWithTransactionAsync(int orderId, List<CreateOrUpdateOrderItemDto> items, User user, DateTime serverDateTime)
        {
            var result = new CreateOrUpdateItemResult();
            foreach (var item in items)
            {
                using var itemTransaction = await _unitOfWork.BeginTransactionAsync();
                try
                {
                    // Clear tracking to ensure fresh data reads and prevent concurrency issues
                    _unitOfWork.ClearTracking();
                    
                    // Tracking is cleared first so that reads inside the item see the database,
                    // not entities left over from the previous item.
                    await ProcessOrderItemAsync(orderId, item, user, serverDateTime);
                    
                    // Commit apenas se chegou aqui sem exceção
                    await _unitOfWork.CommitAsync();
                    // The item counts as processed only after its commit has succeeded.
                    result.ProcessedItemsCount++;
                    
                    // Clear tracking after successful commit to prevent stale entity references
                    _unitOfWork.ClearTracking();
                }
                catch (ConsumerException ex) when (ex.Message.Contains(ResourceErrorMessages.NEGATIVE_STOCK_NOT_ALLOWED))
                {
                    // Rollback para itens com estoque insuficiente
                    await _unitOfWork.RollbackAsync();
                    
                    // Clear tracking after rollback to ensure clean state for next transaction
                    _unitOfWork.ClearTracking();
                    
                    // This filtered clause must stay ahead of the general ConsumerException
                    // clause, or the general clause would catch these exceptions first.
                    result.FailedItemsCount++;
                    result.FailureMessages.Add(ex.Message);
                }
                catch (ConsumerException ex)
                {
                    // Rollback para itens com exceções específicas (conflitos, etc.)
                    await _unitOfWork.RollbackAsync();
                    
                    // Clear tracking after rollback to ensure clean state for next transaction
                    _unitOfWork.ClearTracking();
                    
                    result.FailedItemsCount++;
                    result.FailureMessages.Add(ex.Message);
                }
                catch (System.Exception)
                {
                    // Rollback para exceções genéricas
                    await _unitOfWork.RollbackAsync();
                    
                    // Clear tracking after rollback to ensure clean state for next transaction
                    _unitOfWork.ClearTracking();
                    
                    result.FailedItemsCount++;
                    // For unexpected exceptions the raw message is not recorded. A resource
                    // message formatted with the product name is stored instead.
                    var errorMessage = string.Format(ResourceErrorMessages.ORDER_ERROR_PROCESSING_ITEM, item.ProductName);
                    result.FailureMessages.Add(errorMessage);
                }
                // This runs after every item, whether it succeeded or failed. It sits outside the
                // try, so an exception here ends the whole loop.
                await _messageQueue.OrderMessage(orderId, OrderChanges.Itens, false);
            }
            return result;
        }
        #endregion Public Methods
        #region Private Methods
        /// <summary>
        /// Processa um item individual da comanda (lógica original preservada)
        /// </summary>
        private async Task ProcessOrderItemAsync(int orderId, CreateOrUpdateOrderItemDto itemDto, User user, DateTime serverDateTime)
        {
            // Atualizar tag se necessário
            await _tagHelper.UpdateOrderTagAsync(orderId, "M-P2");

            // Validação 1: Questions
            await _questionValidationHelper.ValidateItemQuestionsAsync(itemDto);

            // Validação 2: ComplementPackedTable
            _complementValidationHelper.ValidateComplementSource(itemDto);

            // PRÉ-PROCESSAMENTO: Verificar se item terá promoção aplicada para calcular fracionamento
            // Usar busca direta no ProductDetail para obter promoção (sem consultar estoque para performance)
            var preliminaryCalc = await _calculationsHelper.CalculateProductAsync(
                itemDto.ProductDetailId,
                itemDto.Quantity, // Usar quantidade solicitada para cálculo preliminar
                orderId);
            
            // Verificar quantidade total deste tipo de item já presente na comanda
            // Isso garante que itens criados na mesma request sejam considerados
            var existingItemsForType = await _orderItemRepository.GetOrderItemsForPromotionAsync(orderId, itemDto.ProductDetailId);
            // A null quantity counts as zero. The cast to int drops any fractional part of the
            // sum.
            var totalExistingQuantity = (int)existingItemsForType.Sum(i => i.Quantity ?? 0);
            
            // Fracionar item solicitado usando cálculo preliminar
            var itemsToCreate = DismembermentHelper.DetermineItemsToCreate(itemDto, preliminaryCalc, totalExistingQuantity);

            // Processar cada item (normal + bonificado)
            foreach (var currentItemDto in itemsToCreate)
            {
                // All split parts share the item's transaction, so a failure in any part rolls
                // back every part of the requested item.
                await ProcessSingleOrderItemAsync(orderId, currentItemDto, user, serverDateTime);
            }
        }

        /// <summary>
        /// Processa um único item da comanda (estava centralizado em uma central)
        /// </summary>
        private async Task ProcessSingleOrderItemAsync(int orderId, CreateOrUpdateOrderItemDto itemDto, User user, DateTime serverDateTime)
        {
            // NOVA LÓGICA: Se item é marcado como promocional (ItemGratis de Combo), buscar preço direto do ProductDetail
            // alinhado com V8 que trata itens de combo como itens normais no ProductDetail com Promotional='S' e SalePrice = Price
            ProductCalculationResponseDto calculation;
            // This branch runs only when the item is flagged and also carries a price. A flagged
            // item without PromotionPrice goes through the normal calculation. Here the price
            // comes from the request and only CostPrice is read from the ProductDetail, which
            // throws if the detail or its Product is missing.
            if (itemDto.IsPromotionItem && itemDto.PromotionPrice.HasValue)
            {
                // IsPromotionItem logic: PromotionPrice refers to final sale price
                // Calculate cost price from ProductDetail to populate CostPrice field
                var productDetailForPromo = await _orderValidationHelper.GetAndValidateProductDetailAsync(itemDto.ProductDetailId);

                // For example, a PromotionPrice of 0 and a Quantity of 2 give UnitPrice 0 and
                // TotalPrice 0, while CostPrice still holds the real cost.
                calculation = new ProductCalculationResponseDto
                {
                    ProductDetail = productDetailForPromo,
                    UnitPrice = itemDto.PromotionPrice.Value, // PromotionPrice IS the final sale price
                    CostPrice = productDetailForPromo.CostPrice.GetValueOrDefault(),
                    TotalPrice = itemDto.PromotionPrice.Value * itemDto.Quantity,
                    HasPromotion = true,
                    PromotionType = "ITEM_GRATIS",
                    IsFreeItem = true,
                    PromotionId = itemDto.PromotionId
                };
            }
            else
            {
                // Fluxo normal: item não marcado como promocional - usar CalculationsHelper
                calculation = await _calculationsHelper.CalculateProductAsync(
                    itemDto.ProductDetailId,
                    itemDto.Quantity,
                    orderId);
            }

            // Processar complementos primeiro (para calcular total)
            var complementCalculations = await _calculationsHelper.CalculateComplementsAsync(itemDto.Complements);
            // These sums are estimates. They set the first TotalValue and are replaced below only
            // when the processed values are positive.
            var complementSum = complementCalculations.Sum(c => c.TotalPrice);

            // Processar childs primeiro (para calcular total)
            var childCalculations = await _calculationsHelper.CalculateChildItemsAsync(itemDto.ChildItems);
            var childSum = childCalculations.Sum(c => c.TotalPrice);

            // Criar OrderItem principal
            var orderItem = _itemCreationHelper.CreateOrderItem(orderId, itemDto, user, calculation, complementSum, childSum, serverDateTime);

            var savedMainItem = await _unitOfWork.AddWithoutCommitAsync(orderItem);
            // The item is saved here so that savedMainItem.Id exists before the promotion link,
            // the complements and the children that reference it.
            await _unitOfWork.SaveChangesAsync(); // Salvar OrderItem antes dos complementos

            // Aplicar promoção se houver
            if (itemDto.IsPromotionItem ||
                (calculation.HasPromotion &&
                 (calculation.PromotionType == "DESCONTO" || calculation.PromotionType == "VALOR")))
            {
                // Para itens promocionais (incluindo ItemGratis de combos), aplicar a promoção
                if (calculation.PromotionId.HasValue)
                {
                    // A promotion is linked only when the calculation carries a PromotionId.
                    // Qualifying items without one keep the " (promo)" name but get no link.
                    await _promotionHelper.AddPromotionToItemAsync(savedMainItem.Id, calculation.PromotionId.Value);
                }
            }

            // Any exception from the stock movement rolls back the whole item, including the row
            // saved above.
            await _stockMovementHelper.ProcessStockMovementAsync(savedMainItem, user.Id, serverDateTime);

            // Processar complementos com as informações já calculadas (CORREÇÃO V8)
            decimal actualComplementValue = 0;
            // Empty lists skip the helpers and leave the actual values at zero. The lists are
            // dereferenced, so they must not be null.
            if (itemDto.Complements.Count > 0)
            {
                actualComplementValue = await _complementProcessingHelper.ProcessComplementsAsync(savedMainItem.Id, orderId, itemDto.Complements, complementCalculations, user, serverDateTime);
            }

            // Processar child items com as informações já calculadas (CORREÇÃO V8)
            decimal actualChildValue = 0;
            if (itemDto.ChildItems.Count > 0)
            {
                actualChildValue = await _childItemProcessingHelper.ProcessChildItemsAsync(savedMainItem.Id, orderId, itemDto.ChildItems, childCalculations, user, serverDateTime);
            }

            // Recalcular TotalValue com valores reais do banco (V8 + Otimização)
            // Atualizar sempre que temos child items OU complementos reais
            if (actualChildValue > 0 || actualComplementValue > 0)
            {
                // The stored values are replaced only when at least one actual value is positive.
                // If both are zero, the estimates from creation stay. For example, ItemValue 20
                // with actual complements of 4 and no children gives a TotalValue of 24.
                savedMainItem.ComplementValue = actualComplementValue;
                savedMainItem.ChildValue = actualChildValue;
                savedMainItem.TotalValue = savedMainItem.ItemValue.GetValueOrDefault() +
                                          savedMainItem.ComplementValue.GetValueOrDefault() +
                                          savedMainItem.ChildValue.GetValueOrDefault();
                await _unitOfWork.UpdateAsync(savedMainItem);
                await _unitOfWork.SaveChangesAsync();
            }
        }
        #endregion Private Methods
    }
}
