/*
 * Truncates decimals to a fixed number of places, discarding digits instead of rounding them.
 */
namespace ComandaApp.Domain.Common.Extensions
{
    public static class DecimalExtensions
    {
        public static decimal Truncate(this decimal value, int decimals)
        {
            decimal factor = (decimal)Math.Pow(10, decimals);
            // Example: 12.349 with 2 decimals gives 1234.9, truncates to 1234, then 12.34.
            return Math.Truncate(value * factor) / factor;
        }

        public static decimal TruncateValue(this decimal value)
        {
            return decimal.Round(value, 2, MidpointRounding.ToZero);
        }
    }
}
