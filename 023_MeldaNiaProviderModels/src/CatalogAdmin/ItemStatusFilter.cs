/*
 * Filters items by status. All is 0, so it is the default.
 */
namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public enum ItemStatusFilter
    {
        All = 0,    
        Active = 1,    
        Paused = 2  
    }
}
