/*
 * Creates, reads and adjusts merchant withdrawals and reads balances and statements, each scoped
 * to one provider through ProviderSlug under merchants/withdrawals. Each method rejects
 * unauthenticated requests, stores the built URL in request.ResourceUrl and calls RequestAsync.
 * The verb comes from the request object. This matters because CreateWithdrawalAsync and
 * GetWithdrawalsAsync build the same URL and differ only in that Method and in the response type.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Consumer.PaymentHub.Provider.Models.Requests;
using Consumer.PaymentHub.Provider.Models.Responses;
using Microsoft.Extensions.Logging;

namespace Consumer.PaymentHub.Provider.Services
{
    public class MerchantWithdrawalService : BaseService, IMerchantWithdrawalService
    {
        private const string RESOURCE_URL = "/merchants/withdrawals";

        public MerchantWithdrawalService(PaymentHubSettings settings, IHttpClientFactory clientFactory, ILogger logger)
            : base(settings, clientFactory, logger) { }

        public async Task<WithdrawalResponse> CreateWithdrawalAsync(CreateWithdrawalRequest request, CancellationToken cancellationToken = default)
        {
            // Because the check comes before the URL is built, a rejected request keeps its
            // previous ResourceUrl.
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Example: ApiAddress 'A' and slug 'p' give 'A/merchants/withdrawals/p', the same URL
            // that GetWithdrawalsAsync uses.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.ProviderSlug}";
            return await RequestAsync<CreateWithdrawalRequest, WithdrawalResponse>(request, cancellationToken);
        }

        public async Task<WithdrawalsResponse> GetWithdrawalsAsync(GetWithdrawalsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            
            // Same URL as CreateWithdrawalAsync, but the reply is parsed as WithdrawalsResponse
            // rather than a single WithdrawalResponse.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.ProviderSlug}";
            return await RequestAsync<GetWithdrawalsRequest, WithdrawalsResponse>(request, cancellationToken);
        }

        public async Task<WithdrawalResponse> GetWithdrawalByIdAsync(GetWithdrawalRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // The Id is appended after the slug: slug 'p' and Id 5 give '.../p/5'.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.ProviderSlug}/{request.Id}";
            return await RequestAsync<GetWithdrawalRequest, WithdrawalResponse>(request, cancellationToken);
        }

        public async Task<WithdrawalResponse> GetWithdrawalByTransferIdAsync(GetWithdrawalByTransferRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Looks a withdrawal up by TransferRequestId under the fixed 'by-transfer' segment, as
            // in '.../p/by-transfer/t'.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.ProviderSlug}/by-transfer/{request.TransferRequestId}";
            return await RequestAsync<GetWithdrawalByTransferRequest, WithdrawalResponse>(request, cancellationToken);
        }

        public async Task<WithdrawalResponse> RefreshWithdrawalStatusAsync(RefreshWithdrawalStatusRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Returns a single WithdrawalResponse, although the URL carries no withdrawal id.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.ProviderSlug}/refresh-status";
            return await RequestAsync<RefreshWithdrawalStatusRequest, WithdrawalResponse>(request, cancellationToken);
        }

        public async Task<WithdrawalBalanceResponse> GetBalanceAsync(GetWithdrawalBalanceRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Balance and statement add GetQueryString() after '?', as in '.../p/balance?x=1'; an
            // empty query string still leaves the '?'.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.ProviderSlug}/balance?{request.GetQueryString()}";
            return await RequestAsync<GetWithdrawalBalanceRequest, WithdrawalBalanceResponse>(request, cancellationToken);
        }

        public async Task<WithdrawalStatementResponse> GetStatementAsync(GetWithdrawalStatementRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.ProviderSlug}/statement?{request.GetQueryString()}";
            return await RequestAsync<GetWithdrawalStatementRequest, WithdrawalStatementResponse>(request, cancellationToken);
        }

        /// <summary>
        /// Callers get the base Response type, holding the raw JSON, the status code and any errors
        /// that RequestAsync recorded.
        /// </summary>
        public async Task<Response> CreateAdjustmentAsync(CreateLedgerAdjustmentRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.ProviderSlug}/adjustments";
            return await RequestAsync<CreateLedgerAdjustmentRequest, Response>(request, cancellationToken);
        }
    }
}
