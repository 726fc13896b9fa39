/*
 * Creates a new order or adds items to an existing one, then reconciles the order's totals and
 * reports how the item processing went. A request whose OrderId is zero or negative is validated
 * and saved as a new order, and a creation message is queued. Any other request is checked against
 * its table number and reuses that order. Either way, the item helper processes the items, and the
 * totals are recalculated only if at least one item was saved. A new order that ends up with no
 * items, or that fails with an exception, is marked with a delete date. That delete date is set by
 * the same server timestamp used everywhere else.
 */
using ComandaApp.Domain.Common.Mapper;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Auxiliary;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Models.Responses;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Customers;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Services.Base.Interfaces;
using ComandaApp.Domain.Services.Orders.CreateAndUpdate.Helpers;
using ComandaApp.Domain.Services.Orders.Interfaces;
using ComandaApp.Exception;

namespace ComandaApp.Domain.Services.Orders.CreateAndUpdate
{
    public class CreateOrUpdateOrderService(
        IUnitOfWork unitOfWork,
        ISystemRepository systemRepository,
        IReadOnlyOrderRepository orderRepository,
        IReadOnlyOrderItemRepository orderItemRepository,
        IReadOnlyContactRepository contactRepository,
        IMessageQueueService messageQueue,
        OrderValidationHelper orderValidationHelper,
        PasswordHelper passwordHelper,
        ItemProcessingHelper itemProcessingHelper,
        OrderCalculationHelper orderCalculationHelper) : ICreateOrUpdateOrderService
    {
        private readonly IUnitOfWork _unitOfWork = unitOfWork;
        private readonly ISystemRepository _systemRepository = systemRepository;
        private readonly IReadOnlyOrderRepository _orderRepository = orderRepository;
        private readonly IReadOnlyOrderItemRepository _orderItemRepository = orderItemRepository;
        private readonly IReadOnlyContactRepository _contactRepository = contactRepository;
        private readonly IMessageQueueService _messageQueue = messageQueue;
        private readonly OrderValidationHelper _orderValidationHelper = orderValidationHelper;
        private readonly PasswordHelper _passwordHelper = passwordHelper;
        private readonly ItemProcessingHelper _itemProcessingHelper = itemProcessingHelper;
        private readonly OrderCalculationHelper _orderCalculationHelper = orderCalculationHelper;

        /// <summary>
        /// Returns true only when every requested item was processed. An empty result and a partial
        /// result both end in a ConsumerException built by ValidateProcessingResult, so callers see
        /// failure as an exception rather than as false.
        /// </summary>
        public async Task<bool> CreateOrderAsync(User user, CreateOrUpdateOrderRequestDto requestDto)
        {
            // Stays 0 until a new order is saved, so the catch block can tell whether there is a
            // created order to mark as deleted.
            var orderId = 0;
            // Read once and reused for the opening date, item registration and any delete date, so
            // every stamp written in this call matches.
            var serverDateTime = await _systemRepository.GetServerDateTimeCONFIG();
            var isNewOrder = requestDto.OrderId <= 0;
            CreateOrUpdateItemResult itemProcessResult;

            try
            {
                if (isNewOrder)
                {
                    await _orderValidationHelper.ValidateOrderCreationAsync(requestDto);
                    orderId = await CreateNewOrderAsync(user, requestDto, serverDateTime);
                    // The creation message is queued as soon as the order row exists, before any
                    // item is processed.
                    await _messageQueue.OrderMessage(orderId, OrderChanges.Criacao, true);
                }
                else
                {
                    orderId = requestDto.OrderId;
                    // An existing order skips the creation checks and is validated only for
                    // receiving new items at the given table.
                    await _orderValidationHelper.ValidateOrderForNewItemsAsync(orderId, requestDto.NumberTable);
                }

                itemProcessResult = await _itemProcessingHelper.ProcessOrderItemsWithTransactionAsync(orderId, requestDto.Items, user, serverDateTime);

                // Totals are recalculated only when something was saved. With zero processed items
                // the stored totals are left unchanged.
                if (itemProcessResult.ProcessedItemsCount > 0)
                {
                    await UpdateOrderTotalValuesAsync(orderId, requestDto);
                }
                else if (isNewOrder)
                {
                    // A freshly created order with no saved items gets a delete date instead of
                    // being left open and empty; ValidateProcessingResult then throws.
                    await _orderRepository.UpdateDateDeleteOrder(orderId, serverDateTime);
                }
            }
            catch (System.Exception)
            {
                // Cleanup runs only when this call created the order. An existing order is never
                // marked deleted here.
                if (isNewOrder && orderId > 0)
                {
                    try
                    {
                        // Any failure in this cleanup is swallowed, so the rethrow below still
                        // surfaces the original exception.
                        await _orderRepository.UpdateDateDeleteOrder(orderId, serverDateTime);
                    }
                    catch
                    {
                    }
                }

                throw;
            }

            return ValidateProcessingResult(itemProcessResult, isNewOrder, orderId);
        }

        private async Task<int> CreateNewOrderAsync(User user, CreateOrUpdateOrderRequestDto requestDto, DateTime serverDateTime)
        {
            // Mutates the caller's request DTO; ToEntity below reads these assigned fields.
            requestDto.CreatorUserId = user.Id;

            // Processar ClientContactId: se informado, deve ser um CF
            requestDto.ClientContactId = (await _contactRepository.GetContactByIdAsync(requestDto.ClientContactId ?? 0, "CF"))?.Id;

            var configurationSystem = await _systemRepository.GetConfigurationSystemAsync();
            // With the flag set to 'S', the new order is assigned to the contact of the creating
            // user.
            if (configurationSystem.AssignUserToNewOrder == 'S')
                requestDto.CollaboratorContactId = user.ContactId;

            if (requestDto.SearchByService)
                requestDto.ServicePercentage = configurationSystem.ServiceFee ?? null;

            await _passwordHelper.GeneratePasswordIfNeededAsync(requestDto);

            // The opening date always comes from the server clock, overriding any value sent in
            // the request.
            requestDto.OpeningDate = serverDateTime;

            var orderEntity = requestDto.ToEntity();

            var savedOrder = await _unitOfWork.AddAsync(orderEntity);
            // SaveChangesAsync runs before the Id is read, so the returned key is the one of the
            // stored order.
            await _unitOfWork.SaveChangesAsync();

            return savedOrder.Id;
        }

        private async Task UpdateOrderTotalValuesAsync(int orderId, CreateOrUpdateOrderRequestDto requestDto)
        {
            var orderCalculation = await _orderRepository.GetOrderCalculationAsync(orderId);
            // If no calculation row exists for the order, the totals are left untouched without an
            // error.
            if (orderCalculation == null)
                return;

            // Missing service or discount percentages are treated as 0, so the totals are computed
            // without that fee or discount.
            var totals = await _orderCalculationHelper.CalculateOrderTotalsAsync(
                orderId,
                orderCalculation.ServiceTaxPercentage ?? 0,
                orderCalculation.DiscountPercentage ?? 0);

            var updateDto = new UpdateNewOrderPropertiesRequestDto
            {
                Observation = requestDto.Observation,
                PeopleQuantity = requestDto.PeopleQuantity,
                ItemsTotal = totals.ItemsTotal,
                ServiceTotal = totals.ServiceFeeTotal,
                DiscountTotal = totals.DiscountTotal,
                TotalValue = totals.TotalValue
            };

            await _orderRepository.UpdateNewOrderPropertiesDataAsync(orderId, updateDto);
        }

        private static bool ValidateProcessingResult(CreateOrUpdateItemResult result, bool isNewOrder, int orderId)
        {
            if (result.ProcessedItemsCount == 0)
            {
                // The message differs for a new order, which has already been marked deleted, and
                // for an existing order that received nothing.
                string message = isNewOrder ? ResourceErrorMessages.NO_ITEMS_PROCESSED_NEW_ORDER : ResourceErrorMessages.NO_ITEMS_ADDED_TO_ORDER;
                throw ConsumerException.OrderException(orderId, message, result.FailureMessages, false);
            }

            // Some items saved and some failed. The trailing true passed to OrderException marks
            // this as the partial case.
            if (result.FailedItemsCount > 0)
            {
                var partialMessage = string.Format(ResourceErrorMessages.ORDER_PARTIAL_PROCESSING, result.ProcessedItemsCount, result.FailedItemsCount);
                throw ConsumerException.OrderException(orderId, partialMessage, result.FailureMessages, true);
            }

            return true;
        }
    }
}
