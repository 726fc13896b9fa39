namespace MeldaNia.Provider.Models.Catalog
{
    /// <summary>
    /// Starts at 1; zero means no grouping type was set.
    /// </summary>
    public enum GroupingType
    {
        Question = 1, // pergunta
        Complements = 2, // ingredientes adicionais
        Combo = 3 // combo
    }
}
