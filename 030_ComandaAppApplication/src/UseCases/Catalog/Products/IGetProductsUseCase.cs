/*
 * Lists products, optionally filtered by category; categoryId defaults to null.
 */
using ComandaApp.Contracts.Responses.Catalog.Products;

namespace ComandaApp.Application.UseCases.Catalog.Products;

public interface IGetProductsUseCase
{
    Task<ProductsResponse> Execute(int? categoryId = null);
}
