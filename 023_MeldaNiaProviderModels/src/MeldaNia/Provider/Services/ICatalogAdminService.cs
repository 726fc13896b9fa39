/*
 * Declares the asynchronous contract for administering the catalog: items, categories, sizes, size
 * types, item groups and item option groups, plus a block of read-only catalog metrics. Each
 * entity region has the same shape of create, update, delete, paged list, single get and batch
 * upsert. Every method takes one request object and an optional cancellation token, and returns a
 * task of a typed response. Create, update and single get for an entity share one admin response
 * type, while deletes return the plain Response from Consumer.Providers.Application.Models. The
 * interface states no required call order; that is left to implementations.
 */
using System.Threading;
using System.Threading.Tasks;
using Consumer.Providers.Application.Models;
using MeldaNia.Provider.Models.CatalogAdmin;
using MeldaNia.Provider.Models.Catalog;

namespace MeldaNia.Provider.Services;

/// <summary>
/// Omitting the cancellation token passes default, which is CancellationToken.None and never
/// signals cancellation, so callers that need timeouts must supply their own token.
/// </summary>
public interface ICatalogAdminService
{
    #region Product

    Task<ItemAdminResponse> CreateItemAsync(CreateItemRequest request, CancellationToken cancellationToken = default);

    Task<ItemAdminResponse> UpdateItemAsync(UpdateItemRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Pausing returns the same ItemAdminResponse as create and update, so callers can read the
    /// item's resulting state from one response type across all three calls.
    /// </summary>
    Task<ItemAdminResponse> SetItemPausedAsync(SetItemPausedRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Delete returns only the shared Response, not an ItemAdminResponse, so no item data comes
    /// back after removal.
    /// </summary>
    Task<Response> DeleteItemAsync(DeleteItemRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Listing is paged through PagedItemsResponse; page selection travels inside GetItemsRequest
    /// rather than as separate parameters.
    /// </summary>
    Task<PagedItemsResponse> GetItemsAsync(GetItemsRequest request, CancellationToken cancellationToken = default);

    Task<ItemAdminResponse> GetItemAsync(GetItemRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Batch upsert has its own request and response types instead of taking a list of single
    /// requests, so per-entry results are reported through BatchUpsertItemResponse.
    /// </summary>
    Task<BatchUpsertItemResponse> BatchUpsertItemsAsync(BatchUpsertItemRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Image upload and image deletion are separate calls from item create and update, so changing
    /// an item's data and its image takes distinct requests.
    /// </summary>
    Task<UploadItemImageResponse> UploadItemImageAsync(UploadItemImageRequest request, CancellationToken cancellationToken = default);

    Task<Response> DeleteItemImageAsync(DeleteItemImageRequest request, CancellationToken cancellationToken = default);

    #endregion

    #region Category

    /// <summary>
    /// Categories repeat the item pattern: CategoryAdminResponse for create, update and get,
    /// Response for delete, a paged type for listing and a dedicated batch type.
    /// </summary>
    Task<CategoryAdminResponse> CreateCategoryAsync(CreateCategoryRequest request, CancellationToken cancellationToken = default);

    Task<CategoryAdminResponse> UpdateCategoryAsync(UpdateCategoryRequest request, CancellationToken cancellationToken = default);

    Task<Response> DeleteCategoryAsync(DeleteCategoryRequest request, CancellationToken cancellationToken = default);

    Task<PagedCategoriesResponse> GetCategoriesAsync(GetCategoriesRequest request, CancellationToken cancellationToken = default);

    Task<CategoryAdminResponse> GetCategoryAsync(GetCategoryRequest request, CancellationToken cancellationToken = default);

    Task<BatchUpsertCategoryResponse> BatchUpsertCategoriesAsync(BatchUpsertCategoryRequest request, CancellationToken cancellationToken = default);

    #endregion

    #region Size

    /// <summary>
    /// Sizes use the same six-call pattern, with SizeAdminResponse as the shared single-entity
    /// result.
    /// </summary>
    Task<SizeAdminResponse> CreateSizeAsync(CreateSizeRequest request, CancellationToken cancellationToken = default);

    Task<SizeAdminResponse> UpdateSizeAsync(UpdateSizeRequest request, CancellationToken cancellationToken = default);

    Task<Response> DeleteSizeAsync(DeleteSizeRequest request, CancellationToken cancellationToken = default);

    Task<PagedSizesResponse> GetSizesAsync(GetSizesRequest request, CancellationToken cancellationToken = default);

    Task<SizeAdminResponse> GetSizeAsync(GetSizeRequest request, CancellationToken cancellationToken = default);

    Task<BatchUpsertSizeResponse> BatchUpsertSizesAsync(BatchUpsertSizeRequest request, CancellationToken cancellationToken = default);

    #endregion

    #region SizeType

    /// <summary>
    /// Size types are administered apart from sizes, through their own request and response types.
    /// </summary>
    Task<SizeTypeAdminResponse> CreateSizeTypeAsync(CreateSizeTypeRequest request, CancellationToken cancellationToken = default);

    Task<SizeTypeAdminResponse> UpdateSizeTypeAsync(UpdateSizeTypeRequest request, CancellationToken cancellationToken = default);

    Task<Response> DeleteSizeTypeAsync(DeleteSizeTypeRequest request, CancellationToken cancellationToken = default);

    Task<PagedSizeTypesResponse> GetSizeTypesAsync(GetSizeTypesRequest request, CancellationToken cancellationToken = default);

    Task<SizeTypeAdminResponse> GetSizeTypeAsync(GetSizeTypeRequest request, CancellationToken cancellationToken = default);

    Task<BatchUpsertSizeTypeResponse> BatchUpsertSizeTypesAsync(BatchUpsertSizeTypeRequest request, CancellationToken cancellationToken = default);

    #endregion

    #region ItemGroup

    /// <summary>
    /// Item groups follow the same create, update, delete, list, get and batch shape.
    /// </summary>
    Task<ItemGroupAdminResponse> CreateItemGroupAsync(CreateItemGroupRequest request, CancellationToken cancellationToken = default);

    Task<ItemGroupAdminResponse> UpdateItemGroupAsync(UpdateItemGroupRequest request, CancellationToken cancellationToken = default);

    Task<Response> DeleteItemGroupAsync(DeleteItemGroupRequest request, CancellationToken cancellationToken = default);

    Task<PagedItemGroupsResponse> GetItemGroupsAsync(GetItemGroupsRequest request, CancellationToken cancellationToken = default);

    Task<ItemGroupAdminResponse> GetItemGroupAsync(GetItemGroupRequest request, CancellationToken cancellationToken = default);

    Task<BatchUpsertItemGroupResponse> BatchUpsertItemGroupsAsync(BatchUpsertItemGroupRequest request, CancellationToken cancellationToken = default);

    #endregion

    #region ItemOptionGroup

    /// <summary>
    /// Item option groups are managed apart from item groups, each with its own set of types.
    /// </summary>
    Task<ItemOptionGroupAdminResponse> CreateItemOptionGroupAsync(CreateItemOptionGroupRequest request, CancellationToken cancellationToken = default);

    Task<ItemOptionGroupAdminResponse> UpdateItemOptionGroupAsync(UpdateItemOptionGroupRequest request, CancellationToken cancellationToken = default);

    Task<Response> DeleteItemOptionGroupAsync(DeleteItemOptionGroupRequest request, CancellationToken cancellationToken = default);

    Task<PagedItemOptionGroupsResponse> GetItemOptionGroupsAsync(GetItemOptionGroupsRequest request, CancellationToken cancellationToken = default);

    Task<ItemOptionGroupAdminResponse> GetItemOptionGroupAsync(GetItemOptionGroupRequest request, CancellationToken cancellationToken = default);

    Task<BatchUpsertItemOptionGroupResponse> BatchUpsertItemOptionGroupsAsync(BatchUpsertItemOptionGroupRequest request, CancellationToken cancellationToken = default);

    #endregion

    #region Métricas administrativas de catálogo

    /// <summary>
    /// The metrics calls only read data: none of them has a create, update or delete counterpart,
    /// and each returns its own response type.
    /// </summary>
    Task<ItemCountsResponse> GetItemCountsAsync(GetItemCountsRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Products by size and complements come back as paged responses, while the summary, links,
    /// questions and observations calls return unpaged types.
    /// </summary>
    Task<PagedProductsBySizeResponse> GetProductsBySizeAsync(GetProductsBySizeRequest request, CancellationToken cancellationToken = default);

    Task<PagedComplementsResponse> GetComplementsAsync(GetComplementsRequest request, CancellationToken cancellationToken = default);

    Task<ComplementsSummaryResponse> GetComplementsSummaryAsync(GetComplementsSummaryRequest request, CancellationToken cancellationToken = default);

    Task<ComplementLinksResponse> GetComplementLinksAsync(GetComplementLinksRequest request, CancellationToken cancellationToken = default);

    Task<QuestionsResponse> GetQuestionsAsync(GetQuestionsRequest request, CancellationToken cancellationToken = default);

    Task<ObservationsResponse> GetObservationsAsync(GetObservationsRequest request, CancellationToken cancellationToken = default);

    #endregion
}
