using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Logistics
{
    /// <summary>
    /// Same address fields as the single-store lookup, but for a list of stores.
    /// </summary>
    public class GetDeliveryAreasByMerchantsRequest : Request
    {
        public List<string> MerchantIds { get; set; }

        /// <summary>
        /// Not nullable here, unlike the single-store request, so it always sends true or false.
        /// </summary>
        public bool SearchByZipCode { get; set; }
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

        public GetDeliveryAreasByMerchantsRequest(List<string> merchantIds, string accessToken)
            : this(accessToken)
        {
            MerchantIds = merchantIds;
        }

        /// <summary>
        /// MerchantIds stays null with this constructor.
        /// </summary>
        public GetDeliveryAreasByMerchantsRequest(string accessToken)
        {
            Method = RequestMethod.GET;
            ContentType = ContentType.FormUrlEncoded;

            AddBearerAuthentication(accessToken);
        }
    }
}
