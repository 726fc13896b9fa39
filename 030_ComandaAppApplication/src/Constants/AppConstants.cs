using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.Constants;

/// <summary>
/// Fixed codes the catalog reads: product type ids and the short 1/0 flags of combo sections.
/// </summary>
public static class AppConstants
{
    /// <summary>
    /// Product type ids: a single product listed by its one detail, a product sold by size
    /// (pizza with flavours) and a combo.
    /// </summary>
    public enum Product
    {
        SinglePizza = (int)ProductTypes.Product,
        Combo = (int)ProductTypes.Combo,
        CustomizedPizza = (int)ProductTypes.ProductBySize
    }

    public static class YesNoFlags
    {
        public const short Yes = 1;
    }
}
