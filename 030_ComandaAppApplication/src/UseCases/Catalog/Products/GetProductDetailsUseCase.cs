/*
 * Looks up a single product detail, identified by a product id together with a detail id, through
 * the product service and maps it to a response contract.
 */
using ComandaApp.Application.Mapper;
using ComandaApp.Application.UseCases.Catalog.Products.Interfaces;
using ComandaApp.Contracts.Responses.Catalog.Products;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Services.Cache.Interfaces;
using ComandaApp.Domain.Services.Catalog.Interfaces;
using ComandaApp.Exception;

namespace ComandaApp.Application.UseCases.Catalog.Products;

public class GetProductDetailsUseCase : IGetProductDetailsUseCase
{
    private readonly IProductService _productService;
    private readonly ICacheService _cacheService;
    
    public GetProductDetailsUseCase(IProductService productService, ICacheService cacheService)
    {
        _productService = productService;
        _cacheService = cacheService;
    }
    
    /// <summary>
    /// Both ids are forwarded in this order with no checks here, so range checks and whether the
    /// detail belongs to that product are left to the service call.
    /// </summary>
    public async Task<ProductDetailsResponse> GetProductDetails(int productId, int productDetailId)
    {
        var productDetail = await _productService.GetProductDetailAsync(productId, productDetailId);
        // The awaited domain value is converted by the mapper extension before returning.
        return productDetail.ToResponse();
    }
}
