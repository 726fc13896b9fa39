/*
 * Pairs an option id with its observation text, which defaults to empty.
 */
namespace ComandaApp.Domain.Models.Responses;

public class WizardOptionResponseDto
{
    public int Id { get; set; }
    public string Observation { get; set; } = string.Empty;
}
