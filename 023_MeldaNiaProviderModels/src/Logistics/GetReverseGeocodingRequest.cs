/*
 * Authenticated form-urlencoded GET carrying a latitude and longitude to be turned into an
 * address.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Logistics
{
    public class GetReverseGeocodingRequest : Request
    {
        /// <summary>
        /// The constructor does not set this, so it stays null unless the caller assigns it.
        /// </summary>
        public string MerchantId { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public GetReverseGeocodingRequest(string accessToken, double latitude, double longitude)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddBearerAuthentication(accessToken);

            Latitude = latitude;
            Longitude = longitude;
        }        
    }
}
