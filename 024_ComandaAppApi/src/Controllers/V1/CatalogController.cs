/*
 * Serves read-only catalog data to ComandaMobile callers: product lists, product details, product
 * images, categories and flavor customization, each backed by its own injected use case. Most
 * actions pass route or query values straight through and return the result with 200. Two actions
 * hold logic of their own. Details combines two use cases by attaching the product image
 * afterwards, and categories uses a query flag to pick between two use cases and therefore between
 * two response shapes.
 */
using ComandaApp.Application.UseCases.Catalog.Categories;
using ComandaApp.Application.UseCases.Catalog.Products;
using ComandaApp.Application.UseCases.Catalog.Products.Flavors;
using ComandaApp.Application.UseCases.Catalog.Products.Images;
using ComandaApp.Application.UseCases.Catalog.Products.ProductDetails;
using ComandaApp.Contracts.Responses.Catalog.Categories;
using ComandaApp.Contracts.Responses.Catalog.Products;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace ComandaApp.Api.Controllers.v1;

[ApiController]
[Authorize(Roles = "ComandaMobile")]
[Route("api/v1/catalogs")]
public class CatalogController : ControllerBase
{
    private readonly IGetProductsUseCase _getProductsUseCase;
    private readonly IGetProductDetailsUseCase _getProductDetailsUseCase;
    private readonly IGetProductImageUseCase _getProductImageUseCase;
    private readonly IGetCategoriesUseCase _getCategoriesUseCase;
    private readonly IGetCategoriesWithProductsUseCase _getCategoriesWithProductsUseCase;
    private readonly IGetFlavorCustomizationUseCase _getFlavorCustomizationUseCase;

    public CatalogController(
        IGetProductsUseCase getProductsUseCase,
        IGetProductDetailsUseCase getProductDetailsUseCase,
        IGetProductImageUseCase getProductImageUseCase,
        IGetCategoriesUseCase getCategoriesUseCase,
        IGetCategoriesWithProductsUseCase getCategoriesWithProductsUseCase,
        IGetFlavorCustomizationUseCase getFlavorCustomizationUseCase)
    {
        _getProductsUseCase = getProductsUseCase;
        _getProductDetailsUseCase = getProductDetailsUseCase;
        _getProductImageUseCase = getProductImageUseCase;
        _getCategoriesUseCase = getCategoriesUseCase;
        _getCategoriesWithProductsUseCase = getCategoriesWithProductsUseCase;
        _getFlavorCustomizationUseCase = getFlavorCustomizationUseCase;
    }

    [HttpGet("products")]
    [ProducesResponseType(typeof(ProductsResponse), StatusCodes.Status200OK)]
    public async Task<IActionResult> GetProducts([FromQuery] int? categoryId = null)
    {
        // A missing categoryId query binds to null and is passed on as null, and the use case
        // decides what null means.
        var response = await _getProductsUseCase.Execute(categoryId);
        return Ok(response);
    }

    [HttpGet("products/{productId}/details/{productDetailId}")]
    [ProducesResponseType(typeof(ProductDetailsResponse), StatusCodes.Status200OK)]
    public async Task<IActionResult> GetProductDetails([FromRoute] int productId, [FromRoute] int productDetailId)
    {
        // Both ids come from the route; the details result does not carry the image, which is
        // filled in below.
        var response = await _getProductDetailsUseCase.Execute(productId, productDetailId);
        
        // A ProductId of 0 or below skips the image lookup, so a details result with ProductId 0
        // goes back with no image call. The image is fetched by the route productId, not by
        // response.ProductId, and is written onto the same response object before it is returned.
        if (response.ProductId > 0)
        {
            response.Image = await _getProductImageUseCase.Execute(productId);
        }
        
        return Ok(response);
    }

    [HttpGet("products/{productId}/image")]
    [ProducesResponseType(typeof(ProductImageResponse), StatusCodes.Status200OK)]
    public async Task<IActionResult> GetProductImage([FromRoute] int productId)
    {
        // This is the same image use case the details action calls, exposed on its own route so
        // the image can be fetched separately.
        var response = await _getProductImageUseCase.Execute(productId);
        return Ok(response);
    }

    [HttpGet("categories")]
    [ProducesResponseType(typeof(CategoriesResponse), StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(CategoriesWithProductsResponse), StatusCodes.Status200OK)]
    public async Task<IActionResult> GetCategories([FromQuery] bool includeProducts = false)
    {
        // includeProducts defaults to false, so callers must send includeProducts=true to get
        // categories together with their products. Both branches answer 200, which is why two
        // response types are declared for that status.
        if (includeProducts)
        {
            var responseWithProducts = await _getCategoriesWithProductsUseCase.Execute();
            return Ok(responseWithProducts);
        }
        else
        {
            var response = await _getCategoriesUseCase.Execute();
            return Ok(response);
        }
    }

    [HttpGet("products/{productId}/flavors/{flavorProductDetailId}")]
    [ProducesResponseType(typeof(FlavorCustomizationResponse), StatusCodes.Status200OK)]
    public async Task<IActionResult> GetFlavorCustomization([FromRoute] int productId, [FromRoute] int flavorProductDetailId)
    {
        var response = await _getFlavorCustomizationUseCase.Execute(productId, flavorProductDetailId);
        return Ok(response);
    }
}
