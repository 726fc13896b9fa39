/*
 * Posts a merchant's opening hours as JSON with a bearer token. The constructor sets JSON content
 * and POST and stores MerchantId. Callers then add OpeningHour entries, so a request sent without
 * additions carries an empty list.
 */
using Consumer.Providers.Application.Models;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MeldaNia.Provider.Models.Polling
{
    /// <summary>
    /// O estabelecimento vai no caminho; o corpo leva só os horários.
    /// </summary>
    public class PublishMerchantOpeningHoursRequest : Request
    {
        [JsonIgnore]
        public string MerchantId { get; set; }

        /// <summary>
        /// The list is initialized here, so callers can Add to it without a null check.
        /// </summary>
        public IList<OpeningHour> OpeningHours { get; set; } = new List<OpeningHour>();

        public PublishMerchantOpeningHoursRequest(string accessToken, string merchantId)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;
            AddBearerAuthentication(accessToken);

            MerchantId = merchantId;
        }

        public class OpeningHour
        {
            public DayOfWeek DayOfWeek { get; set; }
            /// <summary>
            /// Start and End are TimeSpan values, and nothing in this class checks how they relate
            /// to each other.
            /// </summary>
            public TimeSpan Start { get; set; }
            public TimeSpan End { get; set; }
        }
    }
}
