/*
 * Authenticated JSON POST carrying a set of delivery areas and a DeleteAll flag.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Logistics
{
    public class PublishMerchantDeliveryAreasRequest : Request
    {
        public IEnumerable<MerchantDeliveryArea> Areas { get; set; }
        /// <summary>
        /// Travels with Areas in the same request. This class does not act on it; the receiver
        /// decides what it means.
        /// </summary>
        public bool DeleteAll { get; set; }

        public PublishMerchantDeliveryAreasRequest(string accessToken, IEnumerable<MerchantDeliveryArea> areas, bool deleteAll)
            : this(accessToken)
        {
            Areas = areas;
            DeleteAll = deleteAll;
        }

        /// <summary>
        /// Constructors chain from the full form to the token-only form to the parameterless form.
        /// Method and content type are set first, then the bearer header, then Areas and DeleteAll.
        /// </summary>
        public PublishMerchantDeliveryAreasRequest(string accessToken)
            : this()
        {            
            AddBearerAuthentication(accessToken);
        }

        /// <summary>
        /// Sets only method and content type, so a request built this way carries no bearer header.
        /// </summary>
        public PublishMerchantDeliveryAreasRequest()
        {
            Method = RequestMethod.POST;            
            ContentType = ContentType.Json;
        }
    }
}
