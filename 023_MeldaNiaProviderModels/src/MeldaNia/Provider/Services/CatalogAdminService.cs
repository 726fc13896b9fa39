/*
 * Builds the target URL for each Catalog v2 admin call and hands the request to the inherited
 * RequestAsync. Every public method follows the same three steps. It checks that the request
 * carries authentication, writes ResourceUrl onto the caller's request object from V2Base plus a
 * resource segment, the merchant id and an optional id or fixed suffix, then awaits RequestAsync
 * with the request and response types as generic arguments. The only state is the settings object
 * kept from construction, which V2Base reads again on each call. Several methods share one URL and
 * differ only in the request type they pass.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Consumer.Providers.Application.Models;
using Consumer.Providers.Application.Services;
using Microsoft.Extensions.Logging;
using MeldaNia.Provider.Models.Catalog;
using MeldaNia.Provider.Models.CatalogAdmin;

namespace MeldaNia.Provider.Services
{
    /// <summary>
    /// HTTP client for the Catalog v2 admin surface (items, categories, sizes, size
    /// types, item groups, item option groups) on MeldaNia. All endpoints live under
    /// the v2 base of the catalog API address. Every request must carry
    /// authentication, otherwise an UnauthorizedAccessException is thrown.
    /// </summary>
    public class CatalogAdminService : BaseService, ICatalogAdminService
    {
        /// <summary>
        /// Kept only so that V2Base can read the catalog API address; no other member of the class
        /// touches the settings.
        /// </summary>
        readonly MeldaNiaSettings _settings;

        /// <summary>
        /// The client factory, logger and optional initOptions callback go straight to BaseService.
        /// initOptions defaults to null, so callers that need no extra setup of the base service
        /// can leave it out.
        /// </summary>
        public CatalogAdminService(
            MeldaNiaSettings settings,
            IHttpClientFactory clientFactory,
            ILogger logger,
            Action<IBaseService> initOptions = null)
            : base(clientFactory, logger, initOptions)
        {
            // Stored without a null check. A null settings object is only noticed on the first
            // request, when V2Base dereferences it and throws a NullReferenceException.
            _settings = settings;
        }

        /// <summary>
        /// Expression-bodied, so the resolver runs on every access instead of once. Each request
        /// gets the address as the settings hold it at call time, resolved for
        /// CatalogApiVersion.V2. Every route below is appended to this value with a leading slash.
        /// </summary>
        string V2Base => CatalogApiAddressResolver.Resolve(_settings.CatalogApiAddress, CatalogApiVersion.V2);

        // ---------- Items (/v2/items) ----------

        public async Task<ItemAdminResponse> CreateItemAsync(CreateItemRequest request, CancellationToken cancellationToken = default)
        {
            // The check comes first, so a request without authentication throws before its
            // ResourceUrl is changed and before any call reaches RequestAsync.
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // Overwrites ResourceUrl on the caller's object, so reusing one request instance for
            // another call replaces the earlier target. Example: with MerchantId "m1" the URL
            // becomes the V2 base followed by "/items/m1". GetItemsAsync builds this same URL;
            // only the request type passed on differs.
            request.ResourceUrl = $"{V2Base}/items/{request.MerchantId}";
            // The request handed over already holds its target URL, which is why ResourceUrl is
            // assigned on the line above before this call. Any exception from RequestAsync reaches
            // the caller unchanged, since nothing here catches it.
            return await RequestAsync<CreateItemRequest, ItemAdminResponse>(request, cancellationToken);
        }

        public async Task<UploadItemImageResponse> UploadItemImageAsync(UploadItemImageRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // Built by concatenation, with the same result as the interpolated routes. For
            // MerchantId "m1" and ItemId "i7" the path ends "/items/m1/i7/image". A null
            // MerchantId or ItemId adds an empty segment, giving for example "/items/m1//image".
            request.ResourceUrl = V2Base + "/items/" + request.MerchantId + "/" + request.ItemId + "/image";
            return await RequestAsync<UploadItemImageRequest, UploadItemImageResponse>(request, cancellationToken);
        }

        public async Task<Response> DeleteItemImageAsync(DeleteItemImageRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // Same path as the upload call, with Origin added as the "origin" query parameter. For
            // Origin "web" the URL ends "/items/m1/i7/image?origin=web". Uses ItemId rather than
            // Id, like the upload call.
            request.ResourceUrl = $"{V2Base}/items/{request.MerchantId}/{request.ItemId}/image?origin={request.Origin}";
            return await RequestAsync<DeleteItemImageRequest, Response>(request, cancellationToken);
        }

        public async Task<ItemAdminResponse> UpdateItemAsync(UpdateItemRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // Update, delete and get of a single item all target "/items/{MerchantId}/{Id}".
            // Within this class, the request type given to RequestAsync is the only thing that
            // tells these three calls apart.
            request.ResourceUrl = $"{V2Base}/items/{request.MerchantId}/{request.Id}";
            return await RequestAsync<UpdateItemRequest, ItemAdminResponse>(request, cancellationToken);
        }

        public async Task<ItemAdminResponse> SetItemPausedAsync(SetItemPausedRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // Paused goes into the path, not a separate field of the URL. For MerchantId "m1" and
            // Id "i7" the URL ends "/items/m1/i7/pause/" followed by the text form of Paused. The
            // result is the same ItemAdminResponse type used by create, update and get.
            request.ResourceUrl = $"{V2Base}/items/{request.MerchantId}/{request.Id}/pause/{request.Paused}";
            return await RequestAsync<SetItemPausedRequest, ItemAdminResponse>(request, cancellationToken);
        }

        public async Task<Response> DeleteItemAsync(DeleteItemRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // Returns the base Response type rather than ItemAdminResponse, as every delete method
            // in this class does.
            request.ResourceUrl = $"{V2Base}/items/{request.MerchantId}/{request.Id}";
            return await RequestAsync<DeleteItemRequest, Response>(request, cancellationToken);
        }

        public async Task<PagedItemsResponse> GetItemsAsync(GetItemsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // Only MerchantId reaches the URL here. The result is typed as a page, but this method
            // adds no page number or size to the path.
            request.ResourceUrl = $"{V2Base}/items/{request.MerchantId}";
            return await RequestAsync<GetItemsRequest, PagedItemsResponse>(request, cancellationToken);
        }

        public async Task<ItemAdminResponse> GetItemAsync(GetItemRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // If Id is null, interpolation writes an empty string and the path ends in
            // "/items/m1/" with a trailing slash.
            request.ResourceUrl = $"{V2Base}/items/{request.MerchantId}/{request.Id}";
            return await RequestAsync<GetItemRequest, ItemAdminResponse>(request, cancellationToken);
        }

        public async Task<BatchUpsertItemResponse> BatchUpsertItemsAsync(BatchUpsertItemRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // Batch routes add a fixed "/batch" after the merchant id, so for "m1" the URL ends
            // "/items/m1/batch". Each later resource group repeats this pattern.
            request.ResourceUrl = $"{V2Base}/items/{request.MerchantId}/batch";
            return await RequestAsync<BatchUpsertItemRequest, BatchUpsertItemResponse>(request, cancellationToken);
        }

        // ---------- Categories (/v2/categories) ----------

        public async Task<CategoryAdminResponse> CreateCategoryAsync(CreateCategoryRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // Categories reuse the item route layout under "/categories". Create and list share
            // "/categories/{MerchantId}", and single-record calls add "/{Id}".
            request.ResourceUrl = $"{V2Base}/categories/{request.MerchantId}";
            return await RequestAsync<CreateCategoryRequest, CategoryAdminResponse>(request, cancellationToken);
        }

        public async Task<CategoryAdminResponse> UpdateCategoryAsync(UpdateCategoryRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // Id is used only to build the path. For MerchantId "m1" and Id "c2", update targets
            // "/categories/m1/c2".
            request.ResourceUrl = $"{V2Base}/categories/{request.MerchantId}/{request.Id}";
            return await RequestAsync<UpdateCategoryRequest, CategoryAdminResponse>(request, cancellationToken);
        }

        public async Task<Response> DeleteCategoryAsync(DeleteCategoryRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/categories/{request.MerchantId}/{request.Id}";
            return await RequestAsync<DeleteCategoryRequest, Response>(request, cancellationToken);
        }

        public async Task<PagedCategoriesResponse> GetCategoriesAsync(GetCategoriesRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/categories/{request.MerchantId}";
            return await RequestAsync<GetCategoriesRequest, PagedCategoriesResponse>(request, cancellationToken);
        }

        public async Task<CategoryAdminResponse> GetCategoryAsync(GetCategoryRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/categories/{request.MerchantId}/{request.Id}";
            return await RequestAsync<GetCategoryRequest, CategoryAdminResponse>(request, cancellationToken);
        }

        public async Task<BatchUpsertCategoryResponse> BatchUpsertCategoriesAsync(BatchUpsertCategoryRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // For MerchantId "m1" this yields the V2 base plus "/categories/m1/batch". The result
            // is the category batch response type, not a single CategoryAdminResponse.
            request.ResourceUrl = $"{V2Base}/categories/{request.MerchantId}/batch";
            return await RequestAsync<BatchUpsertCategoryRequest, BatchUpsertCategoryResponse>(request, cancellationToken);
        }

        // ---------- Sizes (/v2/sizes) ----------

        public async Task<SizeAdminResponse> CreateSizeAsync(CreateSizeRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // Sizes follow the same layout under "/sizes". A null MerchantId leaves the path
            // ending in "/sizes/", because interpolation writes null as an empty string.
            request.ResourceUrl = $"{V2Base}/sizes/{request.MerchantId}";
            return await RequestAsync<CreateSizeRequest, SizeAdminResponse>(request, cancellationToken);
        }

        public async Task<SizeAdminResponse> UpdateSizeAsync(UpdateSizeRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/sizes/{request.MerchantId}/{request.Id}";
            return await RequestAsync<UpdateSizeRequest, SizeAdminResponse>(request, cancellationToken);
        }

        public async Task<Response> DeleteSizeAsync(DeleteSizeRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // Shares the "/sizes/{MerchantId}/{Id}" path with update and get. The plain Response
            // returned is not typed to carry size data.
            request.ResourceUrl = $"{V2Base}/sizes/{request.MerchantId}/{request.Id}";
            return await RequestAsync<DeleteSizeRequest, Response>(request, cancellationToken);
        }

        public async Task<PagedSizesResponse> GetSizesAsync(GetSizesRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/sizes/{request.MerchantId}";
            // Lists sizes for one merchant; PagedSizesResponse is the paged counterpart of the
            // single-record SizeAdminResponse.
            return await RequestAsync<GetSizesRequest, PagedSizesResponse>(request, cancellationToken);
        }

        public async Task<SizeAdminResponse> GetSizeAsync(GetSizeRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/sizes/{request.MerchantId}/{request.Id}";
            return await RequestAsync<GetSizeRequest, SizeAdminResponse>(request, cancellationToken);
        }

        public async Task<BatchUpsertSizeResponse> BatchUpsertSizesAsync(BatchUpsertSizeRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/sizes/{request.MerchantId}/batch";
            return await RequestAsync<BatchUpsertSizeRequest, BatchUpsertSizeResponse>(request, cancellationToken);
        }

        // ---------- Size Types (/v2/size-types) ----------

        public async Task<SizeTypeAdminResponse> CreateSizeTypeAsync(CreateSizeTypeRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // The route segment is hyphenated, "/size-types", so for MerchantId "m1" create
            // targets "/size-types/m1".
            request.ResourceUrl = $"{V2Base}/size-types/{request.MerchantId}";
            return await RequestAsync<CreateSizeTypeRequest, SizeTypeAdminResponse>(request, cancellationToken);
        }

        public async Task<SizeTypeAdminResponse> UpdateSizeTypeAsync(UpdateSizeTypeRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/size-types/{request.MerchantId}/{request.Id}";
            return await RequestAsync<UpdateSizeTypeRequest, SizeTypeAdminResponse>(request, cancellationToken);
        }

        public async Task<Response> DeleteSizeTypeAsync(DeleteSizeTypeRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/size-types/{request.MerchantId}/{request.Id}";
            return await RequestAsync<DeleteSizeTypeRequest, Response>(request, cancellationToken);
        }

        public async Task<PagedSizeTypesResponse> GetSizeTypesAsync(GetSizeTypesRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/size-types/{request.MerchantId}";
            return await RequestAsync<GetSizeTypesRequest, PagedSizeTypesResponse>(request, cancellationToken);
        }

        public async Task<SizeTypeAdminResponse> GetSizeTypeAsync(GetSizeTypeRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/size-types/{request.MerchantId}/{request.Id}";
            // Returns the same SizeTypeAdminResponse type as create and update, so one response
            // type covers single size-type reads and writes.
            return await RequestAsync<GetSizeTypeRequest, SizeTypeAdminResponse>(request, cancellationToken);
        }

        public async Task<BatchUpsertSizeTypeResponse> BatchUpsertSizeTypesAsync(BatchUpsertSizeTypeRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/size-types/{request.MerchantId}/batch";
            return await RequestAsync<BatchUpsertSizeTypeRequest, BatchUpsertSizeTypeResponse>(request, cancellationToken);
        }

        // ---------- Item Groups (/v2/item-groups) ----------

        public async Task<ItemGroupAdminResponse> CreateItemGroupAsync(CreateItemGroupRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // Item groups use "/item-groups" with the same create, list, update, delete, get and
            // batch layout as the resources above.
            request.ResourceUrl = $"{V2Base}/item-groups/{request.MerchantId}";
            return await RequestAsync<CreateItemGroupRequest, ItemGroupAdminResponse>(request, cancellationToken);
        }

        public async Task<ItemGroupAdminResponse> UpdateItemGroupAsync(UpdateItemGroupRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/item-groups/{request.MerchantId}/{request.Id}";
            return await RequestAsync<UpdateItemGroupRequest, ItemGroupAdminResponse>(request, cancellationToken);
        }

        public async Task<Response> DeleteItemGroupAsync(DeleteItemGroupRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // For MerchantId "m1" and Id "g4" this deletes via "/item-groups/m1/g4", the same URL
            // that update and get use.
            request.ResourceUrl = $"{V2Base}/item-groups/{request.MerchantId}/{request.Id}";
            return await RequestAsync<DeleteItemGroupRequest, Response>(request, cancellationToken);
        }

        public async Task<PagedItemGroupsResponse> GetItemGroupsAsync(GetItemGroupsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/item-groups/{request.MerchantId}";
            return await RequestAsync<GetItemGroupsRequest, PagedItemGroupsResponse>(request, cancellationToken);
        }

        public async Task<ItemGroupAdminResponse> GetItemGroupAsync(GetItemGroupRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/item-groups/{request.MerchantId}/{request.Id}";
            return await RequestAsync<GetItemGroupRequest, ItemGroupAdminResponse>(request, cancellationToken);
        }

        public async Task<BatchUpsertItemGroupResponse> BatchUpsertItemGroupsAsync(BatchUpsertItemGroupRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/item-groups/{request.MerchantId}/batch";
            return await RequestAsync<BatchUpsertItemGroupRequest, BatchUpsertItemGroupResponse>(request, cancellationToken);
        }

        // ---------- Item Option Groups (/v2/item-option-groups) ----------

        public async Task<ItemOptionGroupAdminResponse> CreateItemOptionGroupAsync(CreateItemOptionGroupRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // "/item-option-groups" is the last of the six resource groups. Each of the six has
            // create, update, delete, list, get-one and batch methods built the same way.
            request.ResourceUrl = $"{V2Base}/item-option-groups/{request.MerchantId}";
            return await RequestAsync<CreateItemOptionGroupRequest, ItemOptionGroupAdminResponse>(request, cancellationToken);
        }

        public async Task<ItemOptionGroupAdminResponse> UpdateItemOptionGroupAsync(UpdateItemOptionGroupRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/item-option-groups/{request.MerchantId}/{request.Id}";
            return await RequestAsync<UpdateItemOptionGroupRequest, ItemOptionGroupAdminResponse>(request, cancellationToken);
        }

        public async Task<Response> DeleteItemOptionGroupAsync(DeleteItemOptionGroupRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/item-option-groups/{request.MerchantId}/{request.Id}";
            return await RequestAsync<DeleteItemOptionGroupRequest, Response>(request, cancellationToken);
        }

        public async Task<PagedItemOptionGroupsResponse> GetItemOptionGroupsAsync(GetItemOptionGroupsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/item-option-groups/{request.MerchantId}";
            // Lists option groups. Only MerchantId is placed in the URL, giving
            // "/item-option-groups/m1" for "m1".
            return await RequestAsync<GetItemOptionGroupsRequest, PagedItemOptionGroupsResponse>(request, cancellationToken);
        }

        public async Task<ItemOptionGroupAdminResponse> GetItemOptionGroupAsync(GetItemOptionGroupRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/item-option-groups/{request.MerchantId}/{request.Id}";
            return await RequestAsync<GetItemOptionGroupRequest, ItemOptionGroupAdminResponse>(request, cancellationToken);
        }

        public async Task<BatchUpsertItemOptionGroupResponse> BatchUpsertItemOptionGroupsAsync(BatchUpsertItemOptionGroupRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{V2Base}/item-option-groups/{request.MerchantId}/batch";
            // Ends "/item-option-groups/m1/batch" for MerchantId "m1". Like every batch method, it
            // returns a resource-specific batch response type.
            return await RequestAsync<BatchUpsertItemOptionGroupRequest, BatchUpsertItemOptionGroupResponse>(request, cancellationToken);
        }

        // ---------- Items: counts, by-size, complements ----------

        public async Task<ItemCountsResponse> GetItemCountsAsync(GetItemCountsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // These extra item routes sit under the same "/items/{MerchantId}" prefix as the CRUD
            // calls, with a fixed word where single-record calls place Id. For "m1" this ends
            // "/items/m1/counts".
            request.ResourceUrl = $"{V2Base}/items/{request.MerchantId}/counts";
            return await RequestAsync<GetItemCountsRequest, ItemCountsResponse>(request, cancellationToken);
        }

        public async Task<PagedProductsBySizeResponse> GetProductsBySizeAsync(GetProductsBySizeRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // Returns a paged result keyed on the "by-size" route. Only the merchant id is placed
            // in the path: "/items/m1/by-size".
            request.ResourceUrl = $"{V2Base}/items/{request.MerchantId}/by-size";
            return await RequestAsync<GetProductsBySizeRequest, PagedProductsBySizeResponse>(request, cancellationToken);
        }

        public async Task<PagedComplementsResponse> GetComplementsAsync(GetComplementsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // Lists complements under the items route, for example "/items/m1/complements". The
            // result is paged, like the other list calls.
            request.ResourceUrl = $"{V2Base}/items/{request.MerchantId}/complements";
            return await RequestAsync<GetComplementsRequest, PagedComplementsResponse>(request, cancellationToken);
        }

        public async Task<ComplementsSummaryResponse> GetComplementsSummaryAsync(GetComplementsSummaryRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // Adds one more fixed segment after complements, so for "m1" the URL ends
            // "/items/m1/complements/summary".
            request.ResourceUrl = $"{V2Base}/items/{request.MerchantId}/complements/summary";
            return await RequestAsync<GetComplementsSummaryRequest, ComplementsSummaryResponse>(request, cancellationToken);
        }

        public async Task<ComplementLinksResponse> GetComplementLinksAsync(GetComplementLinksRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // The only route that uses ComplementId, which sits between "complements" and "links".
            // ComplementId "c3" with MerchantId "m1" gives "/items/m1/complements/c3/links".
            request.ResourceUrl = $"{V2Base}/items/{request.MerchantId}/complements/{request.ComplementId}/links";
            return await RequestAsync<GetComplementLinksRequest, ComplementLinksResponse>(request, cancellationToken);
        }

        // ---------- Item Groups: questions ----------

        public async Task<QuestionsResponse> GetQuestionsAsync(GetQuestionsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // Questions hang off the item-groups resource rather than items. For "m1" the URL ends
            // "/item-groups/m1/questions".
            request.ResourceUrl = $"{V2Base}/item-groups/{request.MerchantId}/questions";
            return await RequestAsync<GetQuestionsRequest, QuestionsResponse>(request, cancellationToken);
        }

        // ---------- Item Option Groups: observations ----------

        public async Task<ObservationsResponse> GetObservationsAsync(GetObservationsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            // Observations likewise hang off item-option-groups, giving
            // "/item-option-groups/m1/observations" for "m1". As elsewhere, the response comes
            // straight from RequestAsync without further handling.
            request.ResourceUrl = $"{V2Base}/item-option-groups/{request.MerchantId}/observations";
            return await RequestAsync<GetObservationsRequest, ObservationsResponse>(request, cancellationToken);
        }

    }
}
