/*
 * Builds a GET request for a page of provider commissions, authenticated by the app token only.
 */
using System;
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class GetProviderCommissionsRequest : Request
    {
        [JsonIgnore]
        public string ProviderSlug { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// No paging or sorting defaults are given, so PageSize and Page stay 0 and Sort and
        /// Direction stay null unless the caller sets them.
        /// </summary>
        public int PageSize { get; set; }
        public int Page { get; set; }
        public string Sort { get; set; }
        public string Direction { get; set; }

        public GetProviderCommissionsRequest(string appToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
