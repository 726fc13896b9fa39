/*
 * Lists promotion price kinds with the same names and numbers as PromotionProductValueType, so an
 * int cast between the two keeps the meaning.
 */
using System.ComponentModel;

namespace MeldaNia.Provider.Models.Sales
{
    public enum PromotionPriceType
    {
        [Description("Desconto")]
        Discount = 0,

        [Description("Valor")]
        Value = 1,

        [Description("Item Grátis")]
        FreeItem = 2
    }
}
