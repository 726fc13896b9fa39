/*
 * Empty response for merchant deletion; it adds no members to the Response base.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Logistics
{
    public class DeleteMerchantResponse : Response
    {
    }
}
