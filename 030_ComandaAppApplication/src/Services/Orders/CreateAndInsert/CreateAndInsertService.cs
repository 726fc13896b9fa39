/*
 * Creates one new order for the mobile command flow and returns its id. A process-wide semaphore
 * lets only one creation run at a time. Inside it, the client contact is read, then a serializable
 * transaction reads the password sequence, inserts the order, advances the sequence when a
 * password was issued, and commits. On any failure inside the transaction it rolls back and
 * rethrows.
 */
using System.Threading;
using ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers;
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Repositories.Customers;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Exception;
using Microsoft.Extensions.Logging;
using System.Data;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert;

public class CreateAndInsertService : ICreateAndInsertService
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly IReadOnlyOrderRepository _orderRepository;
    private readonly IReadOnlyContactRepository _contactRepository;
    private readonly PasswordHelper _passwordHelper;
    private readonly ILogger<CreateAndInsertService> _logger;
    /// <summary>
    /// Static, so all instances in the process share this single slot; it serializes creations
    /// within one process only, not across separate processes or servers.
    /// </summary>
    private static readonly SemaphoreSlim CreateOrderLock = new(1, 1);
    private static readonly TimeSpan CreateOrderLockTimeout = TimeSpan.FromSeconds(60);

    public CreateAndInsertService(
        IUnitOfWork unitOfWork,
        IReadOnlyOrderRepository orderRepository,
        IReadOnlyContactRepository contactRepository,
        PasswordHelper passwordHelper,
        ILogger<CreateAndInsertService> logger)
    {
        _unitOfWork = unitOfWork;
        _orderRepository = orderRepository;
        _contactRepository = contactRepository;
        _passwordHelper = passwordHelper;
        _logger = logger;
    }

    public async Task<int> CreateNewOrderAsync(
        User user,
        CreateOrderRequest request,
        string clientIP,
        Config configuration,
        DateTime serverDateTime)
    {
        // After 60 seconds without the slot the caller gets a bad-request error; this throw sits
        // outside the try, so Release is never called for a slot this call does not hold.
        if (!await CreateOrderLock.WaitAsync(CreateOrderLockTimeout))
            throw ConsumerException.BadRequest(
                ResourceErrorMessages.CONCURRENT_CHANGE_CONFLICT);

        try
        {
            return await CreateNewOrderExclusivelyAsync(
                user,
                request,
                clientIP,
                configuration,
                serverDateTime);
        }
        finally
        {
            // Runs on success or failure; without it every later creation would wait until its
            // timeout and then fail.
            CreateOrderLock.Release();
        }
    }

    /// <summary>
    /// Expects the caller to hold CreateOrderLock. A missing ClientContactId is looked up as 0, and
    /// when no contact is found the order's ClientContactId stays null.
    /// </summary>
    private async Task<int> CreateNewOrderExclusivelyAsync(
        User user,
        CreateOrderRequest request,
        string clientIP,
        Config configuration,
        DateTime serverDateTime)
    {
        // 1. Buscar contato fora da transação
        var contact = await _contactRepository.GetContactByIdAsync(request.ClientContactId ?? 0, "CF");

        // 2. Iniciar a transação
        using var transaction = await _unitOfWork.BeginTransactionAsync(IsolationLevel.Serializable);
        try
        {
            // 3. Criar Order dentro da transação
            var orderPassword = await _orderRepository.GetOrderPasswordAsync();
            // The result is nullable; when it is null the order has no password and the sequence
            // row is not updated, since the check further down requires both values.
            var password = await _passwordHelper.GeneratePasswordIfNeededAsync(OrderTypes.TableAndCommands, orderPassword);

            // Totals start at zero; CollaboratorId is the user's contact only when the
            // configuration flag equals 'S', otherwise null.
            var order = new Order
            {
                Number = request.NumberTable,
                Name = request.Observation,
                PeopleQuantity = request.PeopleQuantity,
                CreatorUserId = user.Id,
                OpeningDate = serverDateTime,
                ClientContactId = contact?.Id,
                Password = password,
                CollaboratorId = configuration.AssignUserToNewOrder == 'S'
                    ? user.ContactId
                    : null,
                ServiceTaxPercentage = configuration.ServiceFee,
                OriginOrderId = (int)Domain.Enums.OrderOrigin.MobileCommand,
                Tag = "M-NV",
                RequestedAccount = 'N',
                RequestedPrinting = 'N',
                ServiceFeeTotal = 0m,
                InvoiceIssued = 0,
                ItemsTotal = 0m,
                TotalValue = 0m,
                IcmsExemptionDiscountTotal = 0m,
                DeliveryAmount = 0m,
                MachineIdFull = clientIP,
                TableNumber = request.TableNumber.HasValue ? (short?)request.TableNumber.Value : null
            };

            _logger.LogInformation(
                "[CreateAndInsertService] Criando Order com Number={Number}, TableNumber={TableNumber}",
                order.Number,
                order.TableNumber);

            var savedOrder = await _unitOfWork.AddWithoutCommitAsync(order);
            // Flushes the insert inside the open transaction before the sequence update and
            // commit.
            await _unitOfWork.SaveChangesAsync();

            // 4. Atualiza OrderPassword se houver senha
            if (password.HasValue && orderPassword != null)
            {
                orderPassword.CurrentNumber = password;
                await _unitOfWork.UpdateAsync(orderPassword);
                await _unitOfWork.SaveChangesAsync();
            }

            // 5. Confirma a transação
            await _unitOfWork.CommitAsync();

            _logger.LogInformation(
                "[CreateAndInsertService] Commit OK - Order ID={OrderId}, TableNumber={TableNumber}",
                savedOrder.Id,
                savedOrder.TableNumber);

            return savedOrder.Id;
        }
        catch
        {
            // Any exception, including one from the commit, undoes the insert and the sequence
            // update and is rethrown unchanged.
            await _unitOfWork.RollbackAsync();
            throw;
        }
    }
}
