/*
 * Contract returning products, optionally narrowed by a category id that defaults to null.
 */
using ComandaApp.Contracts.Responses.Catalog.Products;

namespace ComandaApp.Application.UseCases.Catalog.Products.Interfaces
{
    public interface IGetProductsUseCase
    {
        Task<ProductsResponse> GetProducts(int? categoryId = default);
    }
}
