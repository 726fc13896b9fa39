/*
 * Creates an order for a table or adds items to the order already open on it, and reports how the
 * items fared. Execute validates the request, loads the system configuration and checks the
 * table's open order. It then either creates a new order and publishes a creation message, or
 * reuses the open order. Next it processes the items through the item helper and recomputes the
 * order totals when at least one item is accepted. A newly created order is marked deleted again
 * when no item is accepted or a later step throws. Execute returns true only when every item
 * succeeded; otherwise it throws an order exception.
 */
using ComandaApp.Application.Services.Base.Interfaces;
using ComandaApp.Application.Services.Orders.CreateAndInsert;
using ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Security.UserLogged;
using static ComandaApp.Exception.ResourceErrorMessages;
using FluentValidation;
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Contracts.Responses.Orders;
using ComandaApp.Exception;
using Microsoft.Extensions.Logging;

using CalculationsHelper = ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers.CalculationsHelper;

namespace ComandaApp.Application.UseCases.Orders.Management.CreateAndInsert
{
    public class CreateAndInsertUseCase : ICreateAndInsertUseCase
    {
        private readonly ILoggedUser _loggedUser;
        private readonly ISystemRepository _systemRepository;
        private readonly IReadOnlyOrderRepository _orderRepository;
        private readonly IMessageQueueService _messageQueue;
        private readonly ICreateAndInsertService _createAndInsertService;
        private readonly ILogger<CreateAndInsertUseCase> _logger;
        private readonly ItemProcessingHelper _itemProcessingHelper;
        private readonly OrderCalculationHelper _orderCalculationHelper;

        public CreateAndInsertUseCase(
            ILoggedUser loggedUser,
            ISystemRepository systemRepository,
            IReadOnlyOrderRepository orderRepository,
            IMessageQueueService messageQueue,
            ICreateAndInsertService createAndInsertService,
            ItemProcessingHelper itemProcessingHelper,
            OrderCalculationHelper orderCalculationHelper,
            ILogger<CreateAndInsertUseCase> logger)
        {
            _loggedUser = loggedUser;
            _systemRepository = systemRepository;
            _orderRepository = orderRepository;
            _messageQueue = messageQueue;
            _createAndInsertService = createAndInsertService;
            _itemProcessingHelper = itemProcessingHelper;
            _orderCalculationHelper = orderCalculationHelper;
            _logger = logger;
        }


