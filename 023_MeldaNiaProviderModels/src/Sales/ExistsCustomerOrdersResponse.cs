/*
 * A single boolean answer to whether matching orders exist.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Sales
{
    public class ExistsCustomerOrdersResponse : Response
    {
        public bool Exists { get; set; }
    }
}
