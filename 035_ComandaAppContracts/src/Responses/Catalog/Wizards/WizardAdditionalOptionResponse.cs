/*
 * One wizard option group with a title, a required flag, minimum and maximum response counts, and
 * nested questions.
 */
namespace ComandaApp.Contracts.Responses.Catalog.Wizards;

public class WizardAdditionalOptionResponse
{
    public int Id { get; set; }
    public string Title { get; set; } = string.Empty;
    public bool Required { get; set; }
    public int MinResponses { get; set; }
    public int MaxResponses { get; set; }
    /// <summary>
    /// Starts as an empty list, so callers can enumerate it without a null check.
    /// </summary>
    public List<WizardAdditionalQuestionResponse> AdditionalQuestion { get; set; } = new List<WizardAdditionalQuestionResponse>(); 
}
