/*
 * Builds catalog response DTOs from read-only product and category repositories. ListProductsAsync
 * turns each product into one list entry: a plain product uses its first detail, while a sized
 * product gets a size row for each detail that has a size. Each detail triggers its own promotion
 * and wizard lookups, so repository calls grow with the number of details.
 * GetCategoriesWithProductsAsync runs ListProductsAsync for each category and keeps only
 * categories that end up with products. GetProductDetailAsync builds the base response for one
 * product, then adds wizard questions, tag observations and active complements in that order.
 */
using ComandaApp.Domain.Common.Extensions;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Responses;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Domain.Services.Catalog.Interfaces;

namespace ComandaApp.Domain.Services.Catalog;

public class ProductService : IProductService
{
    private readonly IReadOnlyProductRepository _productRepository;
    private readonly IReadOnlyCategoryRepository _categoryRepository;

    public ProductService(IReadOnlyProductRepository productRepository, IReadOnlyCategoryRepository categoryRepository)
    {
        _productRepository = productRepository;
        _categoryRepository = categoryRepository;
    }

    public async Task<List<ProductResponseDto>> ListProductsAsync(SalesPlatform platform, int? categoryId = null)
    {
        var products = await _productRepository.GetAllProducts(platform, categoryId);

        // No products gives an empty list rather than null.
        if (products.Count <= 0)
        {
            return new List<ProductResponseDto>();
        }

        var productList = new List<ProductResponseDto>();
        foreach (var product in products)
        {
            // Products without details are skipped. Types other than Product and ProductBySize
            // fall through both branches and add nothing.
            if (product.ProductDetails.Count <= 0) continue;
            if (product.ProductTypeId.GetValueOrDefault() == (int)ProductTypes.Product)
            {
                // A plain product uses only its first detail; any further details are ignored.
                var productDetail = product.ProductDetails.First();

                var promoEntity = await _productRepository.GetActivePromotionForProductDetailAsync(productDetail.Id);
                var promotion = promoEntity.MapperPromotion();
                var promoPrice = productDetail.SalePrice.CalculatePromotionalPrice(promotion);
                bool hasQuestions = await _productRepository.HasWizardsForProductDetailAsync(productDetail.Id);

                productList.Add(new ProductResponseDto()
                {
                    ProductId = product.Id,
                    ProductDetailId = productDetail.Id,
                    CategoryId = product.TagId,
                    ProductName = product.Name,
                    CategoryName = product.Tag.Description,
                    ProductType = ProductTypes.Product,
                    SalePrice = productDetail.SalePrice,
                    PromotionalProductName = promotion is { IsPromo: true, PromoType: not "Item Grátis" }
                        ? product.Name + " (promo)"
                        : null,
                    PromotionalProductPrice = promoPrice,
                    PromotionalProductType =
                        string.IsNullOrWhiteSpace(promotion?.PromoType) ? null : promotion?.PromoType,
                    HasQuestions = hasQuestions,
                });
            } else if (product.ProductTypeId.GetValueOrDefault() == (int)ProductTypes.ProductBySize)
            {
                var sizesList = new List<ProductSizeResponseDto>();
                string customizedProductName = product.ProductDetails.GetFirstCustomizedProductName();
                bool hasQuestions = false;
                foreach (var productDetail in product.ProductDetails)
                {
                    // Details without a size are left out. If none remain, the whole product is
                    // omitted by the check below.
                    if (productDetail.ProductSizeId.HasValue && productDetail.ProductSize != null)
                    {
                        var promoEntity =
                            await _productRepository.GetActivePromotionForProductDetailAsync(productDetail.Id);
                        var promotion = promoEntity.MapperPromotion();
                        var promoPrice = productDetail.SalePrice.CalculatePromotionalPrice(promotion);

                        bool productHasQuestions =
                            await _productRepository.HasWizardsForProductDetailAsync(productDetail.Id);
                        // The product-level flag is true when any of its sizes has questions.
                        hasQuestions |= productHasQuestions;
                        sizesList.Add(new ProductSizeResponseDto()
                        {
                            ProductDetailId = productDetail.Id,
                            SizeId = productDetail.ProductSize.Id,
                            SizeName = productDetail.ProductSize.Description,
                            Acronym = productDetail.ProductSize.Acronym,
                            SalePrice = productDetail.SalePrice,
                            HasQuestions = productHasQuestions,
                            PromotionalProductName = GetNameProductSize(promotion, product.Name, productDetail.ProductSize.Description, customizedProductName),
                            PromotionalProductPrice = promotion is { IsPromo: true } ? promoPrice : null,
                            PromotionalProductType =
                                string.IsNullOrWhiteSpace(promotion?.PromoType) ? null : promotion?.PromoType,
                        });
                    }
                }

                if (sizesList.Count > 0)
                {
                    productList.Add(new ProductResponseDto()
                    {
                        ProductId = product.Id,
                        CategoryId = product.TagId,
                        ProductName = customizedProductName + " " + product.Name,
                        CategoryName = product.Tag.Description,
                        ProductType = ProductTypes.ProductBySize,
                        HasQuestions = hasQuestions,
                        Sizes = sizesList
                    });
                }
            }
        }

        return productList;
    }

    /// <summary>
    /// Examples with name "Calabresa", size "Grande" and customized name "Pizza": an active
    /// non-"Item Grátis" promotion gives "Pizza Calabresa Grande (promo)", and no promotion gives
    /// "Pizza Calabresa Grande". With a null customized name the promotion case gives "Calabresa
    /// Grande (promo)", but the no-promotion case returns just "Calabresa" without the size.
    /// </summary>
    private static string GetNameProductSize(PromotionValue? promotion, string name, string description,
        string customizedProductName)
    {
        if (promotion is { IsPromo: true, PromoType: not "Item Grátis" })
        {
            return (customizedProductName is not null)
                ? $"{customizedProductName} {name} {description} (promo)"
                : name + " " + description + " (promo)";
        }

        return (customizedProductName is not null) ? $"{customizedProductName} {name} {description}" : name;
    }

