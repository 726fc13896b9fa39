using MeldaNia.Provider.Models.Benefits;
using Consumer.Providers.Application.Models;
using Consumer.Providers.Application.Services;
using System.Net.Http;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using System;
using System.Threading;

namespace MeldaNia.Provider.Services;

/// <summary>
/// Represents a service for managing loyalty campaigns.
/// </summary>
public class BenefitsService : BaseService, IBenefitsService
{
    private readonly MeldaNiaSettings _settings;

    /// <summary>
    /// Initializes a new instance of the <see cref="BenefitsService"/> class.
    /// </summary>
    /// <param name="settings">The settings for the MeldaNia API.</param>
    /// <param name="clientFactory">The HTTP client factory.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="initOptions">An optional action to initialize the base service options.</param>
    public BenefitsService(MeldaNiaSettings settings, IHttpClientFactory clientFactory, ILogger logger, Action<IBaseService>? initOptions = default) : base(clientFactory, logger, initOptions)
    {
        // The settings reference is kept so each call reads the current BenefitsApiAddress rather
        // than a value captured at construction.
        _settings = settings;
    }

    /// <summary>
    /// Gets a merchant.
    /// </summary>
    /// <param name="request">The request object containing the necessary information.</param>
    /// <returns>A task representing the asynchronous operation. The task result contains the merchant response.</returns>
    public async Task<MerchantResponse> GetMerchantAsync(GetMerchantRequest request, CancellationToken cancellationToken = default)
    {
        // Authentication is checked before the address is set or any request is sent, so an
        // unauthenticated request is rejected without network traffic.
        if (!request.HasAuthentication())
            throw new UnauthorizedAccessException();

        // The address is interpolated as is, so a configured address ending in "/" produces a
        // double slash; a null address produces the relative "/merchants".
        request.ResourceUrl = $"{_settings.BenefitsApiAddress}/merchants";

        // ResourceUrl is assigned on the caller's request object, so reusing one request across
        // methods changes where it is sent.
        var response = await RequestAsync<GetMerchantRequest, MerchantResponse>(request, cancellationToken);

        return response;
    }

    /// <summary>
    /// Publishes a merchant.
    /// </summary>
    /// <param name="request">The request object containing the necessary information.</param>
    /// <returns>A task representing the asynchronous operation. The task result contains the merchant response.</returns>
    public async Task<MerchantResponse> PublishMerchantAsync(PublishMerchantRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasAuthentication())
            throw new UnauthorizedAccessException();

        // The publish endpoint is a sub-path of the merchants resource.
        request.ResourceUrl = $"{_settings.BenefitsApiAddress}/merchants/publish";

        var response = await RequestAsync<PublishMerchantRequest, MerchantResponse>(request, cancellationToken);

