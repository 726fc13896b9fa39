/*
 * Holds a delivery address as settable properties: contact details, street and region fields as
 * strings, an IsMain flag, and two optional coordinate pairs. Nothing here chooses between
 * Latitude/Longitude and ManualLatitude/ManualLongitude, and each of the four may be null
 * independently.
 */
namespace MeldaNia.Provider.Models.Sales
{
    public class DeliveryAddress
    {
        public long Id { get; set; }
        public string ContactName { get; set; }
        public string Phone { get; set; }
        public string Notes { get; set; }
        public bool IsMain { get; set; }
        public string ZipCode { get; set; }
        public string Street { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string Reference { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public double? ManualLatitude { get; set; }
        public double? ManualLongitude { get; set; }
    }
}
