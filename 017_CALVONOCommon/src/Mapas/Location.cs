namespace CALVONO.Common.Mapas
{
    /// <summary>
    /// A point on the map (latitude, longitude), in the lower-case shape the map scripts read.
    /// </summary>
    public class Location
    {
        public Location() { }

        public Location(double lat, double lng)
        {
            this.lat = lat;
            this.lng = lng;
        }

        public double lat { get; set; }
        public double lng { get; set; }
    }
}
