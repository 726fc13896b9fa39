using System.Globalization;

namespace DeliveryIntegration.Domain.Extensions
{
    public static class StringExtensions
    {
        /// <summary>Lê o texto como short; lança FormatException para texto inválido.</summary>
        public static short ToInt16(this string value) => short.Parse(value, CultureInfo.InvariantCulture);
    }
}
