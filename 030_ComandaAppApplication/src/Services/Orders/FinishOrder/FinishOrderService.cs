/*
 * Finishes an order under a per-order lock and inside one database transaction. The public entry
 * point takes a reference-counted semaphore for the order from a static table and then calls
 * FinishOrderExclusively. That method reads the order and validates its state, its items, its
 * payment total and the authorization numbers on fiscal payments. It then rebuilds the tip items,
 * processes reward points, applies the fiscal tag and recipient document, and stamps the close
 * date before saving and committing the unit of work. An exception from these steps rolls back and
 * is rethrown, but failures inside tip handling and the diagnostic file write are swallowed so
 * finalization continues.
 */
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.Services.Orders.FinishOrder;

using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Contracts.Responses.Orders.Reward;
using ComandaApp.Exception;
using ComandaApp.Domain.Entities;
using ComandaApp.Application.Common.Extensions;
using ComandaApp.Application.Common.Logging;
using ComandaApp.Application.Services.Base.Interfaces;
using ComandaApp.Application.Services.Rewards;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using ComandaApp.Domain.Models.Aggregates;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Domain.Repositories.Customers;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Repositories.Payments;

public class FinishOrderService : IFinishOrderService
{
    /// <summary>
    /// Subfolder under the resolved log directory where one text file is written per finished
    /// order, grouped by day.
    /// </summary>
    private const string OrderLogsFolderName = "Pedidos";

    // Serializa a finalização por OrderId: dois POSTs simultâneos para o mesmo pedido
    // (duplo toque/clique no app) passariam ambos pelas validações de leitura e cada um
    // acumularia ganhos/pontos/gorjeta. A trava é endereçada pelo OrderId (não por
    // instância do serviço), então vale também com o serviço registrado por request no DI.
    private static readonly Dictionary<int, OrderLock> OrderLocks = new Dictionary<int, OrderLock>();
    /// <summary>
    /// Guards every read and write of OrderLocks and of each entry's Holders count. A plain lock is
    /// enough here because nothing inside it awaits.
    /// </summary>
    private static readonly object OrderLocksSync = new();
    /// <summary>
    /// Maximum wait for a finalization already running on the same order. After this the caller
    /// gets a concurrent-change error instead of queuing forever.
    /// </summary>
    private static readonly TimeSpan OrderLockTimeout = TimeSpan.FromSeconds(60);

    /// <summary>
    /// One entry per order being finished: a single-slot semaphore plus the count of callers that
    /// currently reference it.
    /// </summary>
    private sealed class OrderLock
    {
        public SemaphoreSlim Semaphore { get; } = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Incremented for each caller that obtains the entry and decremented on every exit path.
        /// The entry is removed only at zero, so a waiting caller never sees its semaphore replaced
        /// by a fresh one.
        /// </summary>
        public int Holders { get; set; }
    }
    private readonly IRewardService _rewardService;
    private readonly IMessageQueueService _message;
    private readonly ISystemConfigurationService _systemConfiguration;
    private readonly IConfigurationService _configurationService;
    private readonly IUnitOfWork _unitOfWork;
    private readonly ISystemRepository _systemRepository;
    private readonly IReadOnlyOrderRepository _orderRepository;
    private readonly IReadOnlyProductRepository _productRepository;
    private readonly IReadOnlyPaymentRepository _paymentRepository;
    private readonly IReadOnlyContactRepository _contactRepository;
    private readonly IReadOnlyOrderItemRepository _orderItemRepository;
    private readonly ILogDirectoryResolver _logDirectory;
    private readonly ILogger<FinishOrderService> _logger;

    public FinishOrderService(
        IRewardService rewardService,
        IMessageQueueService message,
        ISystemConfigurationService systemConfiguration,
        IConfigurationService configurationService,
        IUnitOfWork unitOfWork,
        ISystemRepository systemRepository,
        IReadOnlyOrderRepository orderRepository,
        IReadOnlyProductRepository productRepository,
        IReadOnlyPaymentRepository paymentRepository,
        IReadOnlyContactRepository contactRepository,
        IReadOnlyOrderItemRepository orderItemRepository,
        ILogDirectoryResolver logDirectory,
        ILogger<FinishOrderService> logger)
    {
        _rewardService = rewardService;
        _message = message;
        _systemConfiguration = systemConfiguration;
        _configurationService = configurationService;
        _unitOfWork = unitOfWork;
        _systemRepository = systemRepository;
        _orderRepository = orderRepository;
        _productRepository = productRepository;
        _paymentRepository = paymentRepository;
        _contactRepository = contactRepository;
        _orderItemRepository = orderItemRepository;
        _logDirectory = logDirectory;
        _logger = logger;
    }

