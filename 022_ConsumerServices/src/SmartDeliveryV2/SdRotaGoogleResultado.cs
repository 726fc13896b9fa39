namespace Consumer.Services.SmartDeliveryV2
{
    /// <summary>
    /// A route returned by Google Directions for a delivery group: the visiting order of the
    /// waypoints (when optimization was asked), the encoded polyline and the totals.
    /// </summary>
    public class SdRotaGoogleResultado
    {
        public int[] OrdemWaypoints { get; set; }
        public string Polyline { get; set; }
        public int? DistanciaMetros { get; set; }
        public int? DuracaoSegundos { get; set; }
    }
}
