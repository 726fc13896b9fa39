/*
 * Empty response type for deletes that adds nothing to the base Response.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class DeleteResponse : Response
    {
    }
}
