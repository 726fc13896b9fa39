/*
 * Describes a question with its type, hint, order and limits; the answer counts are int while the
 * item counts are decimal, and Options starts empty.
 */
using ComandaApp.Domain.Enums;

namespace ComandaApp.Domain.Models.Responses;

public class QuestionResponseDto
{
    public int Id { get; set; }
    public string Title { get; set; } = string.Empty;
    public string? Hint { get; set; }
    public QuestionType Type { get; set; }
    public int MinAnswerCount { get; set; }
    public int MaxAnswerCount { get; set; }
    public decimal MinItemsCount { get; set; }
    public decimal MaxItemsCount { get; set; }
    public bool IsRequired { get; set; }
    public int SortIndex { get; set; }
    public List<OptionResponseDto> Options { get; set; } = new();
}
