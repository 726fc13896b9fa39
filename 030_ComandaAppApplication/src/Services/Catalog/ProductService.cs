/*
 * Builds catalog read models for ordering: product lists per sales platform and category,
 * categories grouped with their products, and a full detail view of one product. ListProductsAsync
 * loads products and one promotion lookup keyed by product detail id, then shapes each product by
 * its type: single pizza and combo use their first detail, while a customized pizza expands into
 * one size entry per active detail. GetCategoriesWithProductsAsync calls ListProductsAsync once
 * per category and drops categories that come back empty. GetProductDetailsAsync loads one
 * product, then fills the same response object step by step with questions, observations,
 * complements, flavor options and, for combos, combo sections.
 */
using ComandaApp.Application.Common.Aggregates;
using ComandaApp.Application.Common.Extensions;
using ComandaApp.Application.Constants;
using ComandaApp.Application.Services.Catalog.Interfaces;
using ComandaApp.Contracts.Responses.Catalog.Categories;
using ComandaApp.Contracts.Responses.Catalog.Complements;
using ComandaApp.Contracts.Responses.Catalog.Observations;
using ComandaApp.Contracts.Responses.Catalog.Products;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Catalog;
using ProductEntity = ComandaApp.Domain.Entities.Product;
using ProductDetailEntity = ComandaApp.Domain.Entities.ProductDetail;
using ProductSizeEntity = ComandaApp.Domain.Entities.ProductSize;

namespace ComandaApp.Application.Services.Catalog;

/// <summary>
/// Serviço responsável pelo gerenciamento de produtos
/// </summary>
public class ProductService : IProductService
{
    /// <summary>
    /// Injected repositories; the product repository serves products, promotions, wizard data,
    /// observations, complements and flavors, while the system repository is read only for the
    /// highest-priced-flavor configuration.
    /// </summary>
    private readonly IReadOnlyProductRepository _productRepository;
    private readonly IReadOnlyCategoryRepository _categoryRepository;
    private readonly ISystemRepository _systemRepository;

    public ProductService(
        IReadOnlyProductRepository productRepository,
        IReadOnlyCategoryRepository categoryRepository,
        ISystemRepository systemRepository)
    {
        _productRepository = productRepository;
        _categoryRepository = categoryRepository;
        _systemRepository = systemRepository;
    }

