/*
 * Clears cached catalog data through the injected cache service, either one catalog category at a
 * time or all four at once.
 */
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Services.Cache.Interfaces;

namespace ComandaApp.Application.UseCases.Cache;

public class ClearCacheUseCase
{
    private readonly ICacheService _cacheService;

    public ClearCacheUseCase(ICacheService cacheService)
    {
        _cacheService = cacheService;
    }

    public async Task ClearCategoriesCache()
    {
        // Only the category value is passed, so the whole category is targeted rather than a
        // single entry.
        await _cacheService.ClearCategoryAsync(CacheCategory.Categories);
    }


    public async Task ClearProductsCache()
    {
        await _cacheService.ClearCategoryAsync(CacheCategory.Products);
    }
    
    public async Task ClearProductDetailsCache()
    {
        await _cacheService.ClearCategoryAsync(CacheCategory.ProductDetails);
    }
    
    public async Task ClearProductImagesCache()
    {
        await _cacheService.ClearCategoryAsync(CacheCategory.ProductImages);
    }

    public async Task ClearAllCatalogCache()
    {
        // All four clears are started before any is awaited, so they can overlap; the returned
        // task finishes when every clear has finished and faults if any of them throws.
        await Task.WhenAll(
            ClearCategoriesCache(),
            ClearProductsCache(),
            ClearProductDetailsCache(),
            ClearProductImagesCache()
        );
    }
}
