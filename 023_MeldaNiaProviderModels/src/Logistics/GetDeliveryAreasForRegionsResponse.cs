/*
 * Response holding a list of delivery areas, each with price, timing, a pause window, a polygon
 * and ZIP ranges.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Logistics
{
    public class GetDeliveryAreasForRegionsResponse : Response
    {
        public List<MerchantDeliveryArea> Areas { get; set; }
    }
}
