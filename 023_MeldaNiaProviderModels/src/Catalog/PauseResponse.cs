/*
 * Empty reply to a pause request; only the inherited Response members apply.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class PauseResponse : Response { }
}
