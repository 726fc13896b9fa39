
/*
 * Plain address record with a text field for each part and optional coordinates. Latitude and
 * Longitude are nullable, so an address without coordinates holds null rather than 0,0.
 */
namespace MeldaNia.Provider.Models.Merchants
{
    /// <summary>
    /// Endereço base; MerchantCustomerAddress acrescenta os dados de contato.
    /// </summary>
    public class Address
    {
        public string ZipCode { get; set; }
        public string Street { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }
}
