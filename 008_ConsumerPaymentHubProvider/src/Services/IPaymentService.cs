/*
 * Declares payment operations: search, fetch by id, create, cancel, status check, disabling blocks
 * and card tokenization. Create, fetch and status check all return PaymentResponse, while cancel
 * and block disabling return only the base Response.
 */
using System.Threading;
using System.Threading.Tasks;
using Consumer.PaymentHub.Provider.Models.Responses;
using Consumer.PaymentHub.Provider.Models.Requests;

namespace Consumer.PaymentHub.Provider.Services
{
    public interface IPaymentService
    {
        Task<SearchPaymentResponse> SearchAsync(SearchPaymentRequest request, CancellationToken cancellationToken = default);
        Task<PaymentResponse> GetByIdAsync(GetPaymentRequest request, CancellationToken cancellationToken = default);
        Task<PaymentResponse> CreateAsync(CreatePaymentRequest request, CancellationToken cancellationToken = default);
        Task<Response> CancelAsync(CancelPaymentRequest request, CancellationToken cancellationToken = default);
        Task<PaymentResponse> CheckStatusAsync(CheckPaymentStatusRequest request, CancellationToken cancellationToken = default);
        Task<Response> DisableBlocksAsync(DisablePaymentBlocksRequest request, CancellationToken cancellationToken = default);
        /// <summary>
        /// Unlike the other members here, this one takes a provider name as a separate argument
        /// beside its TokenizeCardRequest.
        /// </summary>
        Task<TokenizeCardResponse> TokenizeCardAsync(string providerName, TokenizeCardRequest request, CancellationToken cancellationToken = default);
    }
}
