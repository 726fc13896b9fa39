/*
 * Declares a single asynchronous call that clears all cached entries, driven by
 * ClearAllFromCacheRequest.
 */
using System.Threading;
using System.Threading.Tasks;
using MeldaNia.Provider.Models.MeldaNia;

namespace MeldaNia.Provider.Services;

public interface IMeldaNiaService
{
    Task<ClearAllFromCacheResponse> ClearAllFromCacheAsync(ClearAllFromCacheRequest request, CancellationToken cancellationToken = default);
}