    /// <summary>
    /// Lista produtos com informações completas, incluindo promoções
    /// </summary>
    /// <param name="platform">Plataforma de venda (Delivery/Balcão)</param>
    /// <returns>Lista de produtos formatados</returns>
    public async Task<List<ProductResponse>> ListProductsAsync(
        SalesPlatform platform,
        int? categoryId = null)
    {
        // The repository filters by platform and by category; a null categoryId is passed straight
        // through.
        var products = await _productRepository.GetAllProducts(platform, categoryId);

        // Returning early skips the promotion query when there is nothing to price.
        if (products.Count <= 0)
            return [];

        // Promotions are fetched once with the same filters and looked up per detail with
        // TryGetValue. A detail with no entry leaves promotionEntity at its default, which is
        // still passed to MapperPromotion.
        var promotionsByProductDetailId = await _productRepository
            .GetActivePromotionsForProductDetailsAsync(platform, categoryId);

        List<ProductResponse> response = [];

        foreach (var product in products)
        {
            // Products without details are skipped, since First() below would throw on an empty
            // collection.
            if (product.ProductDetails.Count == 0)
                continue;

            // Products whose type is none of the three handled values fall through every branch
            // and are left out of the response.
            if (product.ProductTypeId == (int)AppConstants.Product.SinglePizza) // Pizza Inteira
            {
                // Only the first detail is used, in the collection's own order; unlike the
                // customized branch, no deleted or paused filter is applied here.
                var productDetail = product.ProductDetails.First();
                promotionsByProductDetailId.TryGetValue(productDetail.Id, out var promotionEntity);
                var promotion = promotionEntity.MapperPromotion();
                var promotionalPrice = productDetail.SalePrice.CalculatePromotionalPrice(promotion);
                var hasQuestions = productDetail.HasQuestions;

                // The promo name is set only when the promotion is active and its type is not
                // "Item Grátis"; the promo price is set whenever IsPromo is true, including that
                // type; the promo type is passed through whenever it is non-blank, even if IsPromo
                // is false.
                response.Add(new ProductResponse
                {
                    ProductId = product.Id,
                    ProductDetailId = productDetail.Id,
                    CategoryId = product.TagId,
                    ProductName = product.Name,
                    ProductDescription = product.Description ?? "",
                    CategoryName = product.Tag.Description,
                    ProductType = product.ProductTypeId!.Value,
                    SalePrice = productDetail.SalePrice,
                    PromotionalProductName = promotion != null && promotion.IsPromo && promotion.PromoType != "Item Grátis"
                        ? $"{product.Name} (promo)" : null,
                    PromotionalProductPrice = promotion?.IsPromo == true ? promotionalPrice : null,
                    PromotionalProductType = string.IsNullOrWhiteSpace(promotion?.PromoType) ? null : promotion?.PromoType,
                    HasQuestions = hasQuestions
                });
            }
            else if (product.ProductTypeId == (int)AppConstants.Product.CustomizedPizza) // Pizza Customizada
            {
                List<ProductSizeResponse> sizesList = [];
                // This prefix feeds both the size names and the product name below.
                var customizedProductName = product.ProductDetails.GetFirstCustomizedProductName();
                bool productHasQuestions = false;

                // Only details that are neither deleted nor paused are included, cheapest first,
                // so Sizes is ordered by ascending sale price.
                foreach (var productDetail in product.ProductDetails
                    .Where(pd => pd.DeleteDate == null && pd.PausedDate == null)
                    .OrderBy(pd => pd.SalePrice))
                {
                    // A detail without a size cannot produce a size entry and is skipped.
                    if(productDetail.ProductSizeId == null || productDetail.ProductSize == null)
                        continue;

                    promotionsByProductDetailId.TryGetValue(productDetail.Id, out var promotionEntity);
                    var promotion = promotionEntity.MapperPromotion();
                    var promotionalPrice = productDetail.SalePrice.CalculatePromotionalPrice(promotion);
                    var hasQuestions = productDetail.HasQuestions;

                    // The product-level flag ends up true if any included size has questions.
                    productHasQuestions = hasQuestions || productHasQuestions;

                    sizesList.Add(new ProductSizeResponse
                    {
                        ProductDetailId = productDetail.Id,
                        SizeId = productDetail.ProductSize.Id,
                        SizeName = productDetail.ProductSize.Description,
                        Acronym = productDetail.ProductSize.Acronym,
                        SalePrice = productDetail.SalePrice,
                        HasQuestions = hasQuestions,
                        PromotionalProductName = GetNameProductSize(promotion, product.Name, productDetail.ProductSize.Description, customizedProductName!),
                        PromotionalProductPrice = promotion?.IsPromo == true ? promotionalPrice : null,
                        PromotionalProductType = string.IsNullOrWhiteSpace(promotion?.PromoType) ? null : promotion?.PromoType
                    });
                }

                // If every detail was filtered out, the customized product is omitted entirely
                // rather than returned with no sizes.
                if (sizesList.Count > 0)
                {
                    // The prefix and name are joined with no separator, and a null prefix
                    // concatenates as an empty string. Prices and ProductDetailId are left unset
                    // at this level because they live in Sizes.
                    response.Add(new ProductResponse
                    {
                        ProductId = product.Id,
                        CategoryId = product.TagId,
                        ProductName = customizedProductName + product.Name,
                        ProductDescription = product.Description ?? "",
                        CategoryName = product.Tag.Description,
                        ProductType = product.ProductTypeId!.Value,
                        HasQuestions = productHasQuestions,
                        Sizes = sizesList
                    });
                }
            }
            else if (product.ProductTypeId == (int)AppConstants.Product.Combo) // Combo
            {
                // Combo follows the single-pizza rules with the first detail, but
                // ProductDescription is not set.
                var productDetail = product.ProductDetails.First();
                promotionsByProductDetailId.TryGetValue(productDetail.Id, out var promotionEntity);
                var promotion = promotionEntity.MapperPromotion();
                var promotionalPrice = productDetail.SalePrice.CalculatePromotionalPrice(promotion);
                var hasQuestions = productDetail.HasQuestions;

                response.Add(new ProductResponse
                {
                    ProductId = product.Id,
                    ProductDetailId = productDetail.Id,
                    CategoryId = product.TagId,
                    ProductName = product.Name,
                    CategoryName = product.Tag.Description,
                    ProductType = product.ProductTypeId!.Value,
                    SalePrice = productDetail.SalePrice,
                    PromotionalProductName = promotion != null && promotion.IsPromo && promotion.PromoType != "Item Grátis"
                        ? product.Name + " (promo)" : null,
                    PromotionalProductPrice = promotion?.IsPromo == true ? promotionalPrice : null,
                    PromotionalProductType = string.IsNullOrWhiteSpace(promotion?.PromoType) ? null : promotion?.PromoType,
                    HasQuestions = hasQuestions
                });

            }
        }

        return response;
    }

