/*
 * Returns all product details, optionally per category, with observations and complements included
 * by default.
 */
using ComandaApp.Domain.Models.Responses;

namespace ComandaApp.Domain.Services.Catalog.Interfaces;

public interface IProductsAllService
{
    Task<AllProductsDetailsResponseDto> GetProductsDetailsAsync(int? categoryId = null, bool includeObservations = true, bool includeComplements = true);
}
