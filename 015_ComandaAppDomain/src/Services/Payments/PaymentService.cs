/*
 * Records a single payment against an order (comanda), lists payment types with their capture
 * requirements, reads an order's payments and soft-deletes a payment. CreatePayments runs its
 * checks in a fixed order: the order and cashier, the remaining balance, the cashier and station,
 * then the fiscal rules for the payment method. It then builds the payment entity, fills in
 * card-operator, credit-date and fee details, and queues it on the shared unit of work, saving
 * once at the end. The fiscal flags are read fresh on every call; no state is kept between calls
 * beyond the injected services.
 */
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Payments;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Services.Payments.Interfaces;
using ComandaApp.Domain.Services.Base.Interfaces;
using ComandaApp.Domain.Common.Mapper;
using ComandaApp.Domain.Common.Extensions;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Models.Auxiliary;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Models.Responses;
using ComandaApp.Exception;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Domain.Services.Payments;

/// <summary>
/// Every collaborator is injected and stored once; the service adds no mutable state of its own, so
/// each call reads repositories and configuration anew.
/// </summary>
public class PaymentService : IPaymentService
{
    private readonly IReadOnlyPaymentRepository _paymentRepository;
    private readonly IReadOnlyOrderRepository _orderRepository;
    private readonly ISystemRepository _systemRepository;
    private readonly ISystemValidatorService _systemValidator;
    private readonly ISystemConfigurationService _systemConfigService;
    private readonly IConfigurationService _configService;
    private readonly IUnitOfWork _unitOfWork;

    public PaymentService(
        IReadOnlyPaymentRepository paymentRepository,
        IReadOnlyOrderRepository orderRepository,
        ISystemRepository systemRepository,
        ISystemValidatorService systemValidator,
        ISystemConfigurationService systemConfigService,
        IConfigurationService configService,
        IUnitOfWork unitOfWork)
    {
        _paymentRepository = paymentRepository;
        _orderRepository = orderRepository;
        _systemRepository = systemRepository;
        _systemValidator = systemValidator;
        _systemConfigService = systemConfigService;
        _configService = configService;
        _unitOfWork = unitOfWork;
    }

    /// <summary>
    /// The entity is only queued by ProcessPayment, and SaveChangesAsync is the single commit
    /// point. Any exception in an earlier step skips the save, so this method persists nothing in
    /// that case.
    /// </summary>
    public async Task<bool> CreatePayments(CreatePaymentsRequestDto request, User user)
    {
        await _systemValidator.CheckOrderAndCashierOpen(user, request.OrderId);

        var order = await _orderRepository.GetOrderByIdAsync(request.OrderId, includes: true)
                    ?? throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);

        // Validar se o valor total dos pagamentos está correto
        await ValidateTotalPaymentValue(request, order);

        // The cashier is looked up by the user and then checked again by id. A cashier record can
        // still exist after being closed from another terminal, and that case gets its own error
        // message.
        var cashier = await _systemRepository.GetCashierByUserIdAsync(user.Id) ?? throw ConsumerException.BadRequest(ResourceErrorMessages.CASHIER_NOT_OPEN);
        var isCashierOpen = await _systemRepository.IsCashierOpenAsync(cashier.Id);
        if (!isCashierOpen)
        {
            throw ConsumerException.BadRequest(ResourceErrorMessages.CASHIER_CLOSED_ANOTHER_TERMINAL);
        }
        // The station is resolved from the machine name of the process running this code, not from
        // the request.
        var stationId = await _systemRepository.GetStationAsync(Environment.MachineName) ?? throw ConsumerException.BadRequest(ResourceErrorMessages.STATION_NOT_FOUND);
        var serverDateTime = await _systemRepository.GetServerDateTimeCONFIG();
        await ProcessPayment(request, cashier.Id, serverDateTime, stationId);

