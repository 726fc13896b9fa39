/*
 * Builds a GET request for a page of withdrawal statement entries with both tokens, filtered by
 * optional start and end dates.
 */
using System;
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class GetWithdrawalStatementRequest : Request
    {
        [JsonIgnore]
        public string ProviderSlug { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// No paging defaults are set here, so Page and PageSize are 0 and Sort and Direction are
        /// null until the caller fills them.
        /// </summary>
        public int PageSize { get; set; }
        public int Page { get; set; }
        public string Sort { get; set; }
        public string Direction { get; set; }

        public GetWithdrawalStatementRequest(string userToken, string appToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddUserTokenHeaderAuthentication(userToken);
            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
