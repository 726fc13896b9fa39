using System.Text.RegularExpressions;

namespace MeldaNia.Provider;

/// <summary>
/// Resolves the catalog service root URL from settings (strips optional /api/vN suffix) and the chosen API version.
/// </summary>
internal static class CatalogApiAddressResolver
{
    private static readonly Regex VersionSuffix = new(
        @"/api/v\d+/?$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    public static string Resolve(string? configuredAddress, CatalogApiVersion version)
    {
        // A missing or blank address yields an empty string rather than a bare "/api/vN".
        if (string.IsNullOrWhiteSpace(configuredAddress))
        {
            return string.Empty;
        }

        var baseUrl = VersionSuffix.Replace(configuredAddress.Trim().TrimEnd('/'), string.Empty);
        return baseUrl + "/api/v" + (int)version;
    }
}
