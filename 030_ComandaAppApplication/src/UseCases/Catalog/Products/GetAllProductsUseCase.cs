/*
 * Fetches product details from the catalog service, optionally narrowed to one category and with
 * observations and complements included or left out, then maps the domain result to a response
 * contract.
 */
using ComandaApp.Application.Mapper;
using ComandaApp.Application.UseCases.Catalog.Products.Interfaces;
using ComandaApp.Contracts.Responses.Catalog.Products;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Services.Cache.Interfaces;
using ComandaApp.Domain.Services.Catalog.Interfaces;

namespace ComandaApp.Application.UseCases.Catalog.Products;

public class GetAllProductsUseCase : IGetAllProductsUseCase
{
    private readonly IProductsAllService _productService;
    private readonly ICacheService _cacheService;
    
    public GetAllProductsUseCase(IProductsAllService productService, ICacheService cacheService)
    {
        _productService = productService;
        _cacheService = cacheService;
    }
    
    /// <summary>
    /// A null categoryId is forwarded unchanged, so what "no category" means is up to the service;
    /// both include flags default to true, so a call with no arguments asks for observations and
    /// complements too.
    /// </summary>
    public async Task<AllProductsDetailsResponse> GetAllProducts(
        int? categoryId = null,
        bool includeObservations = true,
        bool includeComplements = true)
    {
        var productDetails = await _productService.GetProductsDetailsAsync(
            categoryId,
            includeObservations,
            includeComplements);
        
        // The ToResponse mapping extension turns the domain value into the response type returned
        // to the caller.
        return productDetails.ToResponse();
    }
}
