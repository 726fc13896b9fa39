/*
 * Declares the asynchronous benefits operations. These cover getting and publishing merchants and
 * promotions, listing promotions by merchant, and getting coupons. They also cover the loyalty
 * campaign steps (validate, redeem, reward and reverse), customer extracts, and campaigns for
 * purchase items. Every method takes one request object and an optional cancellation token, and
 * returns a task of its response type.
 */
using MeldaNia.Provider.Models.Benefits;
using Consumer.Providers.Application.Models;
using System.Threading;
using System.Threading.Tasks;

namespace MeldaNia.Provider.Services
{
    public interface IBenefitsService
    {
        Task<MerchantResponse> GetMerchantAsync(GetMerchantRequest request, CancellationToken cancellationToken = default);
        Task<MerchantResponse> PublishMerchantAsync(PublishMerchantRequest request, CancellationToken cancellationToken = default);
        Task<PromotionsResponse> PublishPromotionsAsync(PublishPromotionsRequest request, CancellationToken cancellationToken = default);
        Task<PromotionsResponse> GetPromotionsAsync(GetPromotionsRequest request, CancellationToken cancellationToken = default);
        Task<PromotionResponse> GetPromotionAsync(GetPromotionRequest request, CancellationToken cancellationToken = default);
        Task<GetPromotionsByMerchantsResponse> GetPromotionsByMerchantsAsync(GetPromotionsByMerchantsRequest request, CancellationToken cancellationToken = default);
        Task<CouponsResponse> GetCouponsAsync(GetCouponRequest request, CancellationToken cancellationToken = default);

        /// <summary>
        /// The loyalty request types are fully qualified, so they bind to the Benefits models even
        /// if another imported namespace declares the same names. These four methods return only
        /// the base Response.
        /// </summary>
        Task<Response> ValidateLoyaltyCampaignAsync(MeldaNia.Provider.Models.Benefits.ValidateLoyaltyCampaignRequest request, CancellationToken cancellationToken = default);
        Task<Response> RedeemLoyaltyCampaignAsync(MeldaNia.Provider.Models.Benefits.RedeemLoyaltyCampaignRequest request, CancellationToken cancellationToken = default);
        Task<Response> RewardLoyaltyCampaignAsync(MeldaNia.Provider.Models.Benefits.RewardLoyaltyCampaignRequest request, CancellationToken cancellationToken = default);
        Task<Response> ReverseLoyaltyCampaignAsync(MeldaNia.Provider.Models.Benefits.ReverseLoyaltyCampaignRequest request, CancellationToken cancellationToken = default);
        Task<LoyaltyCampaignCustomerExtractsResponse> GetLoyaltyCampaignCustomerExtractsAsync(MeldaNia.Provider.Models.Benefits.GetLoyaltyCampaignCustomerExtractsRequest request, CancellationToken cancellationToken = default);
        /// <summary>
        /// The token parameter here is named cancellation, so a caller that passes it by name must
        /// use that name.
        /// </summary>
        Task<GetLoyaltyCampaignsWithPurchaseItemsResponse> GetCampaignsWithPurchaseItemsAsync(GetLoyaltyCampaignsWithPurchaseItemsRequest request, CancellationToken cancellation = default);
    }
}