    /// <summary>
    /// Finaliza um pedido: valida, lança a gorjeta, processa os pontos em transação única
    /// e configura o documento fiscal. A mutação roda sob a trava do pedido
    /// (<see cref="OrderLock"/>) para impedir que dois POSTs simultâneos finalizem o mesmo
    /// pedido e acumulem os ganhos duas vezes.
    /// </summary>
    public async Task<RewardsOrderResponse> FinishOrder(FinishOrderRequest request, User user)
    {
        // Because OrderLocks is static, callers are serialized only within the same process.
        var orderLock = AcquireOrderLock(request.OrderId);

        // Espera pela trava; se ela não for obtida em OrderLockTimeout, a finalização paralela
        // anterior não terminou — devolve "conflito de edição simultânea".
        if (!await orderLock.Semaphore.WaitAsync(OrderLockTimeout))
        {
            // A timed-out caller still registered as a holder, so it must drop its reference here
            // or the entry would never leave the table.
            ReleaseOrderLock(request.OrderId, orderLock);
            throw ConsumerException.BadRequest(ResourceErrorMessages.CONCURRENT_CHANGE_CONFLICT);
        }

        try
        {
            return await FinishOrderExclusively(request, user);
        }
        finally
        {
            // Release the semaphore before dropping the holder count, so the next waiter proceeds
            // on the same object that stays in the table while it is referenced.
            orderLock.Semaphore.Release();
            ReleaseOrderLock(request.OrderId, orderLock);
        }
    }

    /// <summary>
    /// Returns the existing entry for the order, or creates and stores one, and counts the caller
    /// as a holder. The caller must balance this with exactly one ReleaseOrderLock.
    /// </summary>
    private static OrderLock AcquireOrderLock(int orderId)
    {
        lock (OrderLocksSync)
        {
            if (!OrderLocks.TryGetValue(orderId, out var orderLock))
            {
                orderLock = new OrderLock();
                OrderLocks[orderId] = orderLock;
            }

            orderLock.Holders++;
            return orderLock;
        }
    }

    private static void ReleaseOrderLock(int orderId, OrderLock orderLock)
    {
        lock (OrderLocksSync)
        {
            orderLock.Holders--;
            // Example: two callers for order 7 raise Holders to 2. The first finishes, leaving 1,
            // and the entry stays. The second finishes, leaving 0, and the entry is removed so the
            // table does not grow with every order ever finished.
            if (orderLock.Holders == 0)
            {
                OrderLocks.Remove(orderId);
            }
        }
    }

