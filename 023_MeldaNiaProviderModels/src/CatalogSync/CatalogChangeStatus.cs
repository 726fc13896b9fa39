/*
 * Lists the states of a catalog change with fixed numbers. Unlike the operation and origin enums,
 * it has no string converter attribute.
 */
using System.Text.Json.Serialization;

namespace MeldaNia.Provider.Models.CatalogSync
{
    public enum CatalogChangeStatus
    {
        Pending = 1,
        Published = 2,    
        Completed = 3,    
        Conflict = 4,    
        Ignored = 5,    
        Error = 6,
        Retrying = 7
    }
}
