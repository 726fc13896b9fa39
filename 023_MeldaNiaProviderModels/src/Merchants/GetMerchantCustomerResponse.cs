/*
 * Holds a merchant customer's identity and contact fields with a list of saved addresses.
 * Addresses has no initializer, so it is null unless the reply fills it.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Merchants
{
    public class GetMerchantCustomerResponse : Response
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string SurName { get; set; }
        public string Email { get; set; }
        public string Document { get; set; }
        public string Phone { get; set; }
        public IList<MerchantCustomerAddress> Addresses { get; set; }
    }
}