        /// <summary>
        /// Returns true only on full success. Every other outcome ends in an exception, including
        /// the case where some items were processed and the totals saved, so callers must read the
        /// exception to learn that the order exists.
        /// </summary>
        public async Task<bool> Execute(CreateOrderRequest request, string clientIP)
        {
            _logger.LogInformation("[CreateAndInsert] REQUEST recebido: OrderId={OrderId}, NumberTable={NumberTable}, TableNumber={TableNumber}",
                request.OrderId, request.NumberTable, request.TableNumber);

            //Validar request
            await new CreateOrderRequestValidator().ValidateAndThrowAsync(request);

            //Obter Configurações do Sistema
            var configuration = await _systemRepository.GetConfigurationSystemAsync();

            //Validar Status da Mesa e Pedido
            var openOrder = await ValidateOrderAndTableAsync(request, configuration!);

            //Data atual do Servidor
            var serverDateTime = await _systemRepository.GetServerDateTimeCONFIG();

            //Usuário logado
            User user = await _loggedUser.Get();

            int orderId = 0;
            // An OrderId of 0 or less selects the new-order path, and ValidateOrderAndTableAsync
            // has already refused a new order for a table that has one open.
            bool isNewOrder = request.OrderId <= 0;

            // Declared outside the try so it can be read after it; the catch always rethrows, so
            // the variable is assigned whenever the final return is reached.
            ItemProcessingResponse itemProcessResult;
            try
            {

                if (isNewOrder)
                {
                    //Criar Pedido
                    orderId = await _createAndInsertService.CreateNewOrderAsync(user, request, clientIP, configuration!, serverDateTime);
                    _logger.LogInformation("[CreateAndInsert] Pedido criado com ID={OrderId}, TableNumber passado={TableNumber}",
                        orderId, request.TableNumber);
                    // The creation message goes out before any item is processed, so it is sent
                    // even if the order is marked deleted afterwards.
                    await _messageQueue.OrderMessage(orderId, Domain.Enums.OrderChanges.Criacao, true);
                }
                else
                {
                    // Validar se openOrder não é nulo
                    if (openOrder == null)
                        throw ConsumerException.NotFound(ORDER_NOT_FOUND);

                    orderId = request.OrderId;
                    // Validar Mesa e Pedido
                    ValidationHelper.ValidateOrder(openOrder, request.NumberTable);
                }

                // Processar Itens (para ambos os casos)
                itemProcessResult = await _itemProcessingHelper.ProcessItemsAsync(
                    orderId,
                    request.Items,
                    user,
                    serverDateTime);

                // Totals are recalculated only when at least one item was accepted; with none, the
                // stored order values stay as they were.
                if (itemProcessResult.ProcessedCount > 0)
                {
                    //Atualizar Valores totais do Pedido
                    await UpdateOrderTotalValuesAsync(orderId, request);
                }
                else
                {
                    if (isNewOrder)
                    {
                        // A new order with no accepted item gets the same delete-marking call as
                        // in the catch block. An existing order is left untouched, and
                        // ValidateProcessingResult then throws in both cases.
                        await _orderRepository.UpdateDateDeleteOrder(orderId, serverDateTime);
                    }
                }

            }
            catch (System.Exception)
            {
                // orderId > 0 means CreateNewOrderAsync had returned before the failure, so only
                // an order created by this call is marked deleted; existing orders are never
                // rolled back here.
                if (isNewOrder && orderId > 0)
                {
                    // Tentar marcar o pedido como deletado em caso de erro fatal
                    try
                    {
                        await _orderRepository.UpdateDateDeleteOrder(orderId, serverDateTime);
                    }
                    catch
                    {
                        // Ignora erro ao tentar marcar como deletado
                    }
                }
                // Rethrows the original exception with its stack trace, whether or not the
                // delete-marking succeeded.
                throw;
            }

            // Processar resultado
            return ValidateProcessingResult(itemProcessResult, isNewOrder, orderId);
        }

        /// <summary>
        /// Runs before any write. It rejects out-of-range tables and empty item lists, then checks
        /// the table's open order against the request, returning null for a new order and the
        /// matching open order otherwise.
        /// </summary>
        private async Task<Order?> ValidateOrderAndTableAsync(CreateOrderRequest request, Config configuration)
        {
            // Example: with TokensNumber 20, table 20 passes and table 21 is rejected; the
            // validator has already refused values below 1.
            if (request.NumberTable > configuration.TokensNumber)
            {
                throw ConsumerException.BadRequest(INVALID_TABLE_NUMBER);
            }

            if (request.Items == null || request.Items.Count == 0)
            {
                throw ConsumerException.BadRequest(ORDER_MIN_ONE_ITEM);
            }

            // Buscar pedido aberto pela mesa
            Order? orderOpen = await _orderRepository.GetOpenOrderByTableNumberAsync(request.NumberTable);

            // Para OrderId = 0 (novo pedido)
            if (request.OrderId == 0)
            {
                // Não deve haver pedido aberto para esta mesa
                if (orderOpen != null)
                {
                    // A new order is refused while the table already has an open order.
                    throw ConsumerException.BadRequest(
                        string.Format(TABLE_COMMAND_UNAVAILABLE, request.NumberTable)
                    );
                }

                return null; // Retorna null pois será criado
            }
            else
            {
                if (orderOpen == null)
                {
                    throw ConsumerException.NotFound(
                        string.Format(ORDER_NOT_FOUND, request.OrderId)
                    );
                }

                // Validar se o OrderId corresponde ao pedido aberto
                if (orderOpen.Id != request.OrderId || orderOpen.Number != request.NumberTable)
                {
                    // The open order must match both the requested id and the table. For example,
                    // asking for order 7 on table 3 while table 3's open order is 8 is reported as
                    // the table being unavailable, not as not found.
                    throw ConsumerException.BadRequest(
                        string.Format(TABLE_COMMAND_UNAVAILABLE, request.NumberTable)
                    );
                }
                return orderOpen;
            }

        }