        await _unitOfWork.SaveChangesAsync();
        return true;
    }

    /// <summary>
    /// Valida se o valor do pagamento não excede o valor restante da comanda
    /// </summary>
    private async Task ValidateTotalPaymentValue(CreatePaymentsRequestDto request, Order order)
    {
        // Buscar pagamentos já inseridos em dinheiro (efetivados)
        var totalPayments = await _paymentRepository.GetTotalPaymentsByOrderIdAsync(order.Id);
        
        // Buscar pedidos (itens) lançados em cartão (pendentes de efetivação, Statusid = 1)
        var pendingCardItems = await _paymentRepository.GetTotalByOrderIdAsync(order.Id);
        
        // Soma total que já foi pago ou está pendente
        var totalCurrentAndPendingPayments = totalPayments + pendingCardItems;

        // A null TotalValue counts as 0. Any non-negative sum of existing payments then reaches
        // it, and the request fails with ORDER_NO_REMAINING_VALUE.
        var totalOrder = order.TotalValue ?? 0;
        // Example: total 100, effected 30, pending card 20 gives a remaining amount of 50. A
        // payment of 50 passes and 50.01 is rejected with the remaining amount formatted as
        // currency.
        var remainingAmount = totalOrder - totalCurrentAndPendingPayments;

        var paymentItem = request.PaymentItem;
        var currentPayment = paymentItem.Value;

        // Validar se já foi totalmente pago ou não há mais é não gera valor restante
        if (totalCurrentAndPendingPayments >= totalOrder)
        {
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_NO_REMAINING_VALUE);
        }

        // Validar se o valor do pagamento é maior que zero
        if (currentPayment <= 0)
        {
            throw ConsumerException.BadRequest(ResourceErrorMessages.VALUE_MUST_BE_GREATER_THAN_ZERO);
        }

        // Validar se o valor do pagamento não excede o valor restante
        if (currentPayment > remainingAmount)
        {
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.VALUE_EXCEEDS_REMAINING_AMOUNT, $"{remainingAmount:C}"));
        }
    }

    /// <summary>
    /// Processa um pagamento individual
    /// </summary>
    private async Task ProcessPayment(CreatePaymentsRequestDto request, int cashierId,  DateTime serverDateTime, Station station)
    {
        await ValidatePaymentRequirements(request.PaymentItem);

        var paymentEntity = PaymentMapping.ToPaymentEntity(request, cashierId, serverDateTime, station);
        // The requested POS id is kept only when a linked POS is found for it, and it is narrowed
        // to short. When PosId is zero or negative, whatever the mapper set is left untouched.
        if (request.PaymentItem.PosId > 0)
        {
            if (await _paymentRepository.GetLinkedPosAsync(request.PaymentItem.PosId) != null)
            {
                paymentEntity.PosId = (short)request.PaymentItem.PosId;
            }
            else
            {
                paymentEntity.PosId = null;
            }
        }

        // Details are configured before AddAsync so the queued entity already carries its
        // operator, credit date and fee.
        await ConfigurePaymentDetails(paymentEntity, serverDateTime);

        await _unitOfWork.AddAsync(paymentEntity);
    }

    /// <summary>
    /// Valida se o pagamento pode ser criado com base na configuração fiscal
    /// </summary>
    private async Task ValidatePaymentRequirements(PaymentItemDto payment)
    {
        // The method must exist among the repository's payment methods; otherwise a configuration
        // error is thrown regardless of manual or integrated mode.
        var paymentMethods = await _paymentRepository.GetPaymentMethodsAsync();
        
        if (paymentMethods.Count > 0 && paymentMethods.Any(m => m.Id == payment.PaymentMethodId))
        {
            var fiscalConfig = await _systemConfigService.GetFiscalConfigurationAsync();
            var requireCardOrPixInfo = await _configService.ExigirInfoPagtoCartaoPixAsync();
            
            var isFiscalActive = fiscalConfig.Active;
            var isCardOrVoucher = payment.IsCardOrVoucher;
            var isPix = payment.IsPix;

            // validação de pagamento Manual
            if (payment.IsManualPayment)
            {
                // se for manual, não requer config fiscal ativa
                if (!isFiscalActive || !requireCardOrPixInfo) return; // Se não tem config ou não exige, não valida

                if (isCardOrVoucher && string.IsNullOrWhiteSpace(payment.AuthorizationNumber))
                {
                    throw ConsumerException.BadRequest(ResourceErrorMessages.AUTHORIZATION_NUMBER_REQUIRED);
                }

                if (isPix && string.IsNullOrWhiteSpace(payment.AuthorizationNumber))
                {
                    throw ConsumerException.BadRequest(ResourceErrorMessages.PIX_AUTHORIZATION_NUMBER_REQUIRED_FOR_NFCE);
                }
            }
            // validação de pagamento Integrado
            else if (payment.IsIntegratedPayment)
            {
                // se for integrado e a config exigir info, deve ser obrigatório o autorizador
                if (isFiscalActive && requireCardOrPixInfo && (isCardOrVoucher || isPix) && string.IsNullOrWhiteSpace(payment.AuthorizationNumber))
                {
                    throw ConsumerException.BadRequest(ResourceErrorMessages.AUTHORIZATION_NUMBER_REQUIRED);
                }
            }
        }
        else
        {
            throw ConsumerException.Configuration(ResourceErrorMessages.INTERNAL_CONFIGURATION_PAYMENT_METHOD_NOT_FOUND);
        }
    }

    /// <summary>
    /// Configura detalhes adicionais do pagamento (operador, taxa, data de recebimento)
    /// </summary>
    private async Task ConfigurePaymentDetails(Payment payment, DateTime serverDateTime)
    {
        // Buscar operador de cartão
        CardOperator? cardOperator = null;
        if (payment.CardOperatorId.HasValue && payment.CardOperatorId.Value > 0)
        {
            cardOperator = await _paymentRepository.GetCardOperatorByIdAsync(payment.CardOperatorId.Value);
        }
        else if (!string.IsNullOrEmpty(payment.CardBrandMfe))
        {
            if (int.TryParse(payment.CardBrandMfe, out var oId))
            {
                cardOperator = await _paymentRepository.GetCardOperatorByIdAsync(oId);
            }
            if (cardOperator == null)
            {
                cardOperator = await _paymentRepository.GetCardOperatorByNameAsync(payment.CardBrandMfe);
            }
        }

        if (cardOperator != null)
        {
            // An operator found through CardBrandMfe fills CardOperatorId only when it is missing
            // or zero; a positive id already on the payment is never overwritten.
            if (!payment.CardOperatorId.HasValue || payment.CardOperatorId.Value == 0)
            {
                payment.CardOperatorId = cardOperator.Id;
            }

            // Buscar o prazo do método de pagamento
            var paymentMethodTerm = await _paymentRepository.GetPaymentMethodTermAsync(payment.PaymentMethodId, cardOperator.Id);

                if (paymentMethodTerm != null)
                {
                    // Calcular data de recebimento
                    if (paymentMethodTerm.DaysTerm > 0)
                    {
                        // Date drops the time of day, so a server time of 14:35 gives a credit
                        // date counted from midnight. A term of 0 or less credits on that same
                        // day.
                        payment.CreditDate = serverDateTime.Date.AddBusinessDays(paymentMethodTerm.DaysTerm);
                    }
                    else
                    {
                        payment.CreditDate = serverDateTime.Date;
                    }

                    // Aplicar taxa do prazo
                    payment.FeePercentage = paymentMethodTerm.FeePercentage;
                }
            }

        // Tratamento lógico para campos extras (Card Operator fixo para métodos que não o requerem)
        if (!payment.CardOperatorId.HasValue && payment.PaymentMethodId > 2)
        {
             payment.CardOperatorId = 99;
        }
    }

    /// <summary>
    /// Obtém os requisitos de pagamento para um método específico
    /// </summary>
    public async Task<PaymentRequirementsDto> GetPaymentRequirementsAsync(int paymentMethodId)
    {
        var fiscalConfig = await _systemConfigService.GetFiscalConfigurationAsync();
        var requireCardOrPixInfo = await _configService.ExigirInfoPagtoCartaoPixAsync();

        // The card and Pix groups are decided from the method id alone, against the
        // PaymentMethodType constants.
        var requiresCard = paymentMethodId is PaymentMethodType.Credito or PaymentMethodType.Debito or PaymentMethodType.VoucherAlimentacao or PaymentMethodType.ValeRefeicao;
        var requiresPix = paymentMethodId == PaymentMethodType.Pix || paymentMethodId == PaymentMethodType.PixInter;
        
        var requirements = new PaymentRequirementsDto();
        
        // Como o front usa isso, a ideia seria refletir se o form de captura de autorizador estará visível ao marcar integrado
        if (fiscalConfig.Active && requireCardOrPixInfo && (requiresCard || requiresPix))
        {
            requirements.RequiresAuthorizationNumber = true;
            requirements.RequiresCardOperator = requiresCard || requiresPix;
        }
        
        // RequiresPos is set to false for every method.
        requirements.RequiresPos = false;

        return requirements;
    }

    /// <summary>
    /// Obtém todos os tipos de pagamento disponíveis
    /// </summary>
    public async Task<PaymentTypesResponseDto> GetPaymentTypes()
    {
        // The same POS lookup that ProcessPayment calls with an id is called here with null, and
        // its result is handed to the mapper as the POS list.
        var paymentMethods = await _paymentRepository.GetPaymentMethodsAsync();
        var paymentTerms = await _paymentRepository.GetPaymentMethodTermsAsync();
        var posList = await _paymentRepository.GetLinkedPosAsync(null);

        var requirementsDict = new Dictionary<int, PaymentRequirementsDto>();

        // Requirements are computed per method through GetPaymentRequirementsAsync. The fiscal
        // configuration and setting are re-read once per method, and each method id gets exactly
        // one dictionary entry.
        foreach (var method in paymentMethods)
        {
            var requirements = await GetPaymentRequirementsAsync(method.Id);
            requirementsDict[method.Id] = requirements;
        }

        return PaymentMapping.ToPaymentTypesResponseDto(paymentMethods, paymentTerms, posList, requirementsDict);
    }

    public async Task<OrderPaymentResponseDto> GetOrderPayments(int orderId)
    {
        // The order is loaded first so an unknown id fails with ORDER_NOT_FOUND before payments
        // are queried.
        var order = await _orderRepository.GetOrderByIdAsync(orderId, includes: true) ?? throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);

        var payments = await _paymentRepository.GetPaymentsByOrderIdAsync(orderId);
        // No campaign contact is looked up; the mapper always receives null here.
        CampaignContact? campaignContact = null;

        return PaymentMapping.ToOrderPaymentResponseDto(order, payments, campaignContact);
    }

    public async Task<bool> DeletePayment(int paymentId, int orderId, User user)
    {
        var payment = await _paymentRepository.GetPaymentByIdAsync(paymentId);
        // A payment belonging to a different order is reported as not found rather than as a
        // mismatch.
        if (payment == null || payment.OrderId != orderId)
        {
            throw ConsumerException.NotFound(ResourceErrorMessages.PAYMENT_NOT_FOUND);
        }

        // Deletion is soft: a payment that already has a DeleteDate is rejected instead of being
        // stamped again.
        if (payment.DeleteDate.HasValue)
        {
            throw ConsumerException.BadRequest(ResourceErrorMessages.PAYMENT_ALREADY_DELETED);
        }
        
        var serverDateTime = await _systemRepository.GetServerDateTime();

        // DeleteDate is set before the cash register operation is built, so the mapper and the
        // observation see the payment already marked as deleted.
        payment.DeleteDate = serverDateTime;

        // A reversing cash register operation is created only for payments linked to a cash
        // register, with an observation built from the deleting user's id.
        if (payment.CashRegisterId.HasValue)
        {
            var observation = PaymentExtensions.CreateDeletionObservation(user.Id, payment);
            var cashRegisterOperation = PaymentMapping.ToCashRegisterOperation(
                payment,
                payment.CashRegisterId.Value,
                serverDateTime,
                observation);

            await _systemRepository.CreateCashRegisterOperationAsync(cashRegisterOperation);
        }

        // The stamped payment is written through the payment repository, not through the unit of
        // work used by CreatePayments.
        await _paymentRepository.UpdatePaymentAsync(payment);
        return true;
    }
}
