namespace MeldaNia.Provider;

/// <summary>
/// Allows access to MeldaNia Api data.
/// </summary>
public class MeldaNiaSettings
{
    /// <summary>
    /// The address of the Benefits API.
    /// </summary>
    public string? BenefitsApiAddress { get; set; }

    /// <summary>
    /// The address of the Catalog API.
    /// </summary>
    public string? CatalogApiAddress { get; set; }

    /// <summary>
    /// The preferred catalog API version.
    /// </summary>
    public CatalogApiVersion? CatalogApiVersion { get; set; }

    /// <summary>
    /// The address of the Logistics API.
    /// </summary>
    public string? LogisticsApiAddress { get; set; }

    /// <summary>
    /// The address of the MeldaNia API.
    /// </summary>
    public string? MeldaNiaApiAddress { get; set; }

    /// <summary>
    /// The address of the Merchants API.
    /// </summary>
    public string? MerchantsApiAddress { get; set; }

    /// <summary>
    /// The address of the Polling API.
    /// </summary>
    public string? PollingApiAddress { get; set; }

    /// <summary>
    /// The address of the Sales API.
    /// </summary>
    public string? SalesApiAddress { get; set; }
}
