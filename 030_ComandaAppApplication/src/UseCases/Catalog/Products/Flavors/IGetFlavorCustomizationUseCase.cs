/*
 * Declares how flavor customization data is fetched for a product and a chosen flavor product
 * detail id.
 */
using ComandaApp.Contracts.Responses.Catalog.Products;

namespace ComandaApp.Application.UseCases.Catalog.Products.Flavors;

public interface IGetFlavorCustomizationUseCase
{
    Task<FlavorCustomizationResponse> Execute(
        int productId,
        int flavorProductDetailId);
}
