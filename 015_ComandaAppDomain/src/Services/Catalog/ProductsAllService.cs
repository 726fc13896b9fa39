/*
 * Assembles full product details for the mobile command platform, optionally restricted to one
 * category. Products from the repository are filtered in memory to valid product types that have a
 * mobile-enabled detail. Each one is then expanded into a response holding its price and
 * promotion, its wizard questions, and optionally its tag observations and complements. Every
 * product makes its own repository calls for this data, and products whose expansion returns null
 * are left out.
 */
using ComandaApp.Domain.Common.Extensions;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Responses;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Domain.Services.Catalog.Interfaces;

namespace ComandaApp.Domain.Services.Catalog;

public class ProductsAllService : IProductsAllService
{
    private readonly IReadOnlyProductRepository _productRepository;

    public ProductsAllService(IReadOnlyProductRepository productRepository)
    {
        _productRepository = productRepository;
    }
    
    public async Task<AllProductsDetailsResponseDto> GetProductsDetailsAsync(int? categoryId = null, bool includeObservations = true, bool includeComplements = true)
    {
        List<Product> products = await _productRepository.GetAllProducts(SalesPlatform.MobileCommand, categoryId);
        if (products.Count == 0)
        {
            return new AllProductsDetailsResponseDto();
        }
        
        // Filtros adicionais em memória conforme necessário
        List<Product> allowedProducts = products
            .Where(p => p.ProductTypeId.HasValue && p.ProductTypeId.Value.IsValidProductType())
            .Where(p => p.ProductDetails.Any(pd => pd.MobileCommand == 1))
            .ToList();
        
        // An empty response is returned both when the repository finds nothing and when these
        // filters remove every product.
        if (allowedProducts.Count == 0)
        {
            return new AllProductsDetailsResponseDto();
        }

        AllProductsDetailsResponseDto productDetailsList = new AllProductsDetailsResponseDto();

        foreach (Product product in allowedProducts)
        {
            try
            {
                ProductDetailResponseDto? responseDto =
                    await GetCompleteProductDetail(product, includeObservations, includeComplements);
                
                if (responseDto != null)
                {
                    productDetailsList.Products.Add(responseDto);
                }
            }
            catch
            {
            }
        }

        return new AllProductsDetailsResponseDto
        {
            Products = productDetailsList.Products
        };
    }
    
    private async Task<ProductDetailResponseDto?> GetCompleteProductDetail(
        Product product,
        bool includeObservations,
        bool includeComplements)
    {
        // Only the Product and ProductBySize types are expanded; any other type returns null and
        // is skipped by the caller.
        if (product.ProductTypeId is not ((int)ProductTypes.Product or (int)ProductTypes.ProductBySize))
        {
            return null;
        }

        // Only the first mobile-enabled detail is used, so products with several details show just
        // that one's price and options.
        ProductDetail? productDetail = product.ProductDetails.FirstOrDefault(pd => pd.MobileCommand == 1);
        // Without a detail that has a positive Id there is nothing to look up promotions, wizard
        // entries or complements by, so the product is skipped.
        if (productDetail == null || productDetail.Id <= 0)
        {
            return null;
        }

        PromotionValue? promotion = (await _productRepository.GetActivePromotionForProductDetailAsync(productDetail.Id))
            .MapperPromotion();

        ProductDetailResponseDto response = product.CreateBaseProductResponse(productDetail, promotion);

        // Wizard questions are always added; only observations and complements depend on the
        // caller's flags.
        await AddWizardQuestions(response, productDetail.Id);

        if (includeObservations)
        {
            // Observations are looked up by the product's tag, not its detail, so products sharing
            // a tag get the same list.
            await AddObservationsToResponse(response, product.TagId);
        }

        if (includeComplements)
        {
            await AddComplementsToResponse(response, productDetail.Id);
        }

        return response;
    }
    
    /// <summary>
    /// Loads the detail's wizard entries, then the options for all their distinct questions in one
    /// call, then the details those options link to in one call. It hands all three to
    /// ProcessWizardQuestions. It returns early, leaving Questions unset, when no entry has a
    /// question.
    /// </summary>
    private async Task AddWizardQuestions(
        ProductDetailResponseDto response,
        int productDetailId)
    {
        List<Wizard> wizardEntries = await _productRepository.GetWizardEntriesForProductDetailAsync(productDetailId);

        if (wizardEntries.Count == 0)
        {
            return;
        }

        List<int> questionIds = wizardEntries
            .Where(w => w.WizardQuestion != null)
            .Select(w => w.WizardQuestion!.Id)
            .Distinct()
            .ToList();

        if (questionIds.Count == 0)
        {
            return;
        }

        List<WizardOption> allOptions = await _productRepository.GetWizardOptionsForQuestionsAsync(questionIds);

        // Linked detail ids are deduplicated so they are fetched in one query. For example,
        // options linking to ids 5, 5 and 9 fetch only 5 and 9.
        List<int> allLinkedPizzaIds = allOptions
            .Where(o => o.ProductDetailId.HasValue)
            .Select(o => o.ProductDetailId!.Value)
            .Distinct()
            .ToList();

        // When no option links a detail, the repository is not called and the lookup is an empty
        // dictionary.
        Dictionary<int, ProductDetail> pizzaDetailsDict = allLinkedPizzaIds.Count > 0
            ? (await _productRepository.GetProductDetailsByIdsAsync(allLinkedPizzaIds))
            .ToDictionary(pd => pd.Id, pd => pd)
            : new Dictionary<int, ProductDetail>();

        response.Questions = wizardEntries.ProcessWizardQuestions(allOptions, pizzaDetailsDict);
    }

    private async Task AddObservationsToResponse(ProductDetailResponseDto response, int tagId)
    {
        // REPOSITÓRIO: Buscar observações
        List<TagObservation> observations = await _productRepository.GetObservationsByTagIdAsync(tagId);

        response.Observations = observations
            .Select(to => new ObservationOptionResponseDto
        {
            Id = to.Observation.Id,
            Name = to.Observation.Description
        })
            .OrderBy(x => x.Name) // Ordenar ASC por Name
            .ToList();
    }

    private async Task AddComplementsToResponse(ProductDetailResponseDto response, int productDetailId)
    {
        List<ProductDetailComplement> complements = await _productRepository.GetComplementsForProductDetailAsync(productDetailId);

        // Complements that have a delete date or a paused date are excluded. ProductDetailId takes
        // the complement's own Id, and the list is sorted by name.
        response.Complements = complements
            .Where(pdc => !pdc.Complement.DeleteDate.HasValue && !pdc.Complement.PausedDate.HasValue)
            .Select(pdc => new ComplementOptionResponseDto
            {
                ProductId = pdc.Complement.ProductId,
                ProductDetailId = pdc.Complement.Id,
                Name = pdc.Complement.Product.Name,
                AdditionalPrice = pdc.Complement.SalePrice
            })
            .OrderBy(x => x.Name) // Ordenar ASC por Name
            .ToList();
    }
}
