/*
 * Describes one product in full for ordering: identity, sale price, promotion flags, flavor rules
 * and every selectable extra. Observations and complements reuse the shared option shapes.
 * Questions come from the wizard shapes. Flavor choices and combo sections are each nested lists.
 * All lists start empty, so a product without extras still serializes with empty arrays rather
 * than nulls.
 */
using ComandaApp.Contracts.Responses.Catalog.Complements;
using ComandaApp.Contracts.Responses.Catalog.Observations;
using ComandaApp.Contracts.Responses.Catalog.Wizards;

namespace ComandaApp.Contracts.Responses.Catalog.Products;

/// <summary>
/// A product offered as a flavor, with its own ids and sale price; the three promotional fields are
/// nullable and stay null when not set.
/// </summary>
public class AvailableFlavorOption
{
    public int ProductId { get; set; }
    public int ProductDetailId { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public decimal SalePrice { get; set; }
    public string? PromotionalProductName { get; set; }
    public decimal? PromotionalProductPrice { get; set; }
    public string? PromotionalProductType { get; set; }
}

public class ComboOptionResponse
{
    public int ProductId { get; set; }
    public int ProductDetailId { get; set; }
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Quantity is decimal, so fractional amounts can be carried.
    /// </summary>
    public decimal Quantity { get; set; }
    public decimal AdditionalPrice { get; set; }
}

public class ComboSectionResponse
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Marks whether the section is required; its options follow in Options.
    /// </summary>
    public bool Required { get; set; }
    public List<ComboOptionResponse> Options { get; set; } = [];
}

/// <summary>
/// Per-flavor name with its own observation and complement lists, using the same shapes as the
/// product-level lists.
/// </summary>
public class FlavorCustomizationResponse
{
    public string Name { get; set; } = string.Empty;
    public List<ObservationOptionResponse> Observations { get; set; } = [];
    public List<ComplementOptionResponse> Complements { get; set; } = [];
}

public class ProductDetailsResponse
{
    public int ProductId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public int ProductDetailId { get; set; }
    public decimal SalePrice { get; set; }
    public bool Promotion { get; set; }
    public string? PromotionType { get; set; }
    public ProductImageResponse? Image { get; set; }
    /// <summary>
    /// Flavor settings are plain values here: a section count and two flags, with no rule enforced
    /// in this type.
    /// </summary>
    public int MaxFlavorSections { get; set; }
    public bool AllowMultipleFlavors { get; set; }
    public bool UseMaxPricedFlavor { get; set; }
    public List<ObservationOptionResponse> Observations { get; set; } = [];
    public List<ComplementOptionResponse> Complements { get; set; } = [];
    public List<QuestionResponse> Questions { get; set; } = [];
    public List<AvailableFlavorOption> AvailableFlavorOptions { get; set; } = [];
    public List<ComboSectionResponse> ComboSections { get; set; } = [];
}
