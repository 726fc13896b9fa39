/*
 * Builds an authenticated JSON POST that asks for promotions across several merchants at once,
 * with an optional time of day. The constructor fixes the method and content type and adds the
 * bearer token before it stores both filters as passed.
 */
using Consumer.Providers.Application.Models;
using System;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Benefits
{
    public class GetPromotionsByMerchantsRequest : Request
    {
        public TimeSpan? TimeOfDay { get; set; }
        public IEnumerable<string> MerchantIds { get; set; }

        public GetPromotionsByMerchantsRequest(string accessToken, TimeSpan? timeOfDay, IEnumerable<string> merchantIds)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            AddBearerAuthentication(accessToken);

            MerchantIds = merchantIds;
            TimeOfDay = timeOfDay;
        }
    }
}