    /// <summary>
    /// Chooses the display name of one size. With name "Margherita", description "Large", no prefix
    /// and an active non-free-item promo, the result is "Margherita Large (promo)"; with no promo
    /// and no prefix it is just "Margherita", so the size description is dropped in that case only.
    /// </summary>
    private static string? GetNameProductSize(PromotionAggregate? promotion, string name, string description, string customizedProductName)
    {
        if (promotion != null && promotion.IsPromo && promotion.PromoType != "Item Grátis")
        {

            if (customizedProductName != null)
            {
                return $"{customizedProductName} {name} {description} (promo)";
            }

            return $"{name} {description} (promo)";
        }
        else
        {
            if (customizedProductName != null)
            {
                return $"{customizedProductName} {name} {description}";
            }
            else
            {
                return name;
            }
        }
    }

    /// <summary>
    /// Busca categorias com produtos usando estrutura otimizada (sem duplicação de produtos)
    /// </summary>
    /// <param name="platform">Plataforma de venda (Delivery/Balcão)</param>
    /// <returns>Resposta estruturada com categorias e produtos organizados</returns>
    public async Task<CategoriesWithProductsResponse> GetCategoriesWithProductsAsync(
        SalesPlatform platform,
        string type)
    {
        // Categories are selected by the type string; each is then filled independently.
        var categoryEntities = await _categoryRepository.GetCategoriesAsync(type);

        if(categoryEntities.Count <= 0)
            return new CategoriesWithProductsResponse();

        List<CategoryWithProductsResponse> categories = [];

        foreach (var tag in categoryEntities)
        {
            // Each iteration awaits its own product query and, when products exist, its own
            // promotion query, so the cost grows with the number of categories.
            var products = await ListProductsAsync(platform, tag.Id);

            // Categories without a listable product are left out of the result.
            if (products.Count <= 0)
                continue;

            categories.Add(new CategoryWithProductsResponse
            {
                Id = tag.Id,
                Description = tag.Description,
                Type = tag.Type,
                ProductCount = products.Count,
                Products = products
            });
        }

        // TotalCount counts the non-empty categories kept, not the products.
        return new CategoriesWithProductsResponse
        {
            Categories = categories,
            TotalCount = categories.Count
        };
    }

    /// <summary>
    /// Busca detalhes completos de um produto incluindo perguntas, observações e configurações de sabores
    /// </summary>
    /// <param name="productId">ID do produto</param>
    /// <param name="productDetailId">ID do detalhe do produto</param>
    /// <returns>Resposta estruturada com detalhes completos do produto</returns>
    public async Task<ProductDetailsResponse> GetProductDetailsAsync(int productId, int productDetailId)
    {
        // The detail used afterwards is the first entry of the loaded product's ProductDetails; it
        // is not looked up by productDetailId in this method.
        var productEntity = await _productRepository.GetProductByIdAsync(productId, productDetailId, true);

        // Only the three handled product types get a populated response; a null or other type
        // yields an empty one.
        if (productEntity.ProductTypeId == null
            || (productEntity.ProductTypeId != (int)AppConstants.Product.SinglePizza
            && productEntity.ProductTypeId != (int)AppConstants.Product.Combo
            && productEntity.ProductTypeId != (int)AppConstants.Product.CustomizedPizza))
            return new ProductDetailsResponse();

        var productDetailEntity = productEntity.ProductDetails.FirstOrDefault();
        // A detail with a non-positive Id is treated the same as a missing one.
        if (productDetailEntity == null || productDetailEntity.Id <= 0)
            return new ProductDetailsResponse();

        // The promotion is looked up by the requested productDetailId and mapped with the same
        // helper as the list path.
        var promotion = (await _productRepository.GetActivePromotionForProductDetailAsync(productDetailId))
            .MapperPromotion();

        var response = productEntity.CreateBaseProductResponse(productDetailEntity, promotion);

        // The steps run one after another; each fills separate properties, and every remaining
        // step is awaited before the method returns.
        await AddWizardQuestions(response, productDetailEntity.Id);
        await AddObservationsToResponse(response, productEntity.TagId);
        await AddComplementsToResponse(response, productDetailEntity.Id);
        await AddFlavorOptionsToResponse(response, productDetailEntity);

        if (productEntity.ProductTypeId == (int)AppConstants.Product.Combo)
        {
            // Combo sections come from ComboItems already loaded on the detail, so no extra query
            // is made.
            AddComboItemToResponse(response, productDetailEntity);
        }

        return response;
    }

