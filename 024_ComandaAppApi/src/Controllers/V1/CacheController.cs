/*
 * Exposes HTTP endpoints, limited to callers in the ComandaMobile role, that clear catalog cache
 * segments through ClearCacheUseCase, report fixed expiration text, and list the cache keys that
 * currently exist. Each delete action awaits one use-case method and then returns 200 with a
 * message and a UTC timestamp. The controller holds no state; the use case and the cache service
 * are injected into each action.
 */
using ComandaApp.Application.UseCases.Cache;
using ComandaApp.Domain.Services.Cache.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace ComandaApp.Api.Controllers.v1;

/// <summary>
/// The route prefix and the role requirement apply to every action below, so a caller outside the
/// ComandaMobile role is rejected before any action runs.
/// </summary>
[Route("api/v1/cache")]
[ApiController]
[Authorize(Roles = "ComandaMobile")]
public class CacheController : ControllerBase
{
    /// <summary>
    /// Limpa o cache de categorias
    /// </summary>
    [HttpDelete("categories")]
    [ProducesResponseType(200)]
    public async Task<IActionResult> ClearCategoriesCache(
        [FromServices] ClearCacheUseCase useCase)
    {
        // The success body is built only after this await completes, so an exception thrown by the
        // use case propagates instead of producing a 200 response.
        await useCase.ClearCategoriesCache();
        return Ok(new { message = "Cache de categorias limpo com sucesso.", timestamp = DateTime.UtcNow });
    }

    /// <summary>
    /// Limpa o cache de produtos
    /// </summary>
    [HttpDelete("products")]
    [ProducesResponseType(200)]
    public async Task<IActionResult> ClearProductsCache(
        [FromServices] ClearCacheUseCase useCase)
    {
        await useCase.ClearProductsCache();
        return Ok(new { message = "Cache de produtos limpo com sucesso.", timestamp = DateTime.UtcNow });
    }

    /// <summary>
    /// Limpa o cache de detalhes de produtos
    /// </summary>
    [HttpDelete("products/details")]
    [ProducesResponseType(200)]
    public async Task<IActionResult> ClearProductDetailsCache(
        [FromServices] ClearCacheUseCase useCase)
    {
        await useCase.ClearProductDetailsCache();
        return Ok(new { message = "Cache de detalhes de produtos limpo com sucesso", timestamp = DateTime.UtcNow });
    }

    /// <summary>
    /// Limpa o cache de imagens de produtos
    /// </summary>
    [HttpDelete("products/images")]
    [ProducesResponseType(200)]
    public async Task<IActionResult> ClearProductImagesCache(
        [FromServices] ClearCacheUseCase useCase)
    {
        await useCase.ClearProductImagesCache();
        return Ok(new { message = "Cache de imagens limpo com sucesso.", timestamp = DateTime.UtcNow });
    }

    /// <summary>
    /// Limpa todo o cache do catálogo
    /// </summary>
    [HttpDelete("catalog")]
    [ProducesResponseType(200)]
    public async Task<IActionResult> ClearAllCatalogCache(
        [FromServices] ClearCacheUseCase useCase)
    {
        await useCase.ClearAllCatalogCache();
        // The cleared array is fixed text naming four segments; it is not read back from what
        // ClearAllCatalogCache removed.
        return Ok(new
        {
            message = "Todo cache do catálogo limpo com sucesso.",
            cleared = new[] { "categories", "products", "product-details", "product-images" }, timestamp = DateTime.UtcNow
        });
    }

    /// <summary>
    /// Obtém informações sobre o status do cache
    /// </summary>
    [HttpGet("status")]
    [ProducesResponseType(200)]
    public IActionResult GetCacheStatus()
    {
        // Por simplicidade, retornamos informações básicas sobre o cache
        return Ok(new
        {
            status = "Cache system active", categoriesExpiration = "4 hours", productsExpiration = "2 hours",
            productDetailsExpiration = "1 hour", imagesExpiration = "6 hours", timestamp = DateTime.UtcNow
        });
    }

    /// <summary>
    /// Obtém as chaves do cache para fins de debug
    /// </summary>
    [HttpGet("keys")]
    [ProducesResponseType(200)]
    public IActionResult GetCacheKeys([FromServices] ICacheService cacheService)
    {
        // ToList enumerates GetAllKeys once, so the total and the four counts below all scan the
        // same snapshot.
        var keys = cacheService.GetAllKeys().ToList();

        // The prefix counts can overlap or leave keys out. For keys "categories_1",
        // "products_details_9" and "misc", totalKeys is 3, categoryKeys 1, productKeys 1,
        // detailsKeys 1 and imageKeys 0. "misc" appears only in the total, and
        // "products_details_9" is counted twice.
        return Ok(new
        {
            totalKeys = keys.Count, keys,
            breakdown = new
            {
                categoryKeys = keys.Count(k => k.StartsWith("categories_")),
                productKeys = keys.Count(k => k.StartsWith("products_") || k.StartsWith("all_products_")),
                detailsKeys = keys.Count(k => k.Contains("_details_")),
                imageKeys = keys.Count(k => k.StartsWith("product_image_"))
            },
            timestamp = DateTime.UtcNow
        });
    }
}
