namespace ComandaApp.Application.Common.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// Null or empty input comes back unchanged. A negative maxLength throws from Substring.
    /// </summary>
    public static string? Truncate(this string? value, int maxLength)
    {
        if (string.IsNullOrEmpty(value))
            return value;

        return value.Length <= maxLength ? value : value.Substring(0, maxLength);
    }

    /// <summary>
    /// Remove todos os caracteres não alfanuméricos de um documento (CPF, CNPJ, telefone, etc.).
    /// Exemplo: "123.456.789-00" → "12345678900", "(11) 98765-4321" → "11987654321"
    /// </summary>
    public static string FormatDocument(this string value)
    {
        // Null or whitespace input yields an empty string. Letters are kept as well as digits.
        return string.IsNullOrWhiteSpace(value)
            ? string.Empty
            : new string(value.Where(char.IsLetterOrDigit).ToArray());
    }
}
