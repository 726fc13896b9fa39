/*
 * Handles two order operations: listing a contact's recent items and closing an order. FinishOrder
 * loads the order and the server time, then opens a unit-of-work transaction. Inside it, it
 * validates the order state, items, payment totals and fiscal payment data. It then rewrites tip
 * items, processes loyalty points, applies fiscal tagging and document assignment, stamps the
 * close date and queues a finalization message. Finally it saves and commits; any exception rolls
 * back and is rethrown. The tip helpers call SaveChangesAsync on the same injected unit of work,
 * so when called from FinishOrder their writes run while its transaction is open.
 */
using ComandaApp.Exception;
using ComandaApp.Domain.Common.Extensions;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Auxiliary;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Models.Responses;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Repositories.Payments;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Domain.Repositories.Customers;
using ComandaApp.Domain.Services.Base.Interfaces;
using ComandaApp.Domain.Services.Loyalty.Interfaces;
using ComandaApp.Domain.Services.Orders.CreateAndUpdate.Helpers;
using ComandaApp.Domain.Services.Orders.Interfaces;
using Microsoft.EntityFrameworkCore.Storage;

namespace ComandaApp.Domain.Services.Orders;

public partial class OrderService : IOrderService
{
    private readonly ILoyaltyService _loyaltyService;
    private readonly IMessageQueueService _message;
    private readonly ISystemConfigurationService _systemConfiguration;
    private readonly IConfigurationService _configurationService;
    private readonly TagHelper _tagHelper;
    /// <summary>
    /// Shared by FinishOrder's transaction and the tip helpers' writes, so all of them go through
    /// one unit of work.
    /// </summary>
    private readonly IUnitOfWork _unitOfWork;
    private readonly ISystemRepository _systemRepository;
    private readonly IReadOnlyOrderRepository _orderRepository;
    private readonly IReadOnlyProductRepository _productRepository;
    private readonly IReadOnlyPaymentRepository _paymentRepository;
    private readonly IReadOnlyContactRepository _contactRepository;
    private readonly IReadOnlyOrderItemRepository _orderItemRepository;

    public OrderService(ILoyaltyService loyaltyService, IMessageQueueService message,
        ISystemConfigurationService systemConfiguration, TagHelper tagHelper,
        IUnitOfWork unitOfWork, ISystemRepository systemRepository, IReadOnlyOrderRepository orderRepository,
        IReadOnlyProductRepository productRepository, IReadOnlyPaymentRepository paymentRepository,
        IReadOnlyContactRepository contactRepository, IReadOnlyOrderItemRepository orderItemRepository,
        IConfigurationService configurationService)
    {
        _loyaltyService = loyaltyService;
        _message = message;
        _systemConfiguration = systemConfiguration;
        _tagHelper = tagHelper;
        _unitOfWork = unitOfWork;
        _systemRepository = systemRepository;
        _orderRepository = orderRepository;
        _productRepository = productRepository;
        _paymentRepository = paymentRepository;
        _contactRepository = contactRepository;
        _orderItemRepository = orderItemRepository;
        _configurationService = configurationService;
    }

    /// <summary>
    /// Passes 30 and the user's contact id to the repository and shapes the rows with
    /// ItemStructure, using the table-or-command setting.
    /// </summary>
    public async Task<List<RecentItemsResponseDto>> RecentItems(User user)
    {
        var orderItems = await _orderRepository.ListRecentsItems(30, user.ContactId);

        // With no items the method returns early, so the system setting is never queried.
        if (orderItems.Count == 0)
        {
            return [];
        }

        var modelGbl = await _systemRepository.GetTableOrCommand();

        return ItemStructure(orderItems, modelGbl);
    }

    /// <summary>
    /// Returns the loyalty result produced during closing. The order is looked up before the
    /// transaction opens, so a missing id throws NotFound without starting one.
    /// </summary>
    public async Task<LoyaltyOrderResult> FinishOrder(FinishOrderRequestDto request, User user)
    {
        // Read once up front and later written as the order's close date.
        var datetimeServer = await _systemRepository.GetServerDateTimeCONFIG();

        var order = await _orderRepository.GetOrderByIdAsync(request.OrderId, true)
                    ?? throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);