        return response;
    }

    /// <summary>
    /// Publishs the promotions asynchronous.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <returns></returns>
    public async Task<PromotionsResponse> PublishPromotionsAsync(PublishPromotionsRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasAuthentication())
            throw new UnauthorizedAccessException();

        // Publishing promotions uses the same response type as fetching them.
        request.ResourceUrl = $"{_settings.BenefitsApiAddress}/promotions/publish";

        var response = await RequestAsync<PublishPromotionsRequest, PromotionsResponse>(request, cancellationToken);

        return response;
    }

    /// <summary>
    /// Gets promotions.
    /// </summary>
    /// <param name="request">The request object containing the necessary information.</param>
    /// <returns>A task representing the asynchronous operation. The task result contains the promotions response.</returns>
    public async Task<PromotionsResponse> GetPromotionsAsync(GetPromotionsRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasAuthentication())
            throw new UnauthorizedAccessException();

        request.ResourceUrl = $"{_settings.BenefitsApiAddress}/promotions";

        var response = await RequestAsync<GetPromotionsRequest, PromotionsResponse>(request, cancellationToken);

        return response;
    }

    /// <summary>
    /// Get a promotion.
    /// </summary>
    /// <param name="request">The request object containing the necessary information.</param>
    /// <returns>A task representing the asynchronous operation. The task result contains the promotion response.</returns>
    public async Task<PromotionResponse> GetPromotionAsync(GetPromotionRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasAuthentication())
            throw new UnauthorizedAccessException();

        // PromotionId is inserted without escaping, so it must already be a valid path segment; an
        // empty id produces "/promotions/", the list address.
        request.ResourceUrl = $"{_settings.BenefitsApiAddress}/promotions/{request.PromotionId}";

        var response = await RequestAsync<GetPromotionRequest, PromotionResponse>(request, cancellationToken);

        return response;
    }

    /// <summary>
    /// Get a promotions by merchants.
    /// </summary>
    /// <param name="request">The request object containing the necessary information.</param>
    /// <returns>A task representing the asynchronous operation. The task result contains the promotions by merchant response.</returns>
    public async Task<GetPromotionsByMerchantsResponse> GetPromotionsByMerchantsAsync(GetPromotionsByMerchantsRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasAuthentication())
            throw new UnauthorizedAccessException();

        // This literal segment sits under "/promotions/", so a promotion whose id equals
        // "by-merchants" cannot be addressed through GetPromotionAsync.
        request.ResourceUrl = $"{_settings.BenefitsApiAddress}/promotions/by-merchants";

        var response = await RequestAsync<GetPromotionsByMerchantsRequest, GetPromotionsByMerchantsResponse>(request, cancellationToken);

        return response;
    }

    /// <summary>
    /// Gets the coupons.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <returns></returns>
    public async Task<CouponsResponse> GetCouponsAsync(GetCouponRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasAuthentication())
            throw new UnauthorizedAccessException();

        // The request type is singular but the endpoint and response cover many coupons.
        request.ResourceUrl = $"{_settings.BenefitsApiAddress}/coupons";

        var response = await RequestAsync<GetCouponRequest, CouponsResponse>(request, cancellationToken);

        return response;
    }

	/// <summary>
	/// Gets the loyalty campaign customer extracts.
	/// </summary>
	/// <param name="request">The request.</param>
	/// <param name="cancellationToken">The cancellation token.</param>
	/// <returns></returns>
	public async Task<LoyaltyCampaignCustomerExtractsResponse> GetLoyaltyCampaignCustomerExtractsAsync(GetLoyaltyCampaignCustomerExtractsRequest request, CancellationToken cancellationToken = default)
	{
		if (!request.HasAuthentication())
			throw new UnauthorizedAccessException();

		// Loyalty campaign actions share the "/loyalty-campaigns/" prefix and differ only in the
		// last segment.
		request.ResourceUrl = $"{_settings.BenefitsApiAddress}/loyalty-campaigns/extracts";

		var response = await RequestAsync<GetLoyaltyCampaignCustomerExtractsRequest, LoyaltyCampaignCustomerExtractsResponse>(request, cancellationToken);

		return response;
	}

    /// <summary>
    /// Validates a loyalty campaign.
    /// </summary>
    /// <param name="request">The request object containing the necessary information.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task<Response> ValidateLoyaltyCampaignAsync(ValidateLoyaltyCampaignRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasAuthentication())
            throw new UnauthorizedAccessException();

        // Validate, redeem, reward and reverse all return the plain Response type; the result
        // carries no campaign data.
        request.ResourceUrl = $"{_settings.BenefitsApiAddress}/loyalty-campaigns/validate";

        var response = await RequestAsync<ValidateLoyaltyCampaignRequest, Response>(request, cancellationToken);

        return response;
    }

    /// <summary>
    /// Redeems a loyalty campaign.
    /// </summary>
    /// <param name="request">The request object containing the necessary information.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task<Response> RedeemLoyaltyCampaignAsync(RedeemLoyaltyCampaignRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasAuthentication())
            throw new UnauthorizedAccessException();

        // Redeem is a separate endpoint from validate; calling it does not run validation in this
        // client first.
        request.ResourceUrl = $"{_settings.BenefitsApiAddress}/loyalty-campaigns/redeem";

        var response = await RequestAsync<RedeemLoyaltyCampaignRequest, Response>(request, cancellationToken);

        return response;
    }

    /// <summary>
    /// Rewards a loyalty campaign.
    /// </summary>
    /// <param name="request">The request object containing the necessary information.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task<Response> RewardLoyaltyCampaignAsync(RewardLoyaltyCampaignRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasAuthentication())
            throw new UnauthorizedAccessException();

        request.ResourceUrl = $"{_settings.BenefitsApiAddress}/loyalty-campaigns/reward";

        var response = await RequestAsync<RewardLoyaltyCampaignRequest, Response>(request, cancellationToken);

        return response;
    }

    /// <summary>
    /// Reverses a loyalty campaign.
    /// </summary>
    /// <param name="request">The request object containing the necessary information.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task<Response> ReverseLoyaltyCampaignAsync(ReverseLoyaltyCampaignRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasAuthentication())
            throw new UnauthorizedAccessException();

        // Reverse has its own endpoint; this client does not tie it to a previous redeem or reward
        // call.
        request.ResourceUrl = $"{_settings.BenefitsApiAddress}/loyalty-campaigns/reverse";

        var response = await RequestAsync<ReverseLoyaltyCampaignRequest, Response>(request, cancellationToken);

        return response;
    }

    /// <summary>
    /// Gets campaigns with purchase items.
    /// </summary>
    /// <param name="request">The request object containing the necessary information.</param>
    /// <returns></returns>
    public async Task<GetLoyaltyCampaignsWithPurchaseItemsResponse> GetCampaignsWithPurchaseItemsAsync(GetLoyaltyCampaignsWithPurchaseItemsRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasAuthentication())
            throw new UnauthorizedAccessException();

        // The response type names purchase items, while the method name drops "Loyalty".
        request.ResourceUrl = $"{_settings.BenefitsApiAddress}/loyalty-campaigns/purchase-items";

        var response = await RequestAsync<GetLoyaltyCampaignsWithPurchaseItemsRequest, GetLoyaltyCampaignsWithPurchaseItemsResponse>(request, cancellationToken);

        return response;
    }
}
