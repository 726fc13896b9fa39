using ComandaApp.Application.Common.Extensions;
using ComandaApp.Application.Mapper.Responses;
using ComandaApp.Application.Services.Base.Interfaces;
using ComandaApp.Contracts.Responses.Payments;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Models.Aggregates;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Repositories.Payments;
using ComandaApp.Exception;
using ResourceMessages = ComandaApp.Exception.ResourceErrorMessages;

namespace ComandaApp.Application.Services.Payments;

/// <summary>
/// Service implementation for managing payments with cash register validation
/// </summary>
public class PaymentService : IPaymentService
{
    private readonly IReadOnlyPaymentRepository _paymentRepository;
    private readonly IReadOnlyOrderRepository _orderRepository;
    private readonly IReadOnlyOrderItemRepository _orderItemRepository;
    private readonly ISystemRepository _systemRepository;
    private readonly ISystemValidatorService _systemValidator;
    private readonly ISystemConfigurationService _systemConfigService;
    private readonly IConfigurationService _configService;
    private readonly IUnitOfWork _unitOfWork;

    /// <summary>
    /// Gets the system configuration service for external access to system configs
    /// </summary>
    public ISystemConfigurationService SystemConfigService => _systemConfigService;

    /// <summary>
    /// Initializes a new instance of the <see cref="PaymentService"/> class
    /// </summary>
    /// <param name="paymentRepository">The payment repository for payment operations.</param>
    /// <param name="orderRepository">The order repository for order-related operations.</param>
    /// <param name="orderItemRepository">The order item repository for order item operations.</param>
    /// <param name="systemRepository">The system repository for system-related operations.</param>
    /// <param name="systemValidator">The system validator for cashier and order validations.</param>
    /// <param name="systemConfigService">The system configuration service for fiscal configuration.</param>
    /// <param name="configService">The configuration service for system settings.</param>
    /// <param name="unitOfWork">The unit of work for database operations.</param>
    public PaymentService(
        IReadOnlyPaymentRepository paymentRepository,
        IReadOnlyOrderRepository orderRepository,
        IReadOnlyOrderItemRepository orderItemRepository,
        ISystemRepository systemRepository,
        ISystemValidatorService systemValidator,
        ISystemConfigurationService systemConfigService,
        IConfigurationService configService,
        IUnitOfWork unitOfWork)
    {
        _paymentRepository = paymentRepository;
        _orderRepository = orderRepository;
        _orderItemRepository = orderItemRepository;
        _systemRepository = systemRepository;
        _systemValidator = systemValidator;
        _systemConfigService = systemConfigService;
        _configService = configService;
        _unitOfWork = unitOfWork;
    }

    // Payment creation methods
    /// <inheritdoc/>
    public async Task<bool> CreatePayments(CreatePaymentsRequestDto request, User user)
    {
        // Check if cashier and order are open
        await _systemValidator.CheckOrderAndCashierOpen(user, request.OrderId);

        var order = await _orderRepository.GetOrderByIdAsync(request.OrderId, true) 
                   ?? throw ConsumerException.NotFound(ResourceMessages.ORDER_NOT_FOUND);

        // The balance checks run before any cashier or station lookup. A fully paid order
        // therefore fails with a balance error even when the cashier is also closed.
        await ValidateTotalPaymentValue(request, order);

        var cashier = await _systemRepository.GetCashierByUserIdAsync(user.Id)
                     ?? throw ConsumerException.BadRequest(ResourceMessages.CASHIER_NOT_OPEN);

        // A cashier can be found for the user yet already be closed from another terminal, so its
        // open state is checked again here.
        if (!await _systemRepository.IsCashierOpenAsync(cashier.Id))
        {
            throw ConsumerException.BadRequest(ResourceMessages.CASHIER_CLOSED_ANOTHER_TERMINAL);
        }

        // The station is looked up by the machine name of the process running this service, not by
        // the client's machine.
        var station = await _systemRepository.GetStationAsync(Environment.MachineName)
                     ?? throw ConsumerException.BadRequest(ResourceMessages.STATION_NOT_FOUND);

        // The server clock, not the local one, supplies the payment date and the base for any
        // credit date.
        var serverDateTime = await _systemRepository.GetServerDateTimeCONFIG();
        await ProcessPayment(request, cashier.Id, serverDateTime, station);

        // Save all changes in a single transaction
        await _unitOfWork.SaveChangesAsync();
        return true;
    }

