/*
 * Kinds of question, numbered explicitly from zero, which is Notes.
 */
namespace ComandaApp.Domain.Enums;

public enum QuestionType
{
    Notes = 0,
    Complements = 1,
    Products = 2
}
