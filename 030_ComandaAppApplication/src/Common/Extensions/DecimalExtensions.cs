/*
 * Cuts decimal values toward zero instead of rounding them, either to a chosen number of places or
 * to two; 1.239 becomes 1.23 and -1.239 becomes -1.23.
 */
namespace ComandaApp.Application.Common.Extensions
{
    public static class  DecimalExtensions
    {
        public static decimal Truncate(this decimal value, int decimals)
        {
            decimal multiplier = (decimal)Math.Pow(10, decimals);

            return Math.Truncate(value * multiplier) / multiplier;
        }

        public static decimal TruncateValue(this decimal value)
        {
            return decimal.Round(value, 2, MidpointRounding.ToZero);
        }
    }
}
