/*
 * Builds a GET request that searches users with the app token header. The caller sets name, email,
 * app, external id and paging, which otherwise default to null or 0.
 */
namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class SearchUsersRequest : Request
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string App { get; set; }
        public int ExternalId { get; set; }
        public int PageSize { get; set; }
        public int Page { get; set; }

        public SearchUsersRequest(string appToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
