using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Logistics
{
    /// <summary>
    /// GET with a form-encoded content type. All search fields are optional on the model.
    /// </summary>
    public class GetMerchantDeliveryAreaByCustomerRequest : Request
    {
        public string MerchantId { get; set; }

        public string AreaId { get; set; }
        public int? ExternalId { get; set; }

        /// <summary>
        /// Nullable, so "not specified" stays distinct from false.
        /// </summary>
        public bool? SearchByZipCode { get; set; }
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

        public GetMerchantDeliveryAreaByCustomerRequest(string merchantId, string accessToken)
            : this(accessToken)
        {
            MerchantId = merchantId;
        }

        /// <summary>
        /// MerchantId stays null with this constructor.
        /// </summary>
        public GetMerchantDeliveryAreaByCustomerRequest(string accessToken)
        {
            Method = RequestMethod.GET;
            ContentType = ContentType.FormUrlEncoded;

            AddBearerAuthentication(accessToken);
        }
    }
}
