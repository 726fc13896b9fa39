/*
 * Declares the asynchronous contract for catalog operations scoped to merchants: publishing,
 * deleting and pausing items, lookups by several keys, item images, summaries, and featured and
 * promotional items. Each method takes one request object and an optional cancellation token and
 * returns a task of its own typed response.
 */
using System.Threading;
using System.Threading.Tasks;
using MeldaNia.Provider.Models.Catalog;

namespace MeldaNia.Provider.Services;

public interface ICatalogService
{
    Task<PublishResponse> PublishAsync(PublishRequest request, CancellationToken cancellationToken = default);

    Task<DeleteResponse> DeleteAsync(DeleteRequest request, CancellationToken cancellationToken = default);

    Task<PauseResponse> PauseAsync(PauseRequest request, CancellationToken cancellationToken = default);

    Task<GetAllMerchantItemsResponse> GetAllAsync(GetAllMerchantItemsRequest request, CancellationToken cancellationToken = default);

    Task<GetMerchantItemResponse> GetAsync(GetMerchantItemRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Lookups by product external id, by size id and by merchant id plus ids are separate methods
    /// with separate request types rather than one filtered query.
    /// </summary>
    Task<GetMerchantItemsByProductExternalIdResponse> GetItemsByProductExternalIdAsync(GetMerchantItemsByProductExternalIdRequest request, CancellationToken cancellationToken = default);

    Task<GetMerchantItemsBySizeIdResponse> GetItemsBySizeIdAsync(GetMerchantItemsBySizeIdRequest request, CancellationToken cancellationToken = default);

    Task<UpdateHasPhotoResponse> UpdateHasPhotoAsync(UpdateHasPhotoRequest request, CancellationToken cancellationToken = default);

    Task<GetItemsByMerchantIdAndIdsResponse> GetItemsByMerchantIdAndIdsAsync(GetItemsByMerchantIdAndIdsRequest request, CancellationToken cancellationToken = default);

    Task<GetMerchantItemsImagesResponse> GetItemsImagesByMerchantAsync(GetMerchantItemsImagesRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// The method name is kept as declared; it publishes through PublishItemImageRequest and
    /// returns PublishItemImageResponse.
    /// </summary>
    Task<PublishItemImageResponse> PublishItemImageByAsync(PublishItemImageRequest request, CancellationToken cancellationToken = default);

    Task<GetMerchantItemImageResponse> GetItemImageByMerchantItemIdAsync(GetMerchantItemImageRequest request, CancellationToken cancellationToken = default);

    Task<GetSummaryByMerchantIdAndIdsResponse> GetSummaryByMerchantIdAndIdsAsync(GetSummaryByMerchantIdAndIdsRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Shares both request and response types with GetSummaryByMerchantIdAndIdsAsync, so the two
    /// accept identical input and the result type alone does not show which call produced it.
    /// </summary>
    Task<GetSummaryByMerchantIdAndIdsResponse> GetLoyaltySummaryAsync(GetSummaryByMerchantIdAndIdsRequest request, CancellationToken cancellationToken = default);

    Task<PublishFeaturedItemsResponse> PublishFeaturedItemsAsync(PublishFeaturedItemsRequest request, CancellationToken cancellationToken = default);

    Task<GetFeaturedItemsResponse> GetFeaturedItemsAsync(GetFeaturedItemsRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// The featured and promotional queries across merchants each take one request object, so the
    /// merchant set must be carried inside that request.
    /// </summary>
    Task<GetFeaturedItemsByMerchantsResponse> GetFeaturedItemsByMerchantsAsync(GetFeaturedItemsByMerchantsRequest request, CancellationToken cancellationToken = default);

    Task<GetPromotionalItemsByMerchantsResponse> GetPromotionalItemsByMerchantsAsync(GetPromotionalItemsByMerchantsRequest request, CancellationToken cancellationToken = default);
}