    private async Task AddWizardQuestions(ProductDetailsResponse response, int productDetailId)
    {
        // Wizard entries attach questions to this detail; with none, Questions is left unset.
        var wizardEntries = await _productRepository.GetWizardEntriesForProductDetailAsync(productDetailId);

        if (wizardEntries.Count == 0)
            return;

        // Ids are de-duplicated so each question's options are fetched once; entries with a null
        // question contribute no id but are still passed to ProcessWizardQuestions below.
        var questionIds = wizardEntries
            .Where(w => w.WizardQuestion != null)
            .Select(w => w.WizardQuestion!.Id)
            .Distinct()
            .ToList();
            
        if (questionIds.Count == 0)
            return;

        // One query loads the options of all questions together.
        var allOptions = await _productRepository.GetWizardOptionsForQuestionsAsync(questionIds);

        // Options that point to a product detail are collected so those details can be loaded in
        // one batch instead of one query per option.
        var productDetailIds = allOptions
            .Where(o => o.ProductDetailId.HasValue)
            .Select(o => o.ProductDetailId!.Value)
            .Distinct()
            .ToList();
            
        Dictionary<int, ProductDetailEntity> productDetailsDict;
        if (productDetailIds.Count > 0)
        {
            var productDetails = await _productRepository.GetProductDetailsByIdsAsync(productDetailIds);
            // ToDictionary throws if the repository returns two details with the same Id.
            productDetailsDict = productDetails.ToDictionary(pd => pd.Id, pd => pd);
        }
        else
        {
            // An empty dictionary keeps the argument non-null when no option links to a detail.
            productDetailsDict = [];
        }

        response.Questions = wizardEntries.ProcessWizardQuestions(allOptions, productDetailsDict);
    }

    private async Task AddObservationsToResponse(ProductDetailsResponse response, int tagId)
    {
        // Observations are chosen by the product's category tag, not by the product, and sorted by
        // name.
        var observationTags = await _productRepository.GetObservationsByTagIdAsync(tagId);
        response.Observations = observationTags
            .Select(to => new ObservationOptionResponse
            {
                Id = to.Observation.Id,
                Name = to.Observation.Description
            })
            .OrderBy(x => x.Name)
            .ToList();
    }

    private async Task AddComplementsToResponse(ProductDetailsResponse response, int productDetailId)
    {
        var complementsForItem = await _productRepository.GetComplementsForProductDetailAsync(productDetailId);
        // Deleted or paused complements are dropped. ProductDetailId is taken from Complement.Id
        // because the complement is itself a product detail, and its display name comes from its
        // parent product.
        response.Complements = complementsForItem
            .Where(pdc => pdc.Complement.DeleteDate == null && pdc.Complement.PausedDate == null)
            .Select(pdc => new ComplementOptionResponse
            {
                ProductId = pdc.Complement.ProductId,
                ProductDetailId = pdc.Complement.Id,
                Name = pdc.Complement.Product.Name,
                AdditionalPrice = pdc.Complement.SalePrice
            })
            .OrderBy(x => x.Name)
            .ToList();
    }

