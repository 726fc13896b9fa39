/*
 * Authenticated JSON DELETE request that names delivery areas by id. The two-argument constructor
 * chains to the token-only one, so method, bearer header and content type are set before AreaIds.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Logistics
{
    public class DeleteMerchantDeliveryAreasRequest : Request
    {
        /// <summary>
        /// Stays null when the token-only constructor is used.
        /// </summary>
        public IList<string> AreaIds { get; set; }

        public DeleteMerchantDeliveryAreasRequest(string accessToken, IList<string> areaIds)
           : this(accessToken)
        {
            AreaIds = areaIds;
        }

        public DeleteMerchantDeliveryAreasRequest(string accessToken)
        {
            Method = RequestMethod.DELETE;

            AddBearerAuthentication(accessToken);
            ContentType = ContentType.Json;
        }
    }
}
