/*
 * Declares the asynchronous contract for catalog synchronization: reading changes, acknowledging
 * them, reading and toggling sync state, ingesting data, inspecting the queue, and reading or
 * upserting the catalog merchant.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MeldaNia.Provider.Models.CatalogSync;

namespace MeldaNia.Provider.Services;

public interface ICatalogSyncService
{
    Task<GetChangesResponse> GetChangesAsync(GetChangesRequest request, CancellationToken cancellationToken = default);

    Task<SyncStateResponse> AckAsync(AckSyncRequest request, CancellationToken cancellationToken = default);

    Task<SyncStateResponse> GetStateAsync(GetSyncStateRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns a list of IngestResponse for a single IngestRequest, so one ingest call can yield
    /// several results.
    /// </summary>
    Task<List<IngestResponse>> IngestAsync(IngestRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Unlike the other members, this takes a bare flag and an access token instead of a request
    /// object, and returns the same SyncStateResponse as AckAsync and GetStateAsync.
    /// </summary>
    Task<SyncStateResponse> SetLiveSyncEnabledAsync(bool enabled, string accessToken, CancellationToken cancellationToken = default);

    Task<PagedSyncQueueResponse> GetQueueAsync(GetSyncQueueRequest request, CancellationToken cancellationToken = default);

    Task<CatalogMerchantResponse> GetMerchantAsync(GetMerchantRequest request, CancellationToken cancellationToken = default);

    Task<CatalogMerchantResponse> UpsertMerchantAsync(UpsertMerchantRequest request, CancellationToken cancellationToken = default);
}
