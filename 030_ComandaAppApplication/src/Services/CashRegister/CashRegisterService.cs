/*
 * Runs the current user's cash register through its lifecycle: querying the current state,
 * opening, closing, and listing movements. Permissions decide which values a user may see and
 * whether closing with a mismatched balance needs admin approval. Balances are computed as the
 * initial balance plus payments the repository totals for the register. Changes are saved through
 * the unit of work, and opening and closing events are then appended to a daily text log.
 */
using ComandaApp.Application.UseCases.Authentication;
using ComandaApp.Contracts.Requests.Authentication;
using ComandaApp.Contracts.Responses.CashRegister;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Payments;
using ComandaApp.Domain.Security.Permission;
using ComandaApp.Exception;
using Microsoft.Extensions.Configuration;
using System.Text;

namespace ComandaApp.Application.Services.CashRegister
{
    public class CashRegisterService(
        ISystemRepository systemRepository,
        IReadOnlyPaymentRepository paymentRepository,
        IPermissionService permissionService,
        IAuthorizeAdminUseCase authorizeAdminUseCase,
        IUnitOfWork unitOfWork) : ICashRegisterService
    {
        /// <summary>
        /// Compared against user.Type; only this exact string escapes simplified mode.
        /// </summary>
        private const string Administrator = "Administrador";

        private readonly ISystemRepository _systemRepository = systemRepository;
        private readonly IReadOnlyPaymentRepository _paymentRepository = paymentRepository;
        private readonly IPermissionService _permissionService = permissionService;
        private readonly IAuthorizeAdminUseCase _authorizeAdminUseCase = authorizeAdminUseCase;
        private readonly IUnitOfWork _unitOfWork = unitOfWork;

        public async Task<CurrentCashRegisterResponse> GetCurrentAsync(User user)
        {
            // A user with only the restricted open/close permission and a type other than the
            // administrator type enters simplified mode. In that mode the balance is shown only
            // with the restricted view-balance permission, and history is hidden. For example, a
            // non-administrator with only the restricted permission gets canOpenClose true,
            // canViewHistory false, and canViewBalance false unless granted.
            var permissions = await _permissionService.GetUserPermissions(user.Username);
            bool hasCa01 = permissions.Contains(Permissions.AbrirFecharCaixa);
            bool hasCa30 = permissions.Contains(Permissions.AbrirFecharCaixaRestrito);
            bool canOpenClose = hasCa01 || hasCa30;
            bool isSimplifiedMode = user.Type != Administrator && hasCa30;
            bool canViewBalance = !isSimplifiedMode || permissions.Contains(Permissions.VisualizarSaldoCaixaRestrito);
            bool canViewHistory = hasCa01 && !isSimplifiedMode;

            var cashRegister = await _systemRepository.GetCashierByUserIdAsync(user.Id);

            // With no open register, only the permission flags are returned, with IsOpen false and
            // no id or balances.
            if (cashRegister == null)
            {
                return new CurrentCashRegisterResponse
                {
                    IsOpen = false,
                    CanViewHistory = canViewHistory,
                    CanOpenClose = canOpenClose,
                    CanViewBalance = canViewBalance,
                    IsSimplifiedMode = isSimplifiedMode
                };
            }

            decimal? currentBalance = null;

            // The payment total is queried only when the user may see the balance; otherwise
            // CurrentBalance stays null.
            if (canViewBalance)
            {
                var totalPayments = await _paymentRepository.GetTotalPaymentsByCashRegisterIdAsync(cashRegister.Id);
                currentBalance = cashRegister.InitialBalance + totalPayments;
            }

            return new CurrentCashRegisterResponse
            {
                IsOpen = true,
                Id = cashRegister.Id,
                OpeningDate = cashRegister.OpeningDate,
                InitialBalance = isSimplifiedMode ? null : cashRegister.InitialBalance,
                CurrentBalance = currentBalance,
                CanViewHistory = canViewHistory,
                CanOpenClose = canOpenClose,
                CanViewBalance = canViewBalance,
                IsSimplifiedMode = isSimplifiedMode
            };
        }

        public async Task<CashRegisterResponse> OpenAsync(decimal initialBalance, string observation, User user)
        {
            // Opening is idempotent per user: an already open register is returned as-is and the
            // new balance and observation are ignored, with nothing saved or logged.
            var existingCashier = await _systemRepository.GetCashierByUserIdAsync(user.Id);

            if (existingCashier != null)
            {
                return new CashRegisterResponse
                {
                    Id = existingCashier.Id,
                    OpeningDate = existingCashier.OpeningDate,
                    InitialBalance = existingCashier.InitialBalance
                };
            }
                
            // The opening time comes from the server clock via the repository, not from this
            // process's clock.
            var serverDate = await _systemRepository.GetServerDateTime();

            var cashRegister = new Domain.Entities.CashRegister
            {
                UserId = user.Id,
                OpeningDate = serverDate,
                InitialBalance = initialBalance,
                Observation = observation
            };

            await _unitOfWork.AddAsync(cashRegister);
            await _unitOfWork.SaveChangesAsync();

            // Logging runs only after the save has completed, and the response reads the
            // register's Id after that save.
            await LogCashRegisterEventAsync(user, "ABERTURA", cashRegister.InitialBalance, cashRegister.Observation);

            return new CashRegisterResponse
            {
                Id = cashRegister.Id,
                OpeningDate = cashRegister.OpeningDate,
                InitialBalance = cashRegister.InitialBalance
            };
        }

        public async Task<CashRegisterResponse> CloseAsync(decimal? informedFinalBalance, string? adminUsername, string? adminPassword, User user)
        {
            // The register and payment total are loaded before the informed balance is checked, so
            // a missing register reports the cashier error first.
            var cashRegister = await _systemRepository.GetCashierByUserIdAsync(user.Id) ?? throw ConsumerException.BadRequest(ResourceErrorMessages.CASHIER_NOT_OPEN);

            var totalPayments = await _paymentRepository.GetTotalPaymentsByCashRegisterIdAsync(cashRegister.Id);

            var serverDateTime = await _systemRepository.GetServerDateTime();
            decimal calculatedBalance = cashRegister.InitialBalance + totalPayments;

            if (!informedFinalBalance.HasValue)
            {
                throw ConsumerException.BadRequest(ResourceErrorMessages.INFORMED_FINAL_BALANCE_REQUIRED);
            }

            // Differences up to 0.01 are treated as equal. With a calculated 150.00, an informed
            // 150.01 passes unchanged, while 150.02 requires either the divergent-close permission
            // or admin credentials.
            if (Math.Abs(informedFinalBalance.Value - calculatedBalance) > 0.01M)
            {
                var permissions = await _permissionService.GetUserPermissions(user.Username);
                bool hasAuthorization = permissions.Contains(Permissions.FecharCaixaDivergente);

                if (!hasAuthorization)
                {
                    if (string.IsNullOrWhiteSpace(adminUsername) || string.IsNullOrWhiteSpace(adminPassword))
                    {
                        throw ConsumerException.BadRequest(ResourceErrorMessages.DIVERGENT_BALANCE_REQUIRES_AUTHORIZATION);
                    }

                    // The result of admin authorization is not inspected, and closing proceeds
                    // once the call returns.
                    await _authorizeAdminUseCase.Execute(new AuthorizeAdminRequest
                    {
                        Username = adminUsername,
                        Password = adminPassword
                    });
                }

                // The informed value is recorded only on a divergent close. A matching close
                // leaves it unset.
                cashRegister.InformedFinalBalance = informedFinalBalance;
            }

            cashRegister.ClosingDate = serverDateTime;
            // FinalBalance always stores the calculated balance, never the informed one.
            cashRegister.FinalBalance = calculatedBalance;

            await _unitOfWork.UpdateAsync(cashRegister);
            await _unitOfWork.SaveChangesAsync();

            await LogCashRegisterEventAsync(user, "FECHAMENTO", cashRegister.FinalBalance.GetValueOrDefault(), cashRegister.Observation);

            return new CashRegisterResponse
            {
                Id = cashRegister.Id,
                OpeningDate = cashRegister.OpeningDate,
                ClosingDate = cashRegister.ClosingDate,
                InitialBalance = cashRegister.InitialBalance,
                FinalBalance = cashRegister.FinalBalance
            };
        }

        public async Task<List<CashRegisterMovementResponse>> GetMovementsAsync(User user)
        {
            var permissions = await _permissionService.GetUserPermissions(user.Username);

            // Only the full open/close permission allows listing movements; the restricted
            // permission alone is rejected.
            if (!permissions.Contains(Permissions.AbrirFecharCaixa))
            {
                throw ConsumerException.UserWithoutPermission();
            }

            var cashRegister = await _systemRepository.GetCashierByUserIdAsync(user.Id) ?? throw ConsumerException.BadRequest(ResourceErrorMessages.CASHIER_NOT_OPEN);

            var payments = await _paymentRepository.GetPaymentsByCashRegisterIdAsync(cashRegister.Id);
            var operations = await _systemRepository.GetOperationsByCashRegisterIdAsync(cashRegister.Id);

            // Payments become entries. A missing value counts as 0, and a missing payment date
            // falls back to the register's opening date so sorting still has a key.
            var entryMovements = payments.Select(payment => new CashRegisterMovementResponse
            {
                Type = "entrada",
                Description = payment.PaymentMethod?.Description ?? "N/A",
                Value = payment.Value ?? 0,
                Date = payment.PaymentDate ?? cashRegister.OpeningDate,
                OrderId = payment.Order?.Id,
                OrderNumber = payment.Order?.Number,
                TableNumber = payment.Order?.TableNumber is short t ? t : null
            });

            var exitMovements = operations
                .Where(operation => operation.Type != 'E')
                .Select(operation => new CashRegisterMovementResponse
                {
                    Type = "saida",
                    Description = operation.Observation ?? "Estorno",
                    Value = operation.ExitValue ?? 0,
                    Date = operation.OperationDate
                });

            // Entries and exits are merged into one list sorted by date ascending; OrderBy is
            // stable, so ties keep entries before exits.
            return entryMovements.Concat(exitMovements).OrderBy(m => m.Date).ToList();
        }

        #region Private methods

        /// <summary>
        /// Static, so every service instance shares it and appends to the log file happen one at a
        /// time within the process.
        /// </summary>
        private static readonly SemaphoreSlim _logSemaphore = new(1, 1);

        /// <summary>
        /// Any failure, including directory creation or file access, is swallowed, so logging never
        /// affects the open or close result. One file per local day is written under a fixed
        /// directory.
        /// </summary>
        private static async Task LogCashRegisterEventAsync(User user, string eventType, decimal balance, string observation)
        {
            try
            {
                var now = DateTime.Now;

                string logDirectory = @"C:\Sites\ConsumerApi\logs\Caixa";
                Directory.CreateDirectory(logDirectory);

                var fileName = $"{now:dd-MM-yyyy}-HistoricoCaixa.txt";
                var filePath = Path.Combine(logDirectory, fileName);

                // The contact's name is preferred and the username is used when there is no
                // contact name. The balance is printed with two decimals, and a blank observation
                // prints as N/A.
                var username = user.Contact?.Name ?? user.Username;
                var line = $"{now:dd/MM/yyyy HH:mm:ss} | {eventType,-10} | Usuário: {user.Id} - {username} | Saldo Atual: R$ {balance:F2} | Observação: {(string.IsNullOrWhiteSpace(observation) ? "N/A" : observation)}{Environment.NewLine}";

                await _logSemaphore.WaitAsync();
                try
                {
                    await File.AppendAllTextAsync(filePath, line, Encoding.UTF8);
                }
                finally
                {
                    _logSemaphore.Release();
                }
            }
            catch
            {
                return;
            }
        }
        #endregion
    }
}
