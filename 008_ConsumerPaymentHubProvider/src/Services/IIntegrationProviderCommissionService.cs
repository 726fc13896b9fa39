/*
 * Declares the commission operations for integration providers: reading a commission summary and a
 * balance, and posting an adjustment or a withdrawal. The two writes return only the base Response
 * type, while the reads return typed payloads. Every call takes one request object and an optional
 * cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using Consumer.PaymentHub.Provider.Models.Responses;
using Consumer.PaymentHub.Provider.Models.Requests;

namespace Consumer.PaymentHub.Provider.Services
{
    public interface IIntegrationProviderCommissionService
    {
        Task<IntegrationProviderCommissionSummaryResponse> GetCommissionsAsync(GetProviderCommissionsRequest request, CancellationToken cancellationToken = default);
        Task<IntegrationProviderCommissionBalanceResponse> GetCommissionsBalanceAsync(GetProviderCommissionsBalanceRequest request, CancellationToken cancellationToken = default);
        Task<Response> CreateCommissionAdjustmentAsync(CreateProviderCommissionAdjustmentRequest request, CancellationToken cancellationToken = default);
        Task<Response> CreateCommissionWithdrawalAsync(CreateProviderCommissionWithdrawalRequest request, CancellationToken cancellationToken = default);
    }
}
