/*
 * String-keyed cache of reference types with optional expiry, removal by key, by pattern or by
 * CacheCategory, per-category default lifetimes, and a listing of keys.
 */
using ComandaApp.Domain.Enums;

namespace ComandaApp.Domain.Services.Cache.Interfaces;

public interface ICacheService
{
    /// <summary>
    /// The factory supplies the value when the key has no cached entry.
    /// </summary>
    Task<T> GetOrSetAsync<T>(string key, Func<Task<T>> factory, TimeSpan? expiration = null) where T : class;
    T? Get<T>(string key) where T : class;
    Task SetAsync<T>(string key, T value, TimeSpan? expiration = null) where T : class;
    Task RemoveAsync(string key);
    Task RemoveByPatternAsync(string pattern);
    Task ClearCategoryAsync(CacheCategory category);
    TimeSpan GetDefaultExpiration(CacheCategory category);
    IReadOnlyCollection<string> GetAllKeys();
}
