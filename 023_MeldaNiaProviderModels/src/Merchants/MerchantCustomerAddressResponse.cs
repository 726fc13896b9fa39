/*
 * Returns one saved customer address as flat fields: a numeric AddressId, a contact name, an
 * IsMain flag, the address parts with a Reference note, and nullable coordinates. Unlike Address,
 * it has no Country field.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Merchants
{
    public class MerchantCustomerAddressResponse : Response
    {
        public long AddressId { get; set; }
        public string ContactName { get; set; }
        public bool IsMain { get; set; }
        public string ZipCode { get; set; }
        public string Street { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string Reference { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }
}
