/*
 * Holds answer-type strings as constants. Const values are compiled into callers, so changing one
 * means rebuilding them.
 */
namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public static class QuestionAnswerType
    {
        public const string Observation = "observation";
        public const string Complement = "complement";
        public const string Product = "product";
        public const string Unknown = "unknown";
    }
}
