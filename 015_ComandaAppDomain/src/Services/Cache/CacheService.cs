/*
 * Wraps IMemoryCache with a side set of keys, because the memory cache cannot list its own entries
 * and pattern removal needs something to search. A key joins the set when it is stored or found on
 * a read. It leaves the set on explicit removal or through the eviction callback.
 * ClearCategoryAsync maps a category to wildcard patterns, and RemoveByPatternAsync turns each
 * pattern into a case-insensitive regex run against that set. Per-category lifetimes are only
 * handed out by GetDefaultExpiration. Callers must pass them to SetAsync or GetOrSetAsync, which
 * otherwise fall back to one hour.
 */
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Services.Cache.Interfaces;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace ComandaApp.Domain.Services.Cache;

public class CacheService : ICacheService
{
    private readonly IMemoryCache _cache;
    private readonly ILogger<CacheService> _logger;
    /// <summary>
    /// Used as a concurrent set: only the keys matter and every stored value is 0.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte> _keys = new();

    /// <summary>
    /// The patterns become unanchored regexes, so "products_*" also matches "all_products_…" and
    /// "categories_with_products_all". Clearing Products therefore drops those entries too.
    /// </summary>
    private readonly Dictionary<CacheCategory, string[]> _categoryPatterns = new()
    {
        [CacheCategory.Products] = ["products_*", "all_products_*"],
        [CacheCategory.Categories] = ["categories_*"],
        [CacheCategory.ProductDetails] = ["product_*_details_*"],
        [CacheCategory.ProductImages] = ["product_image_*"]
    };

    /// <summary>
    /// Read only by GetDefaultExpiration. SetAsync does not consult this table on its own.
    /// </summary>
    private readonly Dictionary<CacheCategory, TimeSpan> _defaultExpirations = new()
    {
        [CacheCategory.Products] = TimeSpan.FromHours(2),
        [CacheCategory.Categories] = TimeSpan.FromHours(4),
        [CacheCategory.ProductDetails] = TimeSpan.FromHours(1),
        [CacheCategory.ProductImages] = TimeSpan.FromHours(6)
    };

    public CacheService(IMemoryCache cache, ILogger<CacheService> logger)
    {
        _cache = cache;
        _logger = logger;
    }

    /// <summary>
    /// A cached null counts as a miss, so a factory that returns null runs again on every call.
    /// </summary>
    public async Task<T> GetOrSetAsync<T>(string key, Func<Task<T>> factory, TimeSpan? expiration = null) where T : class
    {
        if (_cache.TryGetValue(key, out T cachedValue) && cachedValue is not null)
        {
            _logger.LogDebug("Cache HIT para chave: {Key}", key);
            // Re-registers the key on a hit, so pattern removal can still find an entry whose key
            // an eviction callback has already dropped from the set.
            _keys.TryAdd(key, 0);
            return cachedValue;
        }

        _logger.LogDebug("Cache MISS para chave: {Key} - Executando factory", key);

        var value = await factory();
        // SetAsync logs and swallows its own errors, so the factory value is returned even when
        // storing it fails.
        await SetAsync(key, value, expiration);

        return value;
    }

    public T Get<T>(string key) where T : class
    {
        try
        {
            if (_cache.TryGetValue(key, out T value) && value is not null)
            {
                _keys.TryAdd(key, 0);
                return value;
            }

            // A missing entry, a stored null and a read error all give the caller null, so the
            // three cases look the same from outside.
            return null;
        }
        catch (System.Exception ex)
        {
            _logger.LogError(ex, "Erro ao obter cache para chave: {Key}", key);
            return null;
        }
    }

    public async Task SetAsync<T>(string key, T value, TimeSpan? expiration = null) where T : class
    {
        try
        {
            // The entry lives at most the absolute time (1 hour if none is given). It is dropped
            // sooner if it goes unread for 15 minutes. For example, with a 2-hour expiration and a
            // read every 10 minutes it lasts 2 hours, but left untouched it is gone after 15
            // minutes. Size 1 counts against a size limit only if the cache has one.
            var options = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(expiration ?? TimeSpan.FromHours(1))
                .SetSlidingExpiration(TimeSpan.FromMinutes(15))
                .SetPriority(CacheItemPriority.High)
                .SetSize(1)
                .RegisterPostEvictionCallback(OnEviction<T>);

            // Overwriting a key evicts the old entry with reason Replaced, and that entry's
            // callback removes the key from the set. Callbacks run in the background, which can
            // happen after the TryAdd below. Later hits add the key back.
            _cache.Set(key, value, options);
            _keys.TryAdd(key, 0);

            _logger.LogInformation("Cache SET para chave: {Key}, Total de chaves rastreadas: {Count}", key, _keys.Count);
            // There is no real asynchronous work; this only completes the async method.
            await Task.CompletedTask;
        }
        catch (System.Exception ex)
        {
            _logger.LogError(ex, "Erro ao definir cache para chave: {Key}", key);
        }
    }

