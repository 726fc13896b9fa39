/*
 * Describes question-and-answer wizards attached to products. A question has answer-count and
 * item-count limits, a required flag and a sort index. It holds options that may link to a product
 * and carry count limits and prices. A second, simpler pair of question and option shapes carries
 * only titles, response counts and observation text.
 */
namespace ComandaApp.Contracts.Responses.Catalog.Wizards;

public class OptionResponse
{
    public int Id { get; set; }
    public string Text { get; set; } = string.Empty;
    public decimal AdditionalPrice { get; set; }
    public int? ProductDetailId { get; set; }
    public int? ProductId { get; set; }
    public int? ProductTypeId { get; set; }
    public int SortIndex { get; set; }
    /// <summary>
    /// Defaults to true when not set, unlike the other flags and numbers here.
    /// </summary>
    public bool IsAvailable { get; set; } = true;
    /// <summary>
    /// Per-option count limits and step are decimals, so fractional quantities are possible.
    /// </summary>
    public decimal MinCount { get; set; }
    public decimal MaxCount { get; set; }
    public decimal MultipleOf { get; set; }
    /// <summary>
    /// Nullable promo price, separate from AdditionalPrice.
    /// </summary>
    public decimal? PromoPrice { get; set; }
}

public class QuestionResponse
{
    public int Id { get; set; }
    public string Title { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;
    public string? Hint { get; set; }
    public int MinAnswerCount { get; set; }
    public int MaxAnswerCount { get; set; }
    /// <summary>
    /// Item-count limits are decimal, while answer-count limits are int.
    /// </summary>
    public decimal MinItemsCount { get; set; }
    public decimal MaxItemsCount { get; set; }
    public bool IsRequired { get; set; }
    public int SortIndex { get; set; }
    public List<OptionResponse> Options { get; set; } = [];
}

/// <summary>
/// Options in this shape carry only an id and observation text, with no price or product link.
/// </summary>
public class WizardOptionResponse
{
    public int Id { get; set; }
    public string Observation { get; set; } = string.Empty;
}

public class WizardQuestionResponse
{
    public int Id { get; set; }
    public string Title { get; set; } = string.Empty;
    public bool Required { get; set; }
    public int MinResponses { get; set; }
    public int MaxResponses { get; set; }
    public List<WizardOptionResponse> Options { get; set; } = [];
}
