/*
 * Response pairing a merchant id with that merchant's delivery areas.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Logistics
{
    public class GetMerchantDeliveryAreasResponse : Response
    {
        public string MerchantId { get; set; }

        /// <summary>
        /// Typed as IEnumerable, so callers that need a count or indexing must materialize it
        /// first.
        /// </summary>
        public IEnumerable<MerchantDeliveryArea> Areas { get; set; }        
    }
}
