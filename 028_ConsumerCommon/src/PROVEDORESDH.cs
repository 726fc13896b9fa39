namespace Consumer.Common
{
    /// <summary>
    /// Delivery-hub provider ids as stored with their settings (same values as
    /// DeliveryIntegration.Domain.Enumerators.OrderOriginProvider).
    /// </summary>
    public static class PROVEDORESDH
    {
        public const short MELDANIA = 1;
        public const short DIDI = 9;
        public const short OPENDELIVERY = 10;
        public const short KEETA = 11;
    }
}
