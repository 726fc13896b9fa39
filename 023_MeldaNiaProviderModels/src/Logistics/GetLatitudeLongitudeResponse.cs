/*
 * Models a geocoding reply as nested objects: each GeocodeResult holds address components, a
 * formatted address, a place id, type tags and a Geometry whose Location gives the coordinates as
 * doubles. The property names are lowercase snake case, so a deserializer that matches member
 * names binds them to the reply's keys as written.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Logistics
{
    /// <summary>
    /// Resultado da geocodificação, com os nomes das chaves em snake case como AddressComponent e
    /// Bounds.
    /// </summary>
    public class GetLatitudeLongitudeResponse : Response
    {
        public List<GeocodeResult> results { get; set; }
        /// <summary>
        /// status is a plain string, so any value the reply sends is kept as is, without mapping to
        /// an enum.
        /// </summary>
        public string status { get; set; }
    }

    public class GeocodeResult
    {
        public List<AddressComponent> address_components { get; set; }
        public string formatted_address { get; set; }
        public Geometry geometry { get; set; }
        public string place_id { get; set; }
        public List<string> types { get; set; }
    }

    public class Geometry
    {
        public Location location { get; set; }
        public string location_type { get; set; }
        public Bounds bounds { get; set; }
        public Bounds viewport { get; set; }
    }

    public class Location
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }
}
