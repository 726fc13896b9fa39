namespace CALVONO.Common.Extensions
{
    public static class TextoPesquisaExtensions
    {
        /// <summary>
        /// Text for comparisons that ignore accents and case ("Pão" and "PAO" both give "pao"); null
        /// gives "". Runs in memory only: it has no SQL translation.
        /// </summary>
        public static string ToAccentCaseInsensitive(this string self)
        {
            return (FormatacaoHelper.RemoverAcentos(self) ?? string.Empty).ToLowerInvariant();
        }
    }
}
