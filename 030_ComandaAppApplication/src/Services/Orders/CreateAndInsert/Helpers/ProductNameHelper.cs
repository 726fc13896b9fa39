using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Repositories.Catalog;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers
{
    /// <summary>
    /// Helper responsável por obter nomes de produtos (com cache em batch ou consultas individuais).
    /// </summary>
    public class ProductNameHelper
    {
        private readonly IReadOnlyProductRepository _productRepository;

        public ProductNameHelper(IReadOnlyProductRepository productRepository)
        {
            _productRepository = productRepository;
        }

        /// <summary>
        /// Obtém o nome formatado de um produto (com variação e medida).
        /// </summary>
        /// <param name="productDetailId">ID do ProductDetail</param>
        /// <returns>Nome formatado do produto</returns>
        public async Task<string> GetProductNameAsync(int productDetailId)
        {
            var productDetail = await _productRepository.GetProductDetailsIdAsync(productDetailId);
            string productName = string.Empty;

            if (productDetail != null && productDetail.ProductSize != null)
            {
                if (productDetail.Product != null)
                {
                    productName = productDetail.Product.Name;
                }

                // Sized products are named as customized description, product name, size
                // description; Trim removes the outer spaces left when the first or last part is
                // empty.
                return $"{productDetail.ProductSize.CustomizedProduct.Description} {productName} {productDetail.ProductSize.Description}".Trim();
            }

            if (productDetail != null)
            {
                if (productDetail.Product != null)
                {
                    productName = productDetail.Product.Name;
                }

                // A detail without a product yields an empty string here, not the "Produto {id}"
                // fallback.
                return (productName ?? "").Trim();
            }

            // Fallback used only when the detail id is not found at all.
            return $"Produto {productDetailId}";
        }

        /// <summary>
        /// Obtém nomes de produtos em batch (otimizado para múltiplos produtos).
        /// Inclui indicação de promoção se o produto tiver promoção ativa.
        /// </summary>
        /// <param name="productDetailIds">Lista de IDs dos ProductDetail</param>
        /// <returns>Dicionário de cache ProductDetailId -> Nome</returns>
        public async Task<Dictionary<int, string>> GetProductNamesBatchAsync(List<int> productDetailIds)
        {
            if (productDetailIds == null || productDetailIds.Count == 0)
            {
                return new Dictionary<int, string>();
            }

            // Duplicate ids are removed so each detail and promotion is looked up once; the result
            // has one key per distinct id.
            var uniqueIds = productDetailIds.Distinct().ToList();
            var productDetails = await _productRepository.GetProductDetailsByIdsAsync(uniqueIds);
            var promotionDetails = await _productRepository.GetActivePromotionsForProductDetailsAsync(uniqueIds);

            var namesCache = new Dictionary<int, string>();

            foreach (var id in uniqueIds)
            {
                bool hasPromotion = promotionDetails.TryGetValue(id, out var promPd);
                // Linear search per id makes this quadratic in the number of distinct ids.
                var pd = productDetails.FirstOrDefault(p => p.Id == id);

                // Unlike GetProductNameAsync, this uses only the product name, with no size or
                // customization text, and a missing product gives an empty name (or just "
                // (promo)").
                namesCache[id] = $"{pd?.Product?.Name}{(hasPromotion ? " (promo)" : "")}";
            }

            return namesCache;
        }

        /// <summary>
        /// Obtém nome do cache ou fallback para nome genérico.
        /// </summary>
        public static string GetNameOrFallback(Dictionary<int, string> namesCache, int productDetailId)
        {
            return namesCache.TryGetValue(productDetailId, out var name) ? name : $"Produto {productDetailId}";
        }
    }
}
