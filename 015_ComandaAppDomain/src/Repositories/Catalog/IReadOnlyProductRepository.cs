/*
 * Catalog access for products and their details: listings by platform, category or tag, wizard
 * questions and options, complements, technical sheets, flavor options by customized product and
 * size, and active promotions. UpdateCurrentStockAsync also writes, setting a detail's stock
 * level.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using OrderOrigin = ComandaApp.Domain.Enums.OrderOrigin;
 
namespace ComandaApp.Domain.Repositories.Catalog;

public interface IReadOnlyProductRepository
{
    Task<List<Product>> GetAllProducts(SalesPlatform plataform, int? categoryId = null);
    Task<int> SelectCategory(long productDetailId);
    Task<List<Product>> GetProductsByTagIdsAsync(List<int> tagIds, bool includeDetails = true);
    Task<ProductDetail?> GetProductDetailsIdAsync(int productDetailId);
    Task<Product?> GetProductByIdAsync(int productId, int productDetailId, bool includeDetails = true);
    Task<List<Wizard>> GetWizardEntriesForProductDetailAsync(int productDetailId);
    /// <summary>
    /// Answers only whether wizard entries exist, without loading them the way
    /// GetWizardEntriesForProductDetailAsync does.
    /// </summary>
    Task<bool> HasWizardsForProductDetailAsync(int productDetailId);
    Task<List<WizardOption>> GetWizardOptionsForQuestionsAsync(List<int> questionIds);
    Task<List<ProductDetail>> GetProductDetailsByIdsAsync(List<int> productDetailIds);
    Task<List<TagObservation>> GetObservationsByTagIdAsync(int tagId);
    Task<List<ProductDetailComplement>> GetComplementsForProductDetailAsync(int productDetailId);
    Task<PromotionProductDetail?> GetActivePromotionForProductDetailAsync(int productDetailId);
    /// <summary>
    /// The ProductTypes argument chooses which kind of sheet rows to list, for example Inputs.
    /// </summary>
    Task<List<ProductSheet>> ListProductSheet(int codigoProdutoDetalhe, ProductTypes inputs);
    Task UpdateCurrentStockAsync(int productDetailId, decimal newStock);
    Task<List<PromotionProductDetail>> GetActivePromotionsForProductAsync(int productDetailId, OrderOrigin origin);
    Task<ProductDetail> GetProductDetailByProductIdAsync(int productId);
    Task<OrderItemSheet?> GetRemovedOrderItemSheet(int orderItemId, int productDetailItemId);
    Task<List<ProductDetail>> GetFlavorOptionsByCustomizedProductAndSizeAsync(int customizedProductId, int productSizeId);
    /// <summary>
    /// There are two overloads returning promotions keyed by an int. This one filters by platform
    /// and category, which default to Any and null. The next one takes explicit product detail ids.
    /// </summary>
    Task<Dictionary<int, PromotionProductDetail>> GetActivePromotionsForProductDetailsAsync(SalesPlatform platform = SalesPlatform.Any, int? categoryId = null);
    Task<Dictionary<int, PromotionProductDetail>> GetActivePromotionsForProductDetailsAsync(List<int> productDetailIds);
}
