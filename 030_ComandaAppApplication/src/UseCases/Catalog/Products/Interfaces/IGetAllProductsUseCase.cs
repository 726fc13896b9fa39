/*
 * Contract returning detailed products. The category filter defaults to null, and observations and
 * complements are included by default.
 */
using ComandaApp.Contracts.Responses.Catalog.Products;

namespace ComandaApp.Application.UseCases.Catalog.Products.Interfaces
{
    public interface IGetAllProductsUseCase
    {
        Task<AllProductsDetailsResponse> GetAllProducts(int? categoryId = default, bool includeObservations = true, bool includeComplements = true);
    }
}
