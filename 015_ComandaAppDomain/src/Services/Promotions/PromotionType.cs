namespace ComandaApp.Domain.Services.Promotions;

/// <summary>
/// Tipos de promoção suportados
/// </summary>
public enum PromotionType
{
    /// <summary>
    /// Nenhuma promoção aplicável
    /// </summary>
    None = 0,

    /// <summary>
    /// Desconto percentual no preço do produto
    /// </summary>
    Discount = 1,

    /// <summary>
    /// Preço fixo da promoção (substitui o preço original)
    /// </summary>
    FixedPrice = 2,

    /// <summary>
    /// Produto gratuito na compra
    /// </summary>
    FreeItem = 3
}
