/*
 * Carries one customer address as a JSON body with a bearer token and keeps the customer id
 * outside that body. The constructor sets JSON content and POST, then stores both values.
 */
using Consumer.Providers.Application.Models;
using System.Text.Json.Serialization;

namespace MeldaNia.Provider.Models.Merchants
{
    /// <summary>
    /// Com AddressId o serviço atualiza (PUT) o endereço; sem ele, cria (POST).
    /// </summary>
    public class AddOrUpdateCustomerAddressRequest : Request
    {
        [JsonIgnore]
        public long CustomerId { get; set; }

        /// <summary>
        /// Read from Address: it is 0 when Address is null, and HasAddressId is then false.
        /// </summary>
        [JsonIgnore]
        public long AddressId => Address?.AddressId ?? 0;

        public MerchantCustomerAddress Address { get; set; }

        public AddOrUpdateCustomerAddressRequest(string accessToken, long customerId, MerchantCustomerAddress address)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;
            AddBearerAuthentication(accessToken);

            CustomerId = customerId;
            Address = address;
        }

        public bool HasAddressId() => AddressId > 0;
    }
}
