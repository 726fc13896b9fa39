/*
 * Exposes the catalog API's item endpoints as one async method each: publish, delete, pause,
 * several lookups, images, and featured and promotional items. Every method follows the same three
 * steps. It rejects a request whose HasAuthentication() is false with UnauthorizedAccessException.
 * It writes the full endpoint URL into the caller's request.ResourceUrl. It passes the request to
 * the inherited RequestAsync and returns its typed response unchanged. The URL prefix comes from
 * BaseAddress, which reads the injected settings on each call, and no method depends on another
 * having run first.
 */
using MeldaNia.Provider.Models.Catalog;

using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

using Consumer.Providers.Application.Extensions;
using Consumer.Providers.Application.Models;
using Consumer.Providers.Application.Services;

using Microsoft.Extensions.Logging;

namespace MeldaNia.Provider.Services
{
    /// <summary>
    /// The only thing this class stores is the settings reference, so nothing it keeps carries over
    /// from one call to the next.
    /// </summary>
    public class CatalogService : BaseService, ICatalogService
    {
        #region *** Fields ***

        /// <summary>
        /// Read on every BaseAddress access rather than cached, so a change to CatalogApiAddress or
        /// CatalogApiVersion on this same object shows up in the next URL built.
        /// </summary>
        private readonly MeldaNiaSettings _settings;

        #endregion


        #region *** Constructors ***

        /// <summary>
        /// settings is stored as given with no null check, so a null value only fails later, when
        /// BaseAddress dereferences it on the first request; initOptions goes straight to the base
        /// constructor.
        /// </summary>
        public CatalogService(MeldaNiaSettings settings, IHttpClientFactory clientFactory, ILogger logger, Action<IBaseService> initOptions = null)
                                  : base(clientFactory, logger, initOptions)
        {
            _settings = settings;
        }

        #endregion


        #region *** Private properties ***

        /// <summary>
        /// Falls back to CatalogApiVersion.V1 when the settings leave the version null; the
        /// resolver turns address and version into the prefix that every path below is appended to.
        /// </summary>
        private string BaseAddress => CatalogApiAddressResolver.Resolve(
                                          _settings.CatalogApiAddress,
                                          _settings.CatalogApiVersion ?? CatalogApiVersion.V1);

        #endregion


        #region *** Public methods ***

        public async Task<PublishResponse> PublishAsync(PublishRequest request, CancellationToken cancellationToken = default)
        {
            // The authentication check runs before ResourceUrl is touched, so a rejected request
            // leaves the caller's object as it was; each method below repeats this ordering.
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Overwrites any ResourceUrl the caller set; the request object is changed in place,
            // so passing it to another method replaces the URL again.
            request.ResourceUrl = BaseAddress + "/items/publish";

            PublishResponse response = await base.RequestAsync<PublishRequest, PublishResponse>(request, cancellationToken);

            return response;
        }


        public async Task<DeleteResponse> DeleteAsync(DeleteRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Id is appended as-is by string concatenation; a null string Id adds nothing, leaving
            // the URL ending in "/items/delete/".
            request.ResourceUrl = BaseAddress + "/items/delete/" + request.Id;

            DeleteResponse response = await base.RequestAsync<DeleteRequest, DeleteResponse>(request, cancellationToken);

            return response;
        }


        public async Task<PauseResponse> PauseAsync(PauseRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Same shape as the delete route, differing only in the action segment before the Id.
            request.ResourceUrl = BaseAddress + "/items/pause/" + request.Id;

            PauseResponse response = await base.RequestAsync<PauseRequest, PauseResponse>(request, cancellationToken);

            return response;
        }


        public async Task<GetAllMerchantItemsResponse> GetAllAsync(GetAllMerchantItemsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Example: MerchantId 42 gives BaseAddress + "/items/42"; GetAsync below extends this
            // same path with "/" + Id.
            request.ResourceUrl = BaseAddress + "/items/" + request.MerchantId;

            GetAllMerchantItemsResponse response = await base.RequestAsync<GetAllMerchantItemsRequest, GetAllMerchantItemsResponse>(request, cancellationToken);

            return response;
        }


        public async Task<GetMerchantItemResponse> GetAsync(GetMerchantItemRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Example: merchant 42 and item 7 give BaseAddress + "/items/42/7", one segment deeper
            // than the list-all route.
            request.ResourceUrl = BaseAddress + "/items/" + request.MerchantId + "/" + request.Id;

            GetMerchantItemResponse response = await base.RequestAsync<GetMerchantItemRequest, GetMerchantItemResponse>(request, cancellationToken);

            return response;
        }


        public async Task<GetMerchantItemsByProductExternalIdResponse> GetItemsByProductExternalIdAsync(GetMerchantItemsByProductExternalIdRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Interpolation builds the same kind of path as the concatenations elsewhere; the
            // fixed "product" segment keeps it apart from the "size" lookup below.
            request.ResourceUrl = $"{BaseAddress}/items/{request.MerchantId}/product/{request.ProductExternalId}";

            GetMerchantItemsByProductExternalIdResponse response = await base.RequestAsync<GetMerchantItemsByProductExternalIdRequest, GetMerchantItemsByProductExternalIdResponse>(request, cancellationToken);

            return response;
        }


        public async Task<GetMerchantItemsBySizeIdResponse> GetItemsBySizeIdAsync(GetMerchantItemsBySizeIdRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Example: merchant 42 and size 3 give BaseAddress + "/items/42/size/3".
            request.ResourceUrl = BaseAddress + "/items/" + request.MerchantId + "/size/" + request.SizeId;

            GetMerchantItemsBySizeIdResponse response = await base.RequestAsync<GetMerchantItemsBySizeIdRequest, GetMerchantItemsBySizeIdResponse>(request, cancellationToken);

            return response;
        }