        // The using declaration disposes the transaction when the method exits. Rollback is done
        // explicitly in the catch block.
        using var transaction = await _unitOfWork.BeginTransactionAsync();
        try
        {
            // The three validations only read data, so a failing check throws before any tip,
            // loyalty or fiscal write is attempted.
            await ValidateOrderFinalization(order);
            await ValidateOrderPayments(request.OrderId);
            await ValidateFiscalPaymentInfo(request.OrderId);

            // Tip items are rewritten before loyalty and fiscal processing run.
            await AddTipToOrderAsync(request.OrderId, user.ContactId);
            var resultPoint = await _loyaltyService.ProcessLoyaltyPoints(request.OrderId, false); 

            await ConfigureFiscalEmission(request.OrderId);
            await FinalizeOrder(request.OrderId, datetimeServer);

            // Flushes pending tracked changes before the commit; the commit alone would not write
            // them.
            await _unitOfWork.SaveChangesAsync();

            await _unitOfWork.CommitAsync();

            return resultPoint;
        }
        catch
        {
            // Any failure, including NotFound from a later helper, undoes the whole close; the
            // bare throw keeps the original exception.
            await _unitOfWork.RollbackAsync();
            throw;
        }
    }

    /// <summary>
    /// Checks run in a fixed order: already closed, soft-deleted, pending kitchen printing, pending
    /// processing, then items. The origin check runs last and only when the fiscal configuration is
    /// active; in that case orders with Desktop origin are rejected.
    /// </summary>
    private async Task ValidateOrderFinalization(Order order)
    {
        if (order.CloseDate.HasValue)
        {
            throw ConsumerException.BadRequest(
                ResourceErrorMessages.ORDER_ALREADY_CLOSED);
        }

        if (order.DeleteDate.HasValue)
        {
            throw ConsumerException.BadRequest(
                ResourceErrorMessages.ORDER_DELETED);
        }

        if (await HasPendingPrinting(order))
        {
            throw ConsumerException.BadRequest(
                ResourceErrorMessages.ORDER_BEING_PROCESSED_BY_AGENT);
        }

        if (order.HasPendingProcessing())
        {
            throw ConsumerException.BadRequest(
                ResourceErrorMessages.ORDER_NOT_PROCESSING_IN_CONSUMER_AGENT);
        }

        await ValidateOrderItems(order);

        var configNFCE = await _systemConfiguration.GetFiscalConfigurationAsync();

        if (!configNFCE.Active)
        {
            return;
        }

        {
            if (order.OriginOrderId == (int)Enums.OrderOrigin.Desktop)
            {
                throw ConsumerException.BadRequest(
                    ResourceErrorMessages.ORDER_CANNOT_BE_COMPLETED_API);
            }
        }
    }

    /// <summary>
    /// Top-level items are those with no ParentId that are not soft-deleted. At least one must
    /// exist. Each is checked against the full list, children included, so its complements can be
    /// validated.
    /// </summary>
    private async Task ValidateOrderItems(Order order)
    {
        var allOrderItems = await _orderItemRepository.GetOrderItemsByOrderIdAsync(order.Id);

        var orderItems = allOrderItems
            .Where(i => !i.ParentId.HasValue && !i.DeleteDate.HasValue)
            .ToList();

        if (orderItems.Count == 0)
        {
            throw ConsumerException.BadRequest(
                ResourceErrorMessages.ORDER_MIN_ONE_ITEM);
        }

        foreach (var item in orderItems)
        {
            ValidateOrderItem(item, allOrderItems);
        }
    }

    /// <summary>
    /// Product items need a positive quantity and a positive total, and then their complements are
    /// checked. A Complement at top level is rejected. Any other type, such as the Service items
    /// used for tips, passes without checks.
    /// </summary>
    private static void ValidateOrderItem(OrderItem item, List<OrderItem> allOrderItems)
    {
        if (item.OrderItemTypeId == (int)OrderItemTypes.Product)
        {
            if (item.Quantity <= 0)
            {
                throw ConsumerException.BadRequest(string.Format(
                    ResourceErrorMessages.PRODUCT_INVALID_QUANTITY, item.ProductName));
            }

            if (item.TotalValue <= 0)
            {
                throw ConsumerException.BadRequest(
                    string.Format(
                        ResourceErrorMessages.PRODUCT_WITH_UNCALCULATED_TOTAL, item.ProductName));
            }

            item.ValidateItemComplements(allOrderItems);
        }
        else if (item.OrderItemTypeId == (int)OrderItemTypes.Complement)
        {
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.ORDER_COMPLEMENT_CANNOT_BE_A_PARENT_ITEM, item.ProductName));
        }
    }

    /// <summary>
    /// True if any live, unprinted ('N') item is a Product or ProductBySize. It must also be marked
    /// as a kitchen item ('S') or belong to an order from MobileCommand or Totem. Items whose
    /// ProductDetail or Product is not loaded never count.
    /// </summary>
    private async Task<bool> HasPendingPrinting(Order order)
    {
        var items = await _orderItemRepository.GetOrderItemsByOrderIdAsync(order.Id);
        return items.Any(item => !item.DeleteDate.HasValue &&
                                 item.Printed == 'N' &&
                                 item.ProductDetail?.Product != null &&
                                 (item.ProductDetail.Product.ProductTypeId == (int)ProductTypes.Product ||
                                  item.ProductDetail.Product.ProductTypeId == (int)ProductTypes.ProductBySize) &&
                                 (item.ProductDetail.Product.KitchenItem == 'S' ||
                                  item.Order?.OriginOrderId == (int)Enums.OrderOrigin.MobileCommand ||
                                  item.Order?.OriginOrderId == (int)Enums.OrderOrigin.Totem));
    }

    /// <summary>
    /// The order is reloaded here instead of using the one FinishOrder already holds. Paid and
    /// still-to-pay totals are summed; a null order total counts as 0.
    /// </summary>
    private async Task ValidateOrderPayments(int orderId)
    {
        var order = await _orderRepository.GetOrderByIdAsync(orderId, true)
                    ?? throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);

        var totalPaid = await _paymentRepository.GetTotalPaymentsByOrderIdAsync(orderId);
        var totalToPay = await _paymentRepository.GetTotalByOrderIdAsync(orderId);
        var totalPayment = totalPaid + totalToPay;
        var totalOrder = order.TotalValue ?? 0;

        // Tolerance of one cent. Example: order 50.00, paid 30.00 plus pending 19.99 gives 49.99,
        // a difference of 0.01, which passes; 49.98 fails.
        if (Math.Abs(totalOrder - totalPayment) > 0.01m)
        {
            throw ConsumerException.BadRequest(string.Format(
                    ResourceErrorMessages.ORDER_PAYMENT_TOTAL_VALUE_IS_DIFFERENT,
                    $"{totalPayment:F2}",
                    $"{totalOrder:F2}"
                )
            );
        }
    }

    /// <summary>
    /// Runs only when both the fiscal configuration is active and the card/Pix payment-info
    /// requirement is on. Each payment method then validates itself for closing.
    /// </summary>
    private async Task ValidateFiscalPaymentInfo(int orderId)
    {
        var configNFCE = await _systemConfiguration.GetFiscalConfigurationAsync();
        var requireCardPixPaymentInfoResult =
            await _configurationService.ExigirInfoPagtoCartaoPixAsync();

        if (!configNFCE.Active || !requireCardPixPaymentInfoResult)
            return;

        var payments = await _paymentRepository.GetPaymentMethod(orderId);

        foreach (var payment in payments)
        {
            payment.ValidatePaymentToClosed();
        }
    }

    /// <summary>
    /// Does nothing when fiscal configuration is inactive. Otherwise it tags the order "M-CP" and,
    /// if SaveDocument is set, fills in the recipient document.
    /// </summary>
    private async Task ConfigureFiscalEmission(int orderId)
    {
        var configFiscal = await _systemConfiguration.GetFiscalConfigurationAsync();

        if (!configFiscal.Active) return;

        await _tagHelper.UpdateOrderTagAsync(orderId, "M-CP");

        if (configFiscal.SaveDocument)
        {
            await AssignAutomaticDocument(orderId);
        }
    }

    /// <summary>
    /// Leaves the order untouched when it is missing or already has a recipient document number.
    /// </summary>
    private async Task AssignAutomaticDocument(int orderId)
    {
        var order = await _orderRepository.GetOrderByIdAsync(orderId, true);
        if (order is null) return;

        if (!string.IsNullOrEmpty(order.RecipientDocumentNumber)) return;

        // A lifted comparison: a null ClientContactId gives false, so the .Value below is only
        // reached with a value.
        if (order.ClientContactId > 0)
        {
            var contact = await _contactRepository.GetContactByIdAsync(order.ClientContactId.Value, null)
                          ?? throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_CLIENT_NOT_FOUND);

            order.RecipientDocumentNumber = contact.TaxId;
            // Default type 1, replaced below by VerifyDocument's result unless that result is 0.
            order.RecipientDocumentTypeId = 1;

            var calculateDocTypeId = OrderExtensions.VerifyDocument(contact.RecipientDocumentTypeId, contact.TaxId);

            if (calculateDocTypeId != 0)
            {
                order.RecipientDocumentTypeId = (short)calculateDocTypeId;
            }

            await _orderRepository.UpdateOrderFiscalDocumentAsync(
                orderId,
                order.RecipientDocumentNumber,
                order.RecipientDocumentTypeId.Value);
        }
    }

    /// <summary>
    /// Both calls run inside FinishOrder's transaction, before its SaveChangesAsync and
    /// CommitAsync.
    /// </summary>
    private async Task FinalizeOrder(int orderId, DateTime serverDateTime)
    {
        await _orderRepository.UpdateOrderCloseDateAsync(orderId, serverDateTime);

        await _message.OrderMessage(orderId, OrderChanges.Finalizacao, false);
    }

    /// <summary>
    /// Returns without changes when tips are inactive. Otherwise it soft-deletes the current tip
    /// items first and then recomputes normal and excess amounts from the reloaded order's
    /// service-fee and item totals. A new item is written only for a positive amount whose product
    /// is configured and found.
    /// </summary>
    private async Task AddTipToOrderAsync(int orderId, int? collaboratorId)
    {
        try
        {
            var tipConfig = await _systemConfiguration.GetTipConfigurationAsync();

            if (!tipConfig.Active)
            {
                return;
            }

            await RemoveExistingTipsAsync(orderId, tipConfig);

            var order = await _orderRepository.GetOrderByIdAsync(
                orderId, 
                includes: true);
            
            // At this point existing tips have already been removed, so a missing order leaves the
            // order with no tip items.
            if (order is null)
            {
                return;
            }

            var tipCalculation = OrderExtensions.CalculateTipValues(
                tipConfig,
                order.ServiceFeeTotal,
                order.ItemsTotal);

            if (tipConfig.TipProductId.HasValue && tipCalculation.ValorNormal > 0)
            {
                var productDetail = await _productRepository.GetProductDetailByProductIdAsync(
                    tipConfig.TipProductId.Value);

                if (productDetail is not null)
                {
                    await CreateTipOrderItemAsync(orderId, productDetail, tipCalculation.ValorNormal, collaboratorId, "Gorjeta");
                }
            }

            if (tipConfig.ExcessTipProductCode.HasValue && tipCalculation.ValorExcedente > 0)
            {
                var productDetail = await _productRepository.GetProductDetailByProductIdAsync(
                    tipConfig.ExcessTipProductCode.Value);

                if (productDetail is not null)
                {
                    await CreateTipOrderItemAsync(orderId, productDetail, tipCalculation.ValorExcedente, collaboratorId, "Gorjeta Excedente");
                }
            }
        }
        catch
        {
            throw;
        }
    }
    
    /// <summary>
    /// Reuses a live Service item with the same ProductDetailId by overwriting its unit, item and
    /// total values. Otherwise it adds a new quantity-1, unprinted Service item whose name falls
    /// back to description. Changes are saved immediately.
    /// </summary>
    private async Task CreateTipOrderItemAsync(int orderId, ProductDetail productDetail, decimal value, int? collaboratorId, string description)
    {
        const int quantityTips = 1;

        var existingItems = await _orderItemRepository.GetOrderItemsByOrderIdAsync(orderId);
        var existingTip = existingItems.FirstOrDefault(item =>
            !item.DeleteDate.HasValue &&
            item.ProductDetailId == productDetail.Id &&
            item.OrderItemTypeId == (int)OrderItemTypes.Service);

        if (existingTip != null)
        {
            existingTip.UnitValue = value;
            existingTip.ItemValue = value;
            existingTip.TotalValue = value;

            await _unitOfWork.UpdateAsync(existingTip);
        }
        else
        {
            var orderItem = new OrderItem
            {
                OrderId = orderId,
                ProductId = productDetail.ProductId,
                ProductDetailId = productDetail.Id,
                ProductName = productDetail.Product?.Name ?? description ,
                Quantity = quantityTips,
                UnitValue = value,
                ItemValue = value,
                TotalValue = value,
                CollaboratorId = collaboratorId,
                OrderItemTypeId = (int)OrderItemTypes.Service,
                ParentId = null,
                Details = string.Empty,
                RegistrationDateTime = DateTime.Now,
                Printed = 'N',
                TableJunction = 'N',
                PrintedConsumptionForm = 'N',
                OrderOriginId = 1
            };

            await _unitOfWork.AddWithoutCommitAsync(orderItem);
        }

        await _unitOfWork.SaveChangesAsync();
    }

    /// <summary>
    /// Soft-deletes every live item whose product matches either configured tip product, stamping
    /// the local time. SaveChangesAsync is called only when at least one item changed.
    /// </summary>
    private async Task RemoveExistingTipsAsync(int orderId, TipConfigurationResult tipConfig)
    {
        var existingItems = await _orderItemRepository.GetOrderItemsByOrderIdAsync(orderId);
        var tipItems = existingItems.Where(item =>
            !item.DeleteDate.HasValue &&
            item.ProductDetail is not null &&
            (item.ProductDetail.ProductId == tipConfig.TipProductId ||
            item.ProductDetail.ProductId == tipConfig.ExcessTipProductCode)).ToList();

        foreach (var tipItem in tipItems)
        {
            tipItem.DeleteDate = DateTime.Now;
            await _unitOfWork.UpdateAsync(tipItem);
        }

        if (tipItems.Count > 0)
        {
            await _unitOfWork.SaveChangesAsync();
        }
    }
}
