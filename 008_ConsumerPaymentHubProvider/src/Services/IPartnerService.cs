/*
 * Declares affiliate operations: listing, fetching one and creating one. Fetch and create return
 * the same AffiliateResponse, while the list returns AffiliatesResponse.
 */
using System.Threading;
using System.Threading.Tasks;
using Consumer.PaymentHub.Provider.Models.Responses;
using Consumer.PaymentHub.Provider.Models.Requests;

namespace Consumer.PaymentHub.Provider.Services
{
    public interface IPartnerService
    {
        Task<AffiliatesResponse> ListAffiliatesAsync(ListAffiliatesRequest request, CancellationToken cancellationToken = default);
        Task<AffiliateResponse> GetAffiliateAsync(GetAffiliateRequest request, CancellationToken cancellationToken = default);
        Task<AffiliateResponse> CreateAffiliateAsync(CreateAffiliateRequest request, CancellationToken cancellationToken = default);
    }
}
