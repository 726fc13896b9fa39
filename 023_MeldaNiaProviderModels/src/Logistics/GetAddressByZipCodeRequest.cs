/*
 * GET request that carries a customer ZIP code and uses JSON content type.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Logistics
{
    public class GetAddressByZipCodeRequest : Request
    {   
        /// <summary>
        /// CEP do cliente.
        /// </summary>
        public string ZipCode { get; set; }

        /// <summary>
        /// Runs the ZIP-only constructor first and then adds the bearer header. The ZIP-only form
        /// sends no authentication.
        /// </summary>
        public GetAddressByZipCodeRequest(string zipCode, string accessToken)
            : this(zipCode)
        {
            AddBearerAuthentication(accessToken);
        }

        public GetAddressByZipCodeRequest(string zipCode)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.GET;

            ZipCode = zipCode;
        }
    }
}
