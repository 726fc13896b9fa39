/*
 * Declares merchant lookup and publishing; GetAsync and PublishAsync return the same
 * MerchantResponse shape, and each takes an optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using Consumer.PaymentHub.Provider.Models.Responses;
using Consumer.PaymentHub.Provider.Models.Requests;

namespace Consumer.PaymentHub.Provider.Services
{
    public interface IMerchantService
    {
        Task<MerchantResponse> GetAsync(GetMerchantRequest request, CancellationToken cancellationToken = default);

        Task<MerchantResponse> PublishAsync(PublishMerchantRequest request, CancellationToken cancellationToken = default);
    }
}