    private async Task ValidateTotalPaymentValue(CreatePaymentsRequestDto request, Order order)
    {
        // Calculate total of existing payments + new payment
        var totalPaid = await _paymentRepository.GetTotalPaymentsByOrderIdAsync(order.Id);
        var newPaymentTotal = await _paymentRepository.GetTotalByOrderIdAsync(order.Id);
        var finalTotalPaid = totalPaid + newPaymentTotal;

        // A null TotalValue counts as 0. Any non-negative paid total then meets the fully-paid
        // check, so no payment can be recorded.
        var orderTotal = order.TotalValue ?? 0;
        var remainingValue = orderTotal - finalTotalPaid;

        var paymentValue = request.PaymentItem.Value;

        // Validate if order is already fully paid
        if (finalTotalPaid >= orderTotal)
        {
            throw ConsumerException.BadRequest(
                ResourceMessages.ORDER_NO_REMAINING_VALUE);
        }

        // Validate if payment value is not zero
        if (paymentValue <= 0)
        {
            throw ConsumerException.BadRequest(
                ResourceMessages.VALUE_MUST_BE_GREATER_THAN_ZERO);
        }

        // Validate if payment value doesn't exceed remaining value
        if (paymentValue > remainingValue)
        {
            // The message shows the remaining value formatted as currency under the current
            // culture.
            throw ConsumerException.BadRequest(
                string.Format(ResourceMessages.VALUE_EXCEEDS_REMAINING_AMOUNT,
                             $"{remainingValue:C}"));
        }
    }

    private async Task ProcessPayment(
        CreatePaymentsRequestDto request,
        int cashierId,
        DateTime serverDateTime,
        Station station)
    {
        // Validar se os campos necessários estão preenchidos quando configuração exigir
        await ValidatePaymentRequirements(request.PaymentItem);

        var paymentEntity = request.ToPaymentEntity(cashierId, serverDateTime, station);

        var posId = request.PaymentItem.PosId;
        if (posId.HasValue && posId.Value > 0)
        {
            var linkedPos = await _paymentRepository.GetLinkedPosAsync(request.PaymentItem.PosId);
            // The POS id is kept only when a linked POS exists for it, and it is narrowed to
            // short. An unlinked id is cleared to null rather than rejected. A PosId of null or 0
            // skips the lookup and leaves the mapped value as is.
            paymentEntity.PosId = linkedPos != null ? (short)posId.Value : null;
        }

        // Configurar detalhes de cartão e taxas
        await ConfigurePaymentDetails(paymentEntity, serverDateTime);

        // This only stages the entity. Nothing is written until SaveChangesAsync in
        // CreatePayments, so one failed validation leaves nothing persisted.
        await _unitOfWork.AddAsync<Domain.Entities.Payment>(paymentEntity);
    }

    private async Task ValidatePaymentRequirements(PaymentItemDto payment)
    {

        var paymentMethods = await _paymentRepository.GetPaymentMethodsAsync();
        // An empty method list and an unknown method id both raise a configuration error, not a
        // bad-request error.
        if (paymentMethods.Count > 0 && paymentMethods.Any(m => m.Id == payment.PaymentMethodId))
        {
        }
        else
        {
            throw ConsumerException.Configuration(ResourceMessages.INTERNAL_CONFIGURATION_PAYMENT_METHOD_NOT_FOUND);
        }

        var fiscalConfig = await SystemConfigService.GetFiscalConfigurationAsync();
        var requireCardPixInfo = await _configService.ExigirInfoPagtoCartaoPixAsync();

        // Validações por tipo de pagamento
        if (fiscalConfig.Active)
        {
            // Authorization numbers are enforced only while the fiscal configuration is active and
            // the card/PIX info setting is on. A payment that is neither manual nor integrated is
            // never checked here.
            if (payment.IsManualPayment)
            {
                if (requireCardPixInfo)
                {
                    // Validar número de autorização para pagamentos manuais de cartão/voucher
                    if (payment.IsCardOrVoucher)
                    {
                        // Se não foi preenchido número de autorização, não permite registrar
                        if (string.IsNullOrWhiteSpace(payment.AuthorizationNumber))
                        {
                            throw ConsumerException.BadRequest(
                                ResourceMessages.AUTHORIZATION_NUMBER_REQUIRED);
                        }
                    }

                    // Para NFCe manual: PIX requer número de autorização
                    if (payment.IsPix && string.IsNullOrWhiteSpace(payment.AuthorizationNumber))
                    {
                        throw ConsumerException.BadRequest(
                            ResourceMessages.PIX_AUTHORIZATION_NUMBER_REQUIRED_FOR_NFCE);
                    }
                }
            }
            else if (payment.IsIntegratedPayment)
            {
                if (fiscalConfig.Active && requireCardPixInfo && (payment.IsCardOrVoucher || payment.IsPix) && 
                    string.IsNullOrWhiteSpace(payment.AuthorizationNumber))
                {
                    throw ConsumerException.BadRequest(
                        ResourceMessages.AUTHORIZATION_NUMBER_REQUIRED);
                }
            }
        }
    }