        /// <summary>
        /// Reloads the order and recomputes the item total, service fee, discount and grand total.
        /// It then copies the observation and people count from the request and saves everything
        /// through UpdateOrderValues.
        /// </summary>
        private async Task UpdateOrderTotalValuesAsync(int orderId, CreateOrderRequest requestDto)
        {
            // Busca do banco sem cache para garantir TableNumber correto
            Order? order = await _orderRepository.GetOrderByIdAsync(orderId, includes: false);

            if (order == null)
            {
                // A missing order is skipped silently, leaving the totals unchanged and raising no
                // error.
                return;
            }

            _logger.LogInformation("[CreateAndInsert] UpdateOrderTotalValues: order buscado ID={OrderId}, TableNumber no banco={TableNumber}",
                order.Id, order.TableNumber);

            // Computed from the order id alone, not from request.Items, so the item total is taken
            // from the order rather than from this request's items.
            var totalGeneral = await _orderCalculationHelper.CalculateItens(order.Id);

            //Valor de Serviço do Pedido
            if (order.ServiceTaxPercentage > 0)
            {
                // Applied only when the percentage is above zero. A null or zero percentage leaves
                // ServiceFeeTotal as loaded, and that value still enters TotalValue.
                order.ServiceFeeTotal =
                    CalculationsHelper.CalculateInternalOrder(
                        baseCalculo: totalGeneral.ValueBaseCalculationService,
                        perc: order.ServiceTaxPercentage ?? 0, val: null);
            }

            //Valor de desconto do Pedido
            if (order.DiscountPercentage > 0)
            {
                // Same rule as the service fee, using the discount base value and
                // DiscountPercentage.
                order.DiscountTotal =
                    CalculationsHelper.CalculateInternalOrder(
                        baseCalculo: totalGeneral.ValueBaseCalculationDiscount,
                        perc: order.DiscountPercentage ?? 0, val: null);
            }

            // Observation overwrites Name on every recalculation, even when the request's
            // observation is empty or null.
            order.Name = requestDto.Observation;
            order.PeopleQuantity = requestDto.PeopleQuantity;
            order.ItemsTotal = totalGeneral.ValueTotalItens;
            // Example: ItemsTotal 100, ServiceFeeTotal 10 and DiscountTotal 5 give 105; any null
            // part counts as 0.
            order.TotalValue = (order.ItemsTotal ?? 0) + (order.ServiceFeeTotal ?? 0) - (order.DiscountTotal ?? 0);

            _logger.LogInformation("[CreateAndInsert] UpdateOrderTotalValues: salvando order ID={OrderId} com TableNumber={TableNumber}",
                order.Id, order.TableNumber);

            await _orderRepository.UpdateOrderValues(order);
        }

        /// <summary>
        /// Turns the item counts into the outcome. No processed item is a full failure, with the
        /// last argument false, and processed items alongside failures are a partial failure, with
        /// true. Otherwise the result is true.
        /// </summary>
        private static bool ValidateProcessingResult(ItemProcessingResponse result, bool isNewOrder, int orderId)
        {
            if (result == null) throw new InvalidOperationException("Resultado do processamento não pode ser nulo");

            // Se nenhum item foi processado - ERRO FATAL
            if (result.ProcessedCount == 0)
            {
                string errorMessage = isNewOrder
                    ? ResourceErrorMessages.NO_ITEMS_PROCESSED_NEW_ORDER
                    : ResourceErrorMessages.NO_ITEMS_ADDED_TO_ORDER;

                throw ConsumerException.OrderException(orderId, errorMessage,
                    result.Errors.Select(e => e.ErrorMessage).ToList(), false);
            }

            // Se houve erros mas alguns itens foram processados - ERRO PARCIAL
            if (result.FailedCount > 0)
            {
                // Example: 3 processed and 1 failed formats ORDER_PARTIAL_PROCESSING with 3 and 1;
                // this is thrown after the totals were already saved.
                string errorMessage = string.Format(
                    ResourceErrorMessages.ORDER_PARTIAL_PROCESSING,
                    result.ProcessedCount, result.FailedCount);

                throw ConsumerException.OrderException(orderId, errorMessage,
                    result.Errors.Select(e => e.ErrorMessage).ToList(), true);
            }

            return true;
        }
    }
}
