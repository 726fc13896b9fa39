/*
 * Builds a GET request that searches payments with the app token header. The caller sets all
 * filters and paging, and any left unset stay null or 0.
 */
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class SearchPaymentRequest : Request
    {
        public string Id { get; set; }
        public int UserId { get; set; }
        public string ReferenceId { get; set; }
        public string PaymentMethodId { get; set; }
        public string Status { get; set; }
        public int PageSize { get; set; }
        public int Page { get; set; }

        public SearchPaymentRequest(string appToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
