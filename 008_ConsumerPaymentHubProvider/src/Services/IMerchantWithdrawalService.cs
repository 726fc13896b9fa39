/*
 * Declares merchant withdrawal operations: creating a withdrawal, listing, looking one up,
 * refreshing its status, and reading balance and statement, each through its own request type with
 * an optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using Consumer.PaymentHub.Provider.Models.Responses;
using Consumer.PaymentHub.Provider.Models.Requests;

namespace Consumer.PaymentHub.Provider.Services
{
    public interface IMerchantWithdrawalService
    {
        Task<WithdrawalResponse> CreateWithdrawalAsync(CreateWithdrawalRequest request, CancellationToken cancellationToken = default);
        Task<WithdrawalsResponse> GetWithdrawalsAsync(GetWithdrawalsRequest request, CancellationToken cancellationToken = default);
        /// <summary>
        /// Two lookups return the same WithdrawalResponse: this one by the withdrawal's id, the
        /// next by its transfer id.
        /// </summary>
        Task<WithdrawalResponse> GetWithdrawalByIdAsync(GetWithdrawalRequest request, CancellationToken cancellationToken = default);
        Task<WithdrawalResponse> GetWithdrawalByTransferIdAsync(GetWithdrawalByTransferRequest request, CancellationToken cancellationToken = default);
        Task<WithdrawalResponse> RefreshWithdrawalStatusAsync(RefreshWithdrawalStatusRequest request, CancellationToken cancellationToken = default);
        Task<WithdrawalBalanceResponse> GetBalanceAsync(GetWithdrawalBalanceRequest request, CancellationToken cancellationToken = default);
        Task<WithdrawalStatementResponse> GetStatementAsync(GetWithdrawalStatementRequest request, CancellationToken cancellationToken = default);
        /// <summary>
        /// Unlike the other members, which return withdrawal payloads, this returns only the base
        /// Response.
        /// </summary>
        Task<Response> CreateAdjustmentAsync(CreateLedgerAdjustmentRequest request, CancellationToken cancellationToken = default);
    }
}