    private async Task ConfigurePaymentDetails(Domain.Entities.Payment payment, DateTime serverDateTime)
    {
        // First try by CardOperatorId
        CardOperator? cardOperator = null;
        // CardBrandMfe is only consulted when no positive CardOperatorId was supplied.
        if (payment.CardOperatorId != null && payment.CardOperatorId > 0)
        {
            cardOperator = await _paymentRepository.GetCardOperatorByIdAsync((int)payment.CardOperatorId);
        }
        // Fallback: try by CardBrandMfe (ID or name)
        else if (!string.IsNullOrEmpty(payment.CardBrandMfe))
        {
            // Try to parse as ID first
            if (int.TryParse(payment.CardBrandMfe, out var operatorId))
            {
                cardOperator = await _paymentRepository.GetCardOperatorByIdAsync(operatorId);
            }

            // If not found by ID, try by name
            cardOperator ??= await _paymentRepository.GetCardOperatorByNameAsync(payment.CardBrandMfe);
        }

        if (cardOperator != null)
        {
            if (payment.CardOperatorId == null || payment.CardOperatorId == 0)
            {
                // An operator id the caller already supplied is never overwritten. Only a match
                // found through CardBrandMfe fills it in.
                payment.CardOperatorId = cardOperator.Id;
            }
            var paymentMethodTerm = await _paymentRepository.GetPaymentMethodTermAsync(
                payment.PaymentMethodId,
                cardOperator.Id);

            if (paymentMethodTerm != null)
            {
                if (paymentMethodTerm.DaysTerm > 0)
                {
                    // Only the date part of the server time is used, so the time of day is
                    // dropped. AddBusinessDays then moves it forward by DaysTerm. For example, a
                    // term of 2 days starts from midnight of the payment day and passes that 2 to
                    // AddBusinessDays.
                    payment.CreditDate = serverDateTime.Date.AddBusinessDays(paymentMethodTerm.DaysTerm);
                }
                else
                {
                    // A term of zero or less credits the payment on the same server date.
                    payment.CreditDate = serverDateTime.Date;
                }

                // The fee comes only from a term matched on both payment method and card operator.
                // With no match, FeePercentage and CreditDate keep whatever ToPaymentEntity set.
                payment.FeePercentage = paymentMethodTerm.FeePercentage;
            }
        }

        // Set CardOperatorId to 99 if not set and the payment method ID is greater than 2
        if (payment.CardOperatorId == null && payment.PaymentMethodId > 2)
        {
            // This runs only after operator resolution has failed, so a resolved operator always
            // wins. Methods 1 and 2 keep a null CardOperatorId.
            payment.CardOperatorId = 99;
        }
    }

    /// <summary>
    /// Gets the requirements for a specific payment method based on fiscal configuration
    /// </summary>
    /// <param name="paymentMethodId">Payment method ID</param>
    /// <returns>Requirements for the payment method</returns>
    public async Task<PaymentRequirementsResponse> GetPaymentRequirementsAsync(int paymentMethodId)
    {
        var fiscalConfig = await SystemConfigService.GetFiscalConfigurationAsync();
        var requireCardPixInfo = await _configService.ExigirInfoPagtoCartaoPixAsync();

        // Determine if payment method is card or PIX based on payment method IDs
        var isCardPayment = paymentMethodId is 3 or 4 or 10 or 11;
        var isPixPayment = paymentMethodId is 18 or 21;

        var requirements = new PaymentRequirementsResponse();

        if (fiscalConfig.Active && requireCardPixInfo && (isCardPayment || isPixPayment))
        {
            requirements.RequiresAuthorizationNumber = true;
            // Inside this branch the condition is always true, so the card operator is required
            // whenever the authorization number is.
            requirements.RequiresCardOperator = isCardPayment || isPixPayment;
        }

        // POS only for integrated payments
        requirements.RequiresPos = false;

        return requirements;
    }

    // Payment query methods

