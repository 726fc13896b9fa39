namespace ComandaApp.Domain.Enums;

/// <summary>
/// Values are implicit, starting at 0.
/// </summary>
public enum QuestionType
{
    Notes,
    Complements,
    Products
}