    private async Task<RewardsOrderResponse> FinishOrderExclusively(FinishOrderRequest request, User user)
    {
        // The close date comes from the server clock read before the transaction starts, not from
        // this machine's clock.
        var serverDateTime = await _systemRepository.GetServerDateTimeCONFIG();

        using var transaction = await _unitOfWork.BeginTransactionAsync(System.Data.IsolationLevel.ReadCommitted);

        try
        {
            // Lido dentro da mesma transação das escritas seguintes.
            var order = await _orderRepository.GetOrderByIdAsync(request.OrderId, true)
                        ?? throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);

            // Validation runs first, so a rejected order throws before any tip, points or fiscal
            // write is made. Each throw lands in the catch below and rolls back.
            await ValidateOrderFinalization(order);

            await ValidateOrderPayments(request.OrderId);

            await ValidateFiscalPaymentInfo(request.OrderId);

            // Tips are added after ValidateOrderPayments has already compared payments against the
            // order total. Any failure inside this call is swallowed, so it never aborts the
            // finalization.
            await AddTipToOrderAsync(request.OrderId, user.ContactId);

            // The points result is the value returned to the caller once the commit succeeds.
            var resultPoint = await _rewardService.ProcessRewardsPoints(request.OrderId, false);

            await ConfigureFiscalEmission(request.OrderId, request);

            // Closes the order, sends the finalization message and writes the log file. All of
            // this happens inside the transaction, before SaveChangesAsync and CommitAsync.
            await FinalizeOrder(request.OrderId, serverDateTime, user, order.Number);

            await _unitOfWork.SaveChangesAsync();

            await _unitOfWork.CommitAsync();

            return resultPoint;
        }
        catch
        {
            // Rolls back whatever the unit of work holds from every step above, then rethrows the
            // original exception unchanged.
            await _unitOfWork.RollbackAsync();
            throw;
        }
    }

    /// <summary>
    /// Fills the recipient document only when the order has none. A document sent in the request
    /// takes precedence over the tax id stored on the client contact. The only shown caller passes
    /// true for isFiscalActive.
    /// </summary>
    private async Task AssignAutomaticDocument(FinishOrderRequest request, bool isFiscalActive)
    {
        var order = await _orderRepository.GetOrderByIdAsync(request.OrderId, true);

        // The pattern also fails when the order is null, which makes the method do nothing. A
        // whitespace-only document counts as present and is not replaced.
        if (order is { RecipientDocumentNumber: null or "" })
        {
            // documento enviado pelo cliente
            if (isFiscalActive && !string.IsNullOrWhiteSpace(request.DocumentNumber) && request.DocumentType != null)
            {
                var documentType = OrderExtensions.VerifyDocument((short?)request.DocumentType, request.DocumentNumber);
                // When VerifyDocument cannot classify the number and returns None, the type sent
                // by the client is kept as given.
                var documentTypeId = documentType != DocumentTypes.None
                    ? (short)documentType
                    : (short)request.DocumentType.Value;

                // The request number is stored formatted, while the contact's tax id in the branch
                // below is stored as it is.
                order.RecipientDocumentNumber = request.DocumentNumber.FormatDocument();
                order.RecipientDocumentTypeId = documentTypeId;

                await _orderRepository.UpdateOrderFiscalDocumentAsync(
                    request.OrderId,
                    order.RecipientDocumentNumber,
                    order.RecipientDocumentTypeId);
            }
            else if (isFiscalActive)
            {
                // documento armazenado no client
                if (order.ClientContactId is > 0)
                {
                    // A client id of zero, negative or null skips this lookup. A positive id that
                    // no longer exists aborts the whole finalization.
                    var contact = await _contactRepository.GetContactByIdAsync(order.ClientContactId.Value, null)
                                  ?? throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_CLIENT_NOT_FOUND);

                    if (!string.IsNullOrWhiteSpace(contact.TaxId))
                    {
                        var documentType = OrderExtensions.VerifyDocument(contact.RecipientDocumentTypeId, contact.TaxId);
                        // An unclassifiable tax id falls back to the Cpf type.
                        var documentTypeId = documentType != DocumentTypes.None
                            ? (short)documentType
                            : (short)DocumentTypes.Cpf;

                        // CNPJ ou CPF
                        order.RecipientDocumentNumber = contact.TaxId;
                        order.RecipientDocumentTypeId = documentTypeId;

                        await _orderRepository.UpdateOrderFiscalDocumentAsync(
                            request.OrderId,
                            contact.TaxId,
                            documentTypeId);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called last, after validation, tips, points and fiscal configuration have all run.
    /// </summary>
    private async Task FinalizeOrder(int orderId, DateTime serverDateTime, User user, int? orderNumber)
    {
        await _orderRepository.UpdateOrderCloseDateAsync(orderId, serverDateTime);

        await _message.OrderMessage(orderId, OrderChanges.Finalizacao, false);

        await LogOrderFinishAsync(user.Username, orderId, orderNumber);
    }

    /// <summary>
    /// Registra no diagnóstico (log) quem finalizou o pedido, qual o pedido e a mesa
    /// no momento da finalização. Nunca interrompe a finalização: qualquer falha de
    /// gravação do arquivo só é reportada no logger do backend.
    /// </summary>
    private async Task LogOrderFinishAsync(string username, int orderId, int? orderNumber)
    {
        try
        {
            // Uses the local machine clock, not serverDateTime. DateTime.Now is read three times,
            // so the folder, file name and content can differ when a second or midnight boundary
            // is crossed.
            var now = DateTime.Now;
            var folder = _logDirectory.GetDirectory(OrderLogsFolderName, now.ToString("yyyy-MM-dd"));
            Directory.CreateDirectory(folder);

            // Example: order 42 finished at 14:03:07 gives "140307_P00042_" followed by four hex
            // characters of a new GUID. The suffix keeps two finishes within the same second from
            // colliding, and ids above 99999 keep all their digits.
            var fileName = $"{DateTime.Now:HHmmss}_P{orderId:D5}_{Guid.NewGuid().ToString("N")[..4]}.txt";
            var filePath = Path.Combine(folder, fileName);

            var content = $"""
                           ════════════════════════════════════════════════════════════
                                               FINALIZAÇÃO DE PEDIDO
                           ════════════════════════════════════════════════════════════
                           Data/Hora..................: {DateTime.Now:dd/MM/yyyy HH:mm:ss}
                           Usuário....................: {username,-25}
                           Pedido (Id)................: {orderId,-25}
                           Mesa/Comanda............: {orderNumber?.ToString() ?? "N/A",-25}
                           ════════════════════════════════════════════════════════════
                           """;

            await File.WriteAllTextAsync(filePath, content, System.Text.Encoding.UTF8);
        }
        catch (System.Exception ex)
        {
            // Any IO or path failure is only logged as a warning; the exception is not rethrown.
            _logger.LogWarning(ex, "Falha ao gravar o log de finalização do pedido {OrderId}.", orderId);
        }
    }

    private async Task ConfigureFiscalEmission(int orderId, FinishOrderRequest request)
    {
        var configFiscal = await _systemConfiguration.GetFiscalConfigurationAsync();
        // With fiscal emission inactive, neither the tag nor the recipient document is touched.
        if (configFiscal.Active)
        {
            // Tag AUTO-MOBILE TAG("M-CP")
            await _orderRepository.UpdateOrderTagAsync(orderId, "M-CP", true);

            // Indicador de emissão de NFC-e
            if (configFiscal.SaveDocument)
            {
                // Only attempted when the fiscal configuration asks for the document to be saved.
                await AssignAutomaticDocument(request, configFiscal.Active);
            }
        }
    }

    /// <summary>
    /// Checks run in this order, and the first failure throws: closed, deleted, kitchen printing
    /// pending, pending processing, item rules, and finally the origin rule when fiscal emission is
    /// active.
    /// </summary>
    private async Task ValidateOrderFinalization(Order order)
    {
        if (order.CloseDate.HasValue)
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ALREADY_CLOSED);

        if (order.DeleteDate.HasValue)
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_DELETED);

        if (await _orderItemRepository.HasPendingKitchenPrintingAsync(order.Id))
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_BEING_PROCESSED_BY_AGENT);
        
        if (order.HasPendingProcessing())
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_NOT_PROCESSING_IN_CONSUMER_AGENT);

        await ValidateOrderItems(order);

        var configNfce = await _systemConfiguration.GetFiscalConfigurationAsync();
        if (!configNfce.Active)
            return;

        // OriginOrderId is compared with the Desktop enum value. Orders of that origin cannot be
        // finished here only while fiscal emission is active.
        if (order.OriginOrderId == (int)Domain.Enums.OrderOrigin.Desktop)
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_CANNOT_BE_COMPLETED_API);
    }

    private async Task ValidateOrderItems(Order order)
    {
        var allOrderItems = await _orderItemRepository.GetOrderItemsByOrderIdAsync(order.Id);
        // Only top-level, non-deleted items are checked individually, and at least one must exist.
        // The full list, including children and deleted rows, is still passed on for complement
        // validation.
        var items = allOrderItems
            .Where(i => !i.ParentId.HasValue && i.DeleteDate == null)
            .ToList();

        if (items.Count == 0)
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_MIN_ONE_ITEM);

        foreach (var item in items)
            ValidateOrderItem(item, allOrderItems);
    }

    /// <summary>
    /// Products need a positive quantity and a positive total, and their complements are checked
    /// against the whole item list. A complement appearing as a top-level item is rejected. Other
    /// item types, such as the service items used for tips, pass without checks.
    /// </summary>
    private static void ValidateOrderItem(OrderItem item, List<OrderItem> allOrderItems)
    {
        if (item.OrderItemTypeId == (int)OrderItemTypes.Product)
        {
            if (item.Quantity <= 0)
                throw ConsumerException.BadRequest(
                    string.Format(ResourceErrorMessages.PRODUCT_INVALID_QUANTITY, item.ProductName));

            if (item.TotalValue <= 0)
                throw ConsumerException.BadRequest(
                    string.Format(ResourceErrorMessages.PRODUCT_WITH_UNCALCULATED_TOTAL, item.ProductName));

            item.ValidateItemComplements(allOrderItems);
        }
        else if (item.OrderItemTypeId == (int)OrderItemTypes.Complement)
        {
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.ORDER_COMPLEMENT_CANNOT_BE_A_PARENT_ITEM, item.ProductName));
        }
    }

    private async Task ValidateOrderPayments(int orderId)
    {
        // Re-reads the order rather than reusing the instance loaded by the caller.
        var order = await _orderRepository.GetOrderByIdAsync(orderId, true)
                    ?? throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);

        var totalPaid = await _paymentRepository.GetTotalPaymentsByOrderIdAsync(orderId);
        var totalCounter = await _paymentRepository.GetTotalByOrderIdAsync(orderId);
        // The two repository totals are summed before the comparison.
        var totalPayment = totalPaid + totalCounter;
        // A missing order total counts as zero.
        var totalAmount = order.TotalValue ?? 0;

        // Tolerance of one cent. For a total of 100.00, payments of 99.99 pass because the
        // difference of 0.01 is not greater than 0.01, while 99.98 fails.
        if (Math.Abs(totalAmount - totalPayment) > 0.01m)
            throw ConsumerException.BadRequest(
                string.Format(ResourceErrorMessages.ORDER_PAYMENT_TOTAL_VALUE_IS_DIFFERENT,
                    totalPayment.ToString("F2"), totalAmount.ToString("F2")));
    }

    private async Task ValidateFiscalPaymentInfo(int orderId)
    {
        var configNfce = await _systemConfiguration.GetFiscalConfigurationAsync();
        var configPayment = await _configurationService.ExigirInfoPagtoCartaoPixAsync();

        // The requirement applies only when fiscal emission is active and the payment
        // configuration flag is also set.
        if (!configNfce.Active || !configPayment)
            return;

        var payments = await _paymentRepository.GetPaymentMethod(orderId);
        int[] requiredTypes =
        [
            (int)PaymentMethodTypes.CartaoDebito,
            (int)PaymentMethodTypes.CartaoCredito,
            (int)PaymentMethodTypes.PixPagtoInstantaneo,
            (int)PaymentMethodTypes.ValeAlimentacao,
            (int)PaymentMethodTypes.PixOnline,
            (int)PaymentMethodTypes.ValeRefeicao
        ];

        // Stops at the first payment of a listed type with a blank authorization number. The
        // message shows the value as pt-BR currency, with a null value shown as zero.
        foreach (var p in payments)
        {
            if (requiredTypes.Contains(p.PaymentMethodId)
                && string.IsNullOrWhiteSpace(p.CardAuthorizationNumber))
            {
                throw ConsumerException.BadRequest(string.Format(
                    ResourceErrorMessages.AUTHORIZATION_NUMBER_REQUIRED_VALIDATE,
                    p.PaymentMethod.Description,
                    p.CardOperator.Name,
                    p.Value.GetValueOrDefault().ToString("C", new System.Globalization.CultureInfo("pt-BR"))));
            }
        }
    }

    /// <summary>
    /// Deletes the current tip items and recreates them from the order totals, so finishing again
    /// recalculates tips instead of adding them twice. collaboratorId receives the finishing user's
    /// contact id.
    /// </summary>
    private async Task AddTipToOrderAsync(int orderId, int? collaboratorId)
    {
        try
        {
            var tipConfig = await _systemConfiguration.GetTipConfigurationAsync();
            // When tips are disabled, existing tip items are left as they are.
            if (!tipConfig.Active)
                return;

            // Remove gorjetas existentes (recalcular e evitar duplicação)
            await RemoveExistingTipsAsync(orderId, tipConfig);

            var order = await _orderRepository.GetOrderByIdAsync(orderId, true);
            if (order == null)
                return;

            // Calcula os valores: retorna NormalValue e ExcessValue em um único cálculo
            var tipCalculation = OrderExtensions.CalculateTipValues(tipConfig, order.ServiceFeeTotal, order.ItemsTotal);

            // Adiciona item de Gorjeta Normal (se houver valor)
            if (tipConfig.TipProductId.HasValue && tipCalculation.NormalValue > 0)
            {
                // The normal tip is created only with a configured product, a positive value and a
                // product detail that exists; otherwise it is silently skipped.
                var productDetail = await _productRepository.GetProductDetailByProductIdAsync(tipConfig.TipProductId.Value);
                if (productDetail != null)
                {
                    await CreateTipOrderItemAsync(orderId, productDetail, tipCalculation.NormalValue, collaboratorId, "Gorjeta");
                }
            }

            // Adiciona item de Gorjeta Excedente (se houver excedente)
            if (tipConfig.ExcessTipProductCode.HasValue && tipCalculation.ExcessValue > 0)
            {
                // The excess tip follows the same rules as the normal tip but uses its own product
                // code and value.
                var productDetailExcess = await _productRepository.GetProductDetailByProductIdAsync(tipConfig.ExcessTipProductCode.Value);
                if (productDetailExcess != null)
                {
                    await CreateTipOrderItemAsync(orderId, productDetailExcess, tipCalculation.ExcessValue, collaboratorId, "Gorjeta Excedente");
                }
            }
        }
        catch
        {
           // Se der erro, não adiciona gorjeta mas continua com a finalização
        }
    }

    /// <summary>
    /// Soft-deletes every live item whose product matches either tip product by setting DeleteDate.
    /// An unset tip product id matches nothing.
    /// </summary>
    private async Task RemoveExistingTipsAsync(int orderId, TipConfigurationAggregates tipConfig)
    {
        var orderItems = await _orderItemRepository.GetOrderItemsByOrderIdAsync(orderId);
        var tipItems = orderItems
            .Where(item => !item.DeleteDate.HasValue &&
                          item.ProductDetail != null &&
                          (item.ProductDetail.ProductId == tipConfig.TipProductId ||
                           item.ProductDetail.ProductId == tipConfig.ExcessTipProductCode))
            .ToList();

        foreach (var item in tipItems)
        {
            item.DeleteDate = DateTime.Now;
            await _unitOfWork.UpdateAsync(item);
        }

        // Saves only when something was marked, so there is no extra round trip when there are no
        // previous tips.
        if (tipItems.Count > 0)
            await _unitOfWork.SaveChangesAsync();
    }

    /// <summary>
    /// Writes one service item of quantity 1 whose unit, item and total values all equal the tip
    /// value. It reuses a live service item of the same product detail if one exists, and saves the
    /// change immediately.
    /// </summary>
    private async Task CreateTipOrderItemAsync(int orderId, ProductDetail productDetail, decimal value, int? collaboratorId, string description)
    {
        const int qty = 1;
        var existingItem = (await _orderItemRepository.GetOrderItemsByOrderIdAsync(orderId))
            .FirstOrDefault(item => !item.DeleteDate.HasValue
                                    && item.ProductDetailId == productDetail.Id
                                    && item.OrderItemTypeId == (int)OrderItemTypes.Service);

        if (existingItem != null)
        {
            // The existing item's values are overwritten in place, so only one live tip item per
            // product detail is kept.
            existingItem.UnitValue = value;
            existingItem.ItemValue = value;
            existingItem.TotalValue = value;
            await _unitOfWork.UpdateAsync(existingItem);
        }
        else
        {
            // Falls back to the given description as the name when the product detail has no
            // loaded product.
            var orderItem = new OrderItem
            {
                OrderId = orderId,
                ProductDetailId = productDetail.Id,
                ProductName = productDetail.Product?.Name ?? description,

                Quantity = qty,

                UnitValue = value,
                ItemValue = value,
                TotalValue = value,

                CollaboratorId = collaboratorId,
                OrderItemTypeId = (int)OrderItemTypes.Service,
                ParentId = null,
                
                Details = string.Empty,
                RegistrationDateTime = DateTime.Now,
                
                // TODAS AS INFORMAÇÕES ABAIXO FORAM CRIADAS PARA A INCLUSÃO CORRETA DE UM ITEM DIRETO NA TABELA
                Printed = 'N',
                TableJunction = 'N',
                PrintedConsumptionForm = 'N',
                OrderOriginId = 1 
            };

            await _unitOfWork.AddWithoutCommitAsync(orderItem);
        }
        // Saves on both the update and insert paths. The change is committed only with the outer
        // transaction.
        await _unitOfWork.SaveChangesAsync();
    }
}
