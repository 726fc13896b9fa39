/*
 * Exposes the version 2 catalog sync endpoints: change feed, acknowledgement, sync state, queue,
 * merchant read and upsert, item ingest and the live-sync switch. Most methods check
 * HasAuthentication(), set ResourceUrl on the caller's request from the V2 prefix and return the
 * inherited RequestAsync result. IngestAsync works differently. It splits the items into lots of
 * at most MaxIngestBatchSize and builds a fresh request for each lot, carrying the caller's bearer
 * token, RequestId, IsIdempotent flag and headers. It then sends the lots one after another.
 * SetLiveSyncEnabledAsync builds its own request from a flag and a token.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Consumer.Providers.Application.Models;
using Consumer.Providers.Application.Services;

using MeldaNia.Provider.Models.CatalogSync;

using Microsoft.Extensions.Logging;

namespace MeldaNia.Provider.Services;

/// <summary>
/// Provider C# para a API de Sync do Catálogo (v2). Cobre o backfill
/// (<see cref="GetMerchantAsync"/> + <see cref="IngestAsync"/> + <see cref="AckAsync"/>),
/// a leitura de mudanças, estado e fila, e o toggle de live sync.
/// </summary>
public class CatalogSyncService : BaseService, ICatalogSyncService
{
    #region *** Constants ***

    /// <summary>
    /// Tamanho máximo de itens por request de ingest. IngestAsync divide os itens
    /// em lotes deste tamanho e envia um request por lote.
    /// </summary>
    public const int MaxIngestBatchSize = 50;

    #endregion


    #region *** Fields ***

    private readonly MeldaNiaSettings _settings;

    #endregion


    #region *** Constructors ***

    public CatalogSyncService(MeldaNiaSettings settings, IHttpClientFactory clientFactory, ILogger logger, Action<IBaseService> initOptions = null)
                              : base(clientFactory, logger, initOptions)
    {
        _settings = settings;
    }

    #endregion


    #region *** Private properties ***

    /// <summary>
    /// Pinned to CatalogApiVersion.V2 whatever the settings' CatalogApiVersion holds; only the
    /// address comes from settings, so this class and CatalogService can target different versions
    /// of the same configured address.
    /// </summary>
    private string V2Base => CatalogApiAddressResolver.Resolve(_settings.CatalogApiAddress, CatalogApiVersion.V2);

    #endregion


    #region *** Changes + ack ***

    /// <inheritdoc />
    public async Task<GetChangesResponse> GetChangesAsync(GetChangesRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

        request.ResourceUrl = V2Base + "/sync/changes";

        return await base.RequestAsync<GetChangesRequest, GetChangesResponse>(request, cancellationToken);
    }

    /// <inheritdoc />
    public async Task<SyncStateResponse> AckAsync(AckSyncRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

        // Returns the same SyncStateResponse type as GetStateAsync and SetLiveSyncEnabledAsync.
        request.ResourceUrl = V2Base + "/sync/ack";

        return await base.RequestAsync<AckSyncRequest, SyncStateResponse>(request, cancellationToken);
    }

    /// <inheritdoc />
    public async Task<SyncStateResponse> GetStateAsync(GetSyncStateRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

        request.ResourceUrl = V2Base + "/sync/state";

        return await base.RequestAsync<GetSyncStateRequest, SyncStateResponse>(request, cancellationToken);
    }

    /// <inheritdoc />
    public async Task<PagedSyncQueueResponse> GetQueueAsync(GetSyncQueueRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

        request.ResourceUrl = V2Base + "/sync/queue";

        return await base.RequestAsync<GetSyncQueueRequest, PagedSyncQueueResponse>(request, cancellationToken);
    }

    #endregion


    #region *** Backfill — getMerchant + upsertMerchant + ingest ***

    /// <inheritdoc />
    public async Task<CatalogMerchantResponse> GetMerchantAsync(GetMerchantRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

        request.ResourceUrl = $"{V2Base}/merchants/{request.MerchantId}";

        return await base.RequestAsync<GetMerchantRequest, CatalogMerchantResponse>(request, cancellationToken);
    }

    /// <inheritdoc />
    public async Task<CatalogMerchantResponse> UpsertMerchantAsync(UpsertMerchantRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

        // Builds the same URL as GetMerchantAsync; only the request and response types passed to
        // RequestAsync differ.
        request.ResourceUrl = $"{V2Base}/merchants/{request.MerchantId}";

        return await base.RequestAsync<UpsertMerchantRequest, CatalogMerchantResponse>(request, cancellationToken);
    }

    /// <inheritdoc />
    public async Task<List<IngestResponse>> IngestAsync(IngestRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

        // A null Items list is treated as empty.
        List<IngestChangeItem> items = request.Items ?? new List<IngestChangeItem>();
        // This return comes before the Bearer check below, so an empty request returns an empty
        // list with no HTTP call even when its authentication is not BearerAuthentication.
        if (items.Count == 0)
            return new List<IngestResponse>();

        // Reusa o token do Authentication que o caller montou para cada lote.
        if (request.Authentication is not BearerAuthentication bearer)
            throw new UnauthorizedAccessException("IngestAsync exige autenticação Bearer.");

        List<List<IngestChangeItem>> batches = Chunk(items, MaxIngestBatchSize);
        // Sized to the lot count; responses end up in lot order, one per lot.
        List<IngestResponse> responses = new(batches.Count);

        // Um request por lote, enviados sequencialmente.
        foreach (var batch in batches)
        {
            // The caller's request is never sent itself: each lot gets a new IngestRequest, and
            // the same RequestId is copied to every lot.
            var batchRequest = new IngestRequest(bearer.Token, batch)
            {
                ResourceUrl = $"{V2Base}/sync/ingest",
                RequestId = request.RequestId,
                IsIdempotent = request.IsIdempotent
            };

            // Headers are copied into a new dictionary per lot, so no lot shares the caller's
            // dictionary instance.
            if (request.HasHeaders())
                batchRequest.Headers = new Dictionary<string, string>(request.Headers!);

            // If a lot throws, the exception leaves the method: earlier lots have already been
            // sent, and their collected responses are not returned.
            responses.Add(await base.RequestAsync<IngestRequest, IngestResponse>(batchRequest, cancellationToken));
        }

        return responses;
    }

    #endregion


    #region *** Runtime toggles ***

    /// <inheritdoc />
    public async Task<SyncStateResponse> SetLiveSyncEnabledAsync(bool enabled, string accessToken, CancellationToken cancellationToken = default)
    {
        // The request is built here from the token and flag, so callers never set ResourceUrl or
        // headers for this call.
        var request = new SetLiveSyncEnabledRequest(accessToken, enabled);

        if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

        // O toggle é parte do path: /sync/live-sync/true ou /sync/live-sync/false.
        request.ResourceUrl = V2Base + "/sync/live-sync/" + (request.Enabled ? "true" : "false");

        return await base.RequestAsync<SetLiveSyncEnabledRequest, SyncStateResponse>(request, cancellationToken);
    }

    #endregion


    #region *** Internals ***

    /// <summary>
    /// size must be positive: with 0 the offset never advances and the loop does not end. GetRange
    /// copies each range into a new list, while the item objects themselves are shared.
    /// </summary>
    private static List<List<IngestChangeItem>> Chunk(List<IngestChangeItem> items, int size)
    {
        var batches = new List<List<IngestChangeItem>>();
        for (int offset = 0; offset < items.Count; offset += size)
        {
            // Math.Min trims the last lot. Example: for 120 items and size 50, the offsets are 0,
            // 50 and 100, and the last length is min(50, 20) = 20.
            int length = Math.Min(size, items.Count - offset);
            batches.Add(items.GetRange(offset, length));
        }
        return batches;
    }

    #endregion

}