    public async Task RemoveAsync(string key)
    {
        try
        {
            _cache.Remove(key);
            // The eviction callback for this removal tries to remove the key again. TryRemove
            // tolerates a key that is already gone.
            _keys.TryRemove(key, out _);
            _logger.LogInformation("Cache removido para chave: {Key}", key);
            await Task.CompletedTask;
        }
        catch (System.Exception ex)
        {
            _logger.LogError(ex, "Erro ao remover cache para chave: {Key}", key);
        }
    }

    public async Task RemoveByPatternAsync(string pattern)
    {
        try
        {
            _logger.LogInformation("Iniciando remoção por padrão: {Pattern}. Total de chaves: {Count}", pattern,
                _keys.Count);
            _logger.LogDebug("Chaves disponíveis: {Keys}", string.Join(", ", _keys.Keys.Take(20)));

            // Only "*" is translated, and nothing is escaped. For example, "product_*_details_*"
            // becomes "product_.*_details_.*", which matches anywhere in a key. An invalid regex
            // throws, is logged below, and removes nothing.
            var regex = new Regex(pattern.Replace("*", ".*"), RegexOptions.IgnoreCase);
            // Snapshots the matches before removing, so the set is not changed while it is being
            // enumerated.
            var keysToRemove = _keys.Keys.Where(k => regex.IsMatch(k)).ToList();

            _logger.LogInformation("Encontradas {Count} chaves para remover com padrão: {Pattern}",
                keysToRemove.Count, pattern);
            if (keysToRemove.Count > 0)
            {
                _logger.LogDebug("Chaves que serão removidas: {Keys}", string.Join(", ", keysToRemove));
            }

            foreach (var key in keysToRemove)
            {
                _cache.Remove(key);
                _keys.TryRemove(key, out _);
            }

            _logger.LogInformation("Removidos {Count} itens do cache com padrão: {Pattern}", keysToRemove.Count,
                pattern);
            await Task.CompletedTask;
        }
        catch (System.Exception ex)
        {
            _logger.LogError(ex, "Erro ao remover cache por padrão: {Pattern}", pattern);
        }
    }

    public async Task ClearCategoryAsync(CacheCategory category)
    {
        // An unmapped category only logs a warning and clears nothing.
        if (!_categoryPatterns.TryGetValue(category, out var patterns))
        {
            _logger.LogWarning("Categoria de cache não mapeada: {Category}", category);
            return;
        }

        _logger.LogInformation("Limpando categoria: {Category} com padrões: {Patterns}", category,
            string.Join(", ", patterns));

        foreach (var pattern in patterns)
        {
            // Patterns are removed one after another. A failing pattern is logged inside
            // RemoveByPatternAsync and does not stop the rest.
            await RemoveByPatternAsync(pattern);
        }

        _logger.LogInformation("Cache limpo para categoria: {Category}", category);
    }

    public TimeSpan GetDefaultExpiration(CacheCategory category)
    {
        // Unmapped categories get 1 hour, the same as SetAsync's own default.
        return _defaultExpirations.TryGetValue(category, out var expiration)
            ? expiration
            : TimeSpan.FromHours(1);
    }

    public IReadOnlyCollection<string> GetAllKeys()
    {
        // Returns a copy, so later cache changes do not alter the returned collection.
        return _keys.Keys.ToList().AsReadOnly();
    }

    /// <summary>
    /// Runs for every eviction reason, including expiry, capacity, explicit removal and
    /// replacement. The key arrives as an object, hence the ToString.
    /// </summary>
    private void OnEviction<T>(object key, object value, EvictionReason reason, object state) where T : class
    {
        _keys.TryRemove(key.ToString(), out _);
        _logger.LogDebug("Cache expirado/removido: {Key}, Motivo: {Reason}", key, reason);
    }
}