        public async Task<UpdateHasPhotoResponse> UpdateHasPhotoAsync(UpdateHasPhotoRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // No id or merchant is placed in the URL here, unlike the per-item routes above.
            request.ResourceUrl = BaseAddress + "/items/update-hasphoto";

            UpdateHasPhotoResponse response = await base.RequestAsync<UpdateHasPhotoRequest, UpdateHasPhotoResponse>(request, cancellationToken);

            return response;
        }


        public async Task<GetItemsByMerchantIdAndIdsResponse> GetItemsByMerchantIdAndIdsAsync(GetItemsByMerchantIdAndIdsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Only the merchant is in the path; the "/list" suffix carries no item ids in the URL.
            request.ResourceUrl = BaseAddress + "/items/" + request.MerchantId + "/list";

            GetItemsByMerchantIdAndIdsResponse response = await base.RequestAsync<GetItemsByMerchantIdAndIdsRequest, GetItemsByMerchantIdAndIdsResponse>(request, cancellationToken);

            return response;
        }


        public async Task<GetSummaryByMerchantIdAndIdsResponse> GetSummaryByMerchantIdAndIdsAsync(GetSummaryByMerchantIdAndIdsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Shares its request and response types with GetLoyaltySummaryAsync; the two differ
            // only in the last path segment, "summary" versus "loyalty-summary".
            request.ResourceUrl = BaseAddress + "/items/" + request.MerchantId + "/list/summary";

            GetSummaryByMerchantIdAndIdsResponse response = await base.RequestAsync<GetSummaryByMerchantIdAndIdsRequest, GetSummaryByMerchantIdAndIdsResponse>(request, cancellationToken);

            return response;
        }


        public async Task<GetSummaryByMerchantIdAndIdsResponse> GetLoyaltySummaryAsync(GetSummaryByMerchantIdAndIdsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Same request and response types as the summary call above; only the
            // "/list/loyalty-summary" suffix differs.
            request.ResourceUrl = BaseAddress + "/items/" + request.MerchantId + "/list/loyalty-summary";

            GetSummaryByMerchantIdAndIdsResponse response = await base.RequestAsync<GetSummaryByMerchantIdAndIdsRequest, GetSummaryByMerchantIdAndIdsResponse>(request, cancellationToken);

            return response;
        }


        public async Task<GetMerchantItemImageResponse> GetItemImageByMerchantItemIdAsync(GetMerchantItemImageRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Keyed by ItemId alone, with no merchant segment; the URL is identical to the one
            // PublishItemImageByAsync builds, so the two calls differ only in the request and
            // response types given to RequestAsync.
            request.ResourceUrl = BaseAddress + "/items/" + request.ItemId + "/image";

            GetMerchantItemImageResponse response = await base.RequestAsync<GetMerchantItemImageRequest, GetMerchantItemImageResponse>(request, cancellationToken);

            return response;
        }

        public async Task<PublishItemImageResponse> PublishItemImageByAsync(PublishItemImageRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Same "/items/{ItemId}/image" URL as the image lookup above.
            request.ResourceUrl = BaseAddress + "/items/" + request.ItemId + "/image";

            PublishItemImageResponse response = await base.RequestAsync<PublishItemImageRequest, PublishItemImageResponse>(request, cancellationToken);

            return response;
        }

        public async Task<GetMerchantItemsImagesResponse> GetItemsImagesByMerchantAsync(GetMerchantItemsImagesRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // A fixed path with no merchant or item segment.
            request.ResourceUrl = BaseAddress + "/items/images";

            GetMerchantItemsImagesResponse response = await base.RequestAsync<GetMerchantItemsImagesRequest, GetMerchantItemsImagesResponse>(request, cancellationToken);

            return response;
        }


        public async Task<PublishFeaturedItemsResponse> PublishFeaturedItemsAsync(PublishFeaturedItemsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // A fixed path like "/items/publish", with "-featured" appended.
            request.ResourceUrl = BaseAddress + "/items/publish-featured";

            PublishFeaturedItemsResponse response = await base.RequestAsync<PublishFeaturedItemsRequest, PublishFeaturedItemsResponse>(request, cancellationToken);

            return response;
        }


        public async Task<GetFeaturedItemsResponse> GetFeaturedItemsAsync(GetFeaturedItemsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Example: merchant 42 gives BaseAddress + "/items/42/featured-items".
            request.ResourceUrl = BaseAddress + "/items/" + request.MerchantId + "/featured-items";

            GetFeaturedItemsResponse response = await base.RequestAsync<GetFeaturedItemsRequest, GetFeaturedItemsResponse>(request, cancellationToken);

            return response;
        }


        public async Task<GetFeaturedItemsByMerchantsResponse> GetFeaturedItemsByMerchantsAsync(GetFeaturedItemsByMerchantsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // A fixed path; no merchant id goes into the URL even though the route covers
            // merchants.
            request.ResourceUrl = BaseAddress + "/items/featured/by-merchants";

            GetFeaturedItemsByMerchantsResponse response = await base.RequestAsync<GetFeaturedItemsByMerchantsRequest, GetFeaturedItemsByMerchantsResponse>(request, cancellationToken);

            return response;
        }


        public async Task<GetPromotionalItemsByMerchantsResponse> GetPromotionalItemsByMerchantsAsync(GetPromotionalItemsByMerchantsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Mirrors the featured by-merchants route, with "promotional" in place of "featured".
            request.ResourceUrl = BaseAddress + "/items/promotional/by-merchants";

            GetPromotionalItemsByMerchantsResponse response = await base.RequestAsync<GetPromotionalItemsByMerchantsRequest, GetPromotionalItemsByMerchantsResponse>(request, cancellationToken);

            return response;
        }

        #endregion

    }
}
