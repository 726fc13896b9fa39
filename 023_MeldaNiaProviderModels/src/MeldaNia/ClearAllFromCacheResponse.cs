/*
 * Empty response for cache clearing; it adds no members to the Response base.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.MeldaNia
{
    public class ClearAllFromCacheResponse : Response
    {    
    }
}