    /// <summary>
    /// The type string is passed straight to the category repository as its filter. Each category
    /// it returns costs a full ListProductsAsync run.
    /// </summary>
    public async Task<CategoriesWithProductsResponseDto> GetCategoriesWithProductsAsync(SalesPlatform platform,
        string type)
    {
        var categories = await _categoryRepository.GetCategoriesAsync(type);

        if (categories.Count <= 0)
        {
            return new CategoriesWithProductsResponseDto();
        }

        var categoryList = new List<CategoryWithProductsResponseDto>();

        foreach (var category in categories)
        {
            var products = await ListProductsAsync(platform, category.Id);

            if (products.Count > 0)
            {
                categoryList.Add(new CategoryWithProductsResponseDto
                {
                    Id = category.Id,
                    Description = category.Description,
                    Type = category.Type,
                    ProductCount = products.Count,
                    Products = products
                });
            }
        }

        // TotalCount counts only the categories that have products, not every category fetched.
        return new CategoriesWithProductsResponseDto
        {
            Categories = categoryList,
            TotalCount = categoryList.Count
        };
    }

    public async Task<ProductDetailResponseDto> GetProductDetailAsync(int productId, int productDetailId)
    {
        var product = await _productRepository.GetProductByIdAsync(productId, productDetailId, true);

        // A missing product type, or any type other than Product or ProductBySize, returns an
        // empty DTO.
        if (!product.ProductTypeId.HasValue || 
            (product.ProductTypeId.Value != (int)ProductTypes.Product && 
             product.ProductTypeId.Value != (int)ProductTypes.ProductBySize))
        {
            return new ProductDetailResponseDto();
        }
        
        // Uses the first detail the repository loaded for this product. An absent detail, or one
        // with an id of 0 or less, returns an empty DTO.
        var productDetail = product.ProductDetails.FirstOrDefault();
        if (productDetail == null || productDetail.Id <= 0)
        {
            return new ProductDetailResponseDto();
        }

        // The promotion is looked up by the requested productDetailId, while the wizard and
        // complement lookups below use the loaded detail's Id.
        var promoEntity = await _productRepository.GetActivePromotionForProductDetailAsync(productDetailId);
        var promotion = promoEntity.MapperPromotion();

        var response = product.CreateBaseProductResponse(productDetail, promotion);

        await AddWizardQuestions(response, productDetail.Id);

        await AddObservationsToResponse(response, product.TagId);

        await AddComplementsToResponse(response, productDetail.Id);

        return response;
    }

    private async Task AddWizardQuestions(ProductDetailResponseDto response, int productDetailId)
    {
        var wizardEntries = await _productRepository.GetWizardEntriesForProductDetailAsync(productDetailId);

        // No wizard entries leaves Questions as the base response set it.
        if (wizardEntries.Count == 0)
        {
            return;
        }

        // Entries without a question are ignored, and duplicate questions are collapsed, so
        // options are fetched once per question.
        var questionIds = wizardEntries
            .Where(w => w.WizardQuestion != null)
            .Select(w => w.WizardQuestion.Id)
            .Distinct()
            .ToList();

        if (questionIds.Count == 0)
        {
            return;
        }

        var allOptions = await _productRepository.GetWizardOptionsForQuestionsAsync(questionIds);

        // Collects the product details referenced by options so they can be fetched in one batch
        // and looked up by id.
        var productDetailIds = allOptions
            .Where(o => o.ProductDetailId.HasValue)
            .Select(o => o.ProductDetailId.Value)
            .Distinct()
            .ToList();

        var productDetailsDict = new Dictionary<int, ProductDetail>();
        // When no option references a detail, the query is skipped and an empty dictionary is
        // passed on.
        if (productDetailIds.Count != 0)
        {
            var productDetails = await _productRepository.GetProductDetailsByIdsAsync(productDetailIds);
            productDetailsDict = productDetails.ToDictionary(pd => pd.Id, pd => pd);
        }

        response.Questions =
            ProductExtensions.ProcessWizardQuestions(wizardEntries, allOptions, productDetailsDict);
    }

    private async Task AddObservationsToResponse(ProductDetailResponseDto response, int tagId)
    {
        var tagObservations = await _productRepository.GetObservationsByTagIdAsync(tagId);

        // Observations come from the product's tag (category), not from the detail, and are sorted
        // by description.
        response.Observations = tagObservations
            .Select(to => new ObservationOptionResponseDto
            {
                Id = to.Observation.Id,
                Name = to.Observation.Description
            })
            .OrderBy(x => x.Name)
            .ToList();
    }

    private async Task AddComplementsToResponse(ProductDetailResponseDto response, int productDetailId)
    {
        var complementOptions = await _productRepository.GetComplementsForProductDetailAsync(productDetailId);

        // Deleted or paused complements are dropped. ProductDetailId takes the complement's own
        // Id, and the list is sorted by the complement product's name.
        response.Complements = complementOptions
            .Where(pdc => pdc.Complement.DeleteDate == null && pdc.Complement.PausedDate == null)
            .Select(pdc => new ComplementOptionResponseDto
            {
                ProductId = pdc.Complement.ProductId,
                ProductDetailId = pdc.Complement.Id,
                Name = pdc.Complement.Product.Name,
                AdditionalPrice = pdc.Complement.SalePrice
            })
            .OrderBy(x => x.Name)
            .ToList();
    }
}
