namespace ComandaApp.Domain.Enums;

/// <summary>
/// Tipos de item de pedido.
/// </summary>
public enum OrderItemTypes
{
    /// <summary>
    /// Item de produto simples (sem complementos/opções).
    /// </summary>
    Product = 1,

    /// <summary>
    /// Item de complemento.
    /// </summary>
    Complement = 2,

    /// <summary>
    /// Item combo completo com todos os itens de combo selecionados.
    /// </summary>
    Combo = 3,

    /// <summary>
    /// Item de combo individual (cada item selecionado do combo).
    /// </summary>
    ComboItem = 4,

    /// <summary>
    /// Item de produto com tamanho (ex.: pizza tradicional, pizza promocional).
    /// </summary>
    ProductSize = 5,

    /// <summary>
    /// Item de produto com tamanho personalizado.
    /// </summary>
    CustomizedProductSize = 6,

    /// <summary>
    /// Item de produto fatiado.
    /// </summary>
    FractionedProduct = 7,

    /// <summary>
    /// Item de serviço (ex.: taxa de serviço).
    /// </summary>
    Service = 8
}
