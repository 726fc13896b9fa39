namespace MeldaNia.Provider.Models.Catalog
{
    /// <summary>
    /// IsActive is zero, so an unset filter selects active featured items.
    /// </summary>
    public enum StatusFeatured
    {
        IsActive = 0, // Destaque Ativo
        IsNotActive = 1, // Destaque Inativo
        Both = 2 // Ambos
    }
}
