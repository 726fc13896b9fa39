using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Logistics
{
    /// <summary>
    /// GET stores that serve an address. Only City and State are set by the constructor.
    /// </summary>
    public class GetMerchantsByAddressRequest : Request
    {
        public string ZipCode { get; set; }

        /// <summary>
        /// Número do endereço do cliente.
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// Cidade do cliente.
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// Estado do cliente.
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// Latitude do endereço do cliente.
        /// </summary>
        public double? Latitude { get; set; }

        /// <summary>
        /// Longitude do endereço do cliente.
        /// </summary>
        public double? Longitude { get; set; }

        /// <summary>
        /// ZipCode, Number and the coordinates are left null and set afterwards if needed.
        /// </summary>
        public GetMerchantsByAddressRequest(string city, string state, string accessToken)
        {
            Method = RequestMethod.GET;
            ContentType = ContentType.FormUrlEncoded;

            City = city;
            State = state;

            AddBearerAuthentication(accessToken);
        }
    }
}