    /// <summary>
    /// Gets available payment types and payment methods with their requirements
    /// </summary>
    /// <returns>PaymentTypesResponse with payment methods and requirements</returns>
    public async Task<PaymentTypesResponse> GetPaymentTypes()
    {
        var paymentMethods = await _paymentRepository.GetPaymentMethodsAsync();
        var paymentTerms = await _paymentRepository.GetPaymentMethodTermsAsync();
        var posList = await _paymentRepository.GetLinkedPosAsync();

        // Get requirements for each payment method based on fiscal configuration
        var requirementsDict = new Dictionary<int, PaymentRequirementsResponse>();

        foreach (var method in paymentMethods)
        {
            // Each call reads the fiscal configuration and the setting again, so the reads grow
            // with the number of payment methods.
            var requirements = await GetPaymentRequirementsAsync(method.Id);
            requirementsDict[method.Id] = requirements;
        }

        return PaymentMapper.ToPaymentTypesResponseDto(paymentMethods, paymentTerms, posList, requirementsDict);
    }

    /// <summary>
    /// Gets all payment information for an order including totals and remaining balance
    /// </summary>
    /// <param name="orderId">Order ID</param>
    /// <returns>OrderPaymentResponse with payment totals and remaining balance</returns>
    public async Task<OrderPaymentResponse> GetOrderPayments(int orderId)
    {
        var order = await _orderRepository.GetOrderByIdAsync(orderId, true)
                   ?? throw ConsumerException.NotFound(ResourceMessages.ORDER_NOT_FOUND);
        var payments = await _paymentRepository.GetPaymentsByOrderIdAsync(orderId);
        CampaignContact? campaignContact = null;

        // Check if any order item has pending kitchen printing
        var hasPendingKitchenPrinting = await _orderItemRepository.HasPendingKitchenPrintingAsync(orderId);
        var isProcessingByAgent = order.IsProcessingByAgent(hasPendingKitchenPrinting);

        return PaymentMapper.ToOrderPaymentResponseDto(order, payments, campaignContact, isProcessingByAgent);
    }

    /// <summary>
    /// Soft deletes a payment and updates cash register if applicable
    /// </summary>
    /// <param name="paymentId">The payment ID to delete</param>
    /// <param name="orderId">The order ID the payment belongs to</param>
    /// <param name="user">The authenticated user</param>
    /// <returns>True if deletion was successful</returns>
    public async Task<bool> DeletePayment(int paymentId, int orderId, User user)
    {
        // Get the payment
        var payment = await _paymentRepository.GetPaymentByIdAsync(paymentId);
        // A payment that belongs to another order gets the same not-found error as a missing one.
        if (payment == null || payment.OrderId != orderId)
        {
            throw ConsumerException.BadRequest(ResourceMessages.PAYMENT_NOT_FOUND);
        }

        // Check if payment is already deleted
        if (payment.DeleteDate.HasValue)
        {
            // Deleting twice is rejected, so the register is never adjusted a second time for the
            // same payment.
            throw ConsumerException.BadRequest(ResourceMessages.PAYMENT_ALREADY_DELETED);
        }

        // Get current server time for deletion
        var deleteDateTime = await _systemRepository.GetServerDateTime();

        // Mark payment as deleted
        payment.DeleteDate = deleteDateTime;

        // Update cash register balance if payment was linked to a cash register
        if (payment.CashRegisterId.HasValue)
        {
            // Create observation about deletion
            var observation = PaymentExtensions.CreateDeletionObservation(user.Username, payment);

            // Create cashier operation for the deletion
            var cashierOperation = PaymentMapper.ToCashRegisterOperation(payment, payment.CashRegisterId.Value, deleteDateTime, observation);

            // A register operation is recorded whether the cashier is open or closed. Only the
            // stored final balance depends on closure.
            await _systemRepository.CreateCashRegisterOperationAsync(cashierOperation);

            // Update cashier balance if cashier is closed
            var cashier = await _systemRepository.GetCashierByIdAsync(payment.CashRegisterId.Value);
            // Only a closed register has its FinalBalance adjusted.
            if (cashier?.ClosingDate != null)
            {
                var balance = cashier;
                // A null balance or value counts as 0. For example, a FinalBalance of 500 minus a
                // payment of 80 gives 420.
                var newBalance = (balance.FinalBalance ?? 0) - (payment.Value ?? 0);
                balance.FinalBalance = newBalance;

                await _unitOfWork.UpdateAsync(balance);
                // This commits the balance change before the payment's DeleteDate is persisted by
                // UpdatePaymentAsync below.
                await _unitOfWork.SaveChangesAsync();
            }
        }

        // Update payment (soft delete)
        await _paymentRepository.UpdatePaymentAsync(payment);

        return true;
    }
}
