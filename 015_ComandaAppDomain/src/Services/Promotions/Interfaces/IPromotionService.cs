using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Models.Responses;

namespace ComandaApp.Domain.Services.Promotions.Interfaces;

/// <summary>
/// Only promotions valid at the current moment apply. ApplyPromotionAsync returns null when there
/// is nothing to apply.
/// </summary>
public interface IPromotionService
{
    /// <summary>
    /// Busca a promoção ativa para um produto detalhe no momento atual
    /// </summary>
    Task<PromotionProductDetail?> GetActivePromotionForProductAsync(int productDetailId);

    /// <summary>
    /// Aplica a promoção ao cálculo do produto (uso interno - preenche propriedades existentes)
    /// </summary>
    Task<ProductCalculationResponseDto?> ApplyPromotionAsync(ProductDetail productDetail, int quantity, int? orderId = null);
}
