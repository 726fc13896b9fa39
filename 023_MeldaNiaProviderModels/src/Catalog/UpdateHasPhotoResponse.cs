/*
 * Empty reply to a HasPhoto update; only the inherited Response members apply.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class UpdateHasPhotoResponse : Response { }
}
