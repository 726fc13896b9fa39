/*
 * Builds the list of product categories for a sales platform, counting only the products that can
 * currently be sold there. Tags of the given type are loaded first. All products for those tags
 * are then fetched in one repository call, and the counts are worked out in memory for each tag.
 * Tags left with no sellable products are dropped from the result.
 */
using ComandaApp.Domain.Common.Extensions;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Responses;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Domain.Services.Catalog.Interfaces;

namespace ComandaApp.Domain.Services.Catalog;

public class CategoryService : ICategoryService
{
    private readonly IReadOnlyProductRepository _productRepository;
    private readonly IReadOnlyCategoryRepository _categoryRepository;

    public CategoryService(
        IReadOnlyProductRepository productRepository,
        IReadOnlyCategoryRepository categoryRepository)
    {
        _productRepository = productRepository;
        _categoryRepository = categoryRepository;
    }

    public async Task<List<CategoryResponseDto>> GetCategories(SalesPlatform platform, string type)
    {
        List<ProductTag> tags = await _categoryRepository.GetCategoriesAsync(type);

        // With no tags there are no ids to query products by, so the product lookup is skipped and
        // an empty list is returned.
        if (tags.Count == 0)
        {
            return new List<CategoryResponseDto>();
        }

        List<int> tagIds = tags.Select(t => t.Id).ToList();

        // One batched call covers every tag, and the loop below splits the result by TagId instead
        // of querying once per tag.
        List<Product> allProducts = await _productRepository.GetProductsByTagIdsAsync(tagIds, true);

        List<CategoryResponseDto> categoryList = new List<CategoryResponseDto>();

        foreach (ProductTag tag in tags)
        {
            // A product counts when its Discontinued flag is 'N' and at least one of its details
            // is active and available for the platform. For example, take a tag with three
            // products: one is discontinued and one has only inactive details, so the tag gets
            // ProductCount 1.
            int productCount = allProducts
                .Where(p => p.TagId == tag.Id)
                .ToList()
                .Count(product =>
                    // Verifica se o produto não está descontinuado
                    product.Discontinued == 'N' &&
                    // Verifica se tem pelo menos um ProductDetail ativo e disponível
                    product.ProductDetails.Any(detail => 
                        detail.IsActive() && 
                        detail.IsAvailableFor(platform)
                    )
                );

            if (productCount > 0)
            {
                categoryList.Add(new CategoryResponseDto
                {
                    Id = tag.Id,
                    Description = tag.Description,
                    ProductCount = productCount
                });
            }
        }

        return categoryList;
    }
}
