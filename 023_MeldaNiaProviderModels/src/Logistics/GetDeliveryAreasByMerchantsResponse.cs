/*
 * Response that carries only a list of merchant id strings.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Logistics
{
    public class GetDeliveryAreasByMerchantsResponse : Response
    {
        public List<string> MerchantIds { get; set; }
    }
}
