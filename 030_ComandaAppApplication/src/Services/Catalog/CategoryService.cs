/*
 * Lists the categories of a given type that have at least one sellable product on a sales
 * platform, along with how many such products each has. The categories come from one repository
 * call. All their products come from one batched call by tag id and are then grouped per category
 * in memory.
 */
using ComandaApp.Application.Common.Extensions;
using ComandaApp.Application.Services.Catalog.Interfaces;
using ComandaApp.Contracts.Responses.Catalog.Categories;
using ComandaApp.Domain.Repositories.Catalog;

namespace ComandaApp.Application.Services.Catalog
{
    public class CategoryService : ICategoryService
    {
        private readonly IReadOnlyProductRepository _productRepository;
        private readonly IReadOnlyCategoryRepository _categoryRepository;

        public CategoryService(IReadOnlyProductRepository productRepository,
                               IReadOnlyCategoryRepository categoryRepository)
        {
            _productRepository = productRepository;
            _categoryRepository = categoryRepository;
        }

        public async Task<List<CategoryResponse>> GetCategories(Domain.Enums.SalesPlatform platform, string type)
        {
            var tags = await _categoryRepository.GetCategoriesAsync(type);
            if (!tags.Any())
                return new();

            var tagIds = tags.Select(t => t.Id).ToList();
            // One query fetches the products for every category id at once, so the loop below
            // filters in memory instead of querying once per category.
            var products = await _productRepository.GetProductsByTagIdsAsync(tagIds, true);

            var result = new List<CategoryResponse>();
            foreach (var tag in tags)
            {
                // A product counts only when its Discontinued flag is 'N' and at least one of its
                // details is active and available for the platform. For example, three products
                // where one is discontinued and one has only inactive details give a count of 1.
                var productCount = products.Where(p => p.TagId == tag.Id).ToList().Count(product =>
                    product.Discontinued == 'N' &&
                    product.ProductDetails.Any(detail => detail.IsActive() && detail.IsAvailableFor(platform)));

                // Categories with no countable product are left out, so the result can be shorter
                // than the tag list or empty. Its order follows the order the repository returned.
                if (productCount > 0)
                {
                    result.Add(new CategoryResponse
                    {
                        Id = tag.Id,
                        Description = tag.Description,
                        ProductCount = productCount
                    });
                }
            }

            return result;
        }
    }
}
