namespace ComandaApp.Domain.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Cuts the text to maxLength characters; null or empty input comes back unchanged.
        /// </summary>
        public static string? Truncate(this string? value, int maxLength)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }
    }
}