    private async Task AddFlavorOptionsToResponse(ProductDetailsResponse response, ProductDetailEntity productDetail)
    {
        // Without a size the product takes a single flavor: one section, no multiple flavors, no
        // highest-price rule, and the configuration query is skipped.
        if (productDetail.ProductSizeId == null || productDetail.ProductSize == null)
        {
            response.MaxFlavorSections = 1;
            response.AllowMultipleFlavors = false;
            response.UseMaxPricedFlavor = false;
            return;
        }

        var productSize = productDetail.ProductSize;
        // The section count is capped at 8; for example MaximumPartsQuantity 12 gives 8 and 3
        // gives 3.
        response.MaxFlavorSections = Math.Min((int)productSize.MaximumPartsQuantity, 8);
        response.AllowMultipleFlavors = productSize.MaximumPartsQuantity > 1;

        var configurationEntity = await _systemRepository.GetConfigurationSystemAsync();
        // True only when the configuration exists and its value, upper-cased, equals "S"; a null
        // configuration or value gives false. This is set before the single-flavor return below,
        // so it applies in both cases.
        response.UseMaxPricedFlavor = configurationEntity?.PizzaHighestValue?.ToUpper() == "S";

        // For single-flavor sizes AvailableFlavorOptions is not assigned.
        if (!response.AllowMultipleFlavors)
            return;

        // Flavors are queried by customized product and size, so only flavors offered in the same
        // size are listed.
        var customizedProductId = productSize.CustomizedProductId;
        var productSizeId = productSize.Id;

        // Get available flavor options
        var flavorOptions = await _productRepository.GetFlavorOptionsByCustomizedProductAndSizeAsync(customizedProductId, productSizeId);

        // Get promotions for flavor options
        var promotionsByProductDetailId = await _productRepository.GetActivePromotionsForProductDetailsAsync(flavorOptions.Select(o => o.Id).ToList());

        // Build flavor options response
        List<AvailableFlavorOption> availableOptions = [];
        // Each flavor is priced with the same promotion rules as the product list.
        foreach (var option in flavorOptions)
        {
            promotionsByProductDetailId.TryGetValue(option.Id, out var promotionEntity);
            var promotion = promotionEntity.MapperPromotion();
            var promotionalPrice = option.SalePrice.CalculatePromotionalPrice(promotion);

            availableOptions.Add(new AvailableFlavorOption
            {
                ProductId = option.ProductId,
                ProductDetailId = option.Id,
                ProductName = option.Product.Name,
                SalePrice = option.SalePrice,
                PromotionalProductName = promotion?.IsPromo == true && promotion.PromoType != "Item Grátis"
                    ? option.Product.Name + " (promo)" : null,
                PromotionalProductPrice = promotion?.IsPromo == true ? promotionalPrice : null,
                PromotionalProductType = string.IsNullOrWhiteSpace(promotion?.PromoType) ? null : promotion.PromoType
            });
        }

        response.AvailableFlavorOptions = availableOptions;
    }

    private static void AddComboItemToResponse(ProductDetailsResponse response, ProductDetailEntity productDetail)
    {
        // Non-deleted sections are ordered by Id. Required is true only when the flag equals the
        // Yes constant. Options drop entries that are deleted or whose product detail is deleted,
        // and keep their source order. AdditionalPrice is the option's PriceInCombo, not the
        // detail's sale price.
        response.ComboSections = productDetail.ComboItems
            .Where(ci => ci.DeleteDate == null)
            .OrderBy(ci => ci.Id)
            .Select(ci => new ComboSectionResponse
            {
                Id = ci.Id,
                Name = ci.Name,
                Required = ci.Required == AppConstants.YesNoFlags.Yes,
                Options = ci.ComboItemOptions
                    .Where(cio => cio.DeleteDate == null && cio.ProductDetail.DeleteDate == null)
                    .Select(cio => new ComboOptionResponse
                    {
                        ProductId = cio.ProductDetail.ProductId,
                        ProductDetailId = cio.ProductDetailId,
                        Name = cio.ProductDetail.GetFullProductName(),
                        Quantity = cio.Quantity,
                        AdditionalPrice = cio.PriceInCombo
                    })
                    .ToList()
            })
            .ToList();
    }
}
