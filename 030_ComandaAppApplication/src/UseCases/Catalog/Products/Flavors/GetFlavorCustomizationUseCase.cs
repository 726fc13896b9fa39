using ComandaApp.Contracts.Responses.Catalog.Complements;
using ComandaApp.Contracts.Responses.Catalog.Observations;
using ComandaApp.Contracts.Responses.Catalog.Products;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Exception;
using ConsumerException = ComandaApp.Exception.ConsumerException;

namespace ComandaApp.Application.UseCases.Catalog.Products.Flavors;

/// <summary>
/// Caso de uso para obter personalizações de um sabor (observações e complementos).
/// Sabores podem ser de produtos diferentes de acordo com a regra de negócio.
/// </summary>
public class GetFlavorCustomizationUseCase : IGetFlavorCustomizationUseCase
{
    private readonly IReadOnlyProductRepository _productRepository;

    /// <summary>
    /// Construtor da classe GetFlavorCustomizationUseCase.
    /// </summary>
    /// <param name="productRepository">Repositorio de produtos.</param>
    public GetFlavorCustomizationUseCase(IReadOnlyProductRepository productRepository)
    {
        _productRepository = productRepository;
    }

    /// <summary>
    /// Executa o caso de uso para obter observações e complementos de um sabor.
    /// </summary>
    /// <param name="productId">Id do produto do sabor.</param>
    /// <param name="flavorProductDetailId">Id da opção do sabor (preço).</param>
    /// <returns>Response com nome, observações e complementos do sabor.</returns>
    public async Task<FlavorCustomizationResponse> Execute(int productId, int flavorProductDetailId)
    {
        // Only rejects when both ids are zero; a single zero id still goes to the repository
        // lookup.
        if (productId == 0 && flavorProductDetailId == 0)
            throw ConsumerException.NotFound(ResourceErrorMessages.PRODUCTS_NOT_FOUND);
     
        // A missing product ends the call as not found before tags or complements are queried.
        var product = await _productRepository.GetProductByIdAsync(productId, flavorProductDetailId, true) ?? throw ConsumerException.NotFound(ResourceErrorMessages.PRODUCTS_NOT_FOUND);
        // A null result from either query is treated as an empty list, so the response always
        // carries both collections.
        var tagObservations = await _productRepository.GetObservationsByTagIdAsync(product.TagId) ?? [];
        var complements = await _productRepository.GetComplementsForProductDetailAsync(flavorProductDetailId) ?? [];

        return new FlavorCustomizationResponse
        {
            Name = product.Name,
            Observations = [.. tagObservations
                .Select(o => new ObservationOptionResponse
                {
                    Id = o.Observation.Id,
                    Name = o.Observation.Description
                })
                .OrderBy(x => x.Name)],
            Complements = [.. complements
                .Where(pdc => pdc.Complement.DeleteDate == null && pdc.Complement.PausedDate == null)
                .Select(pdc => new ComplementOptionResponse
                {
                    ProductId = pdc.Complement.ProductId,
                    ProductDetailId = pdc.Complement.Id,
                    Name = pdc.Complement.Product.Name,
                    AdditionalPrice = pdc.Complement.SalePrice
                })
                .OrderBy(x => x.Name)]
        };
    }
}
