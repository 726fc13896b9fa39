namespace DeliveryIntegration.Service.OrderIntegrationHub.Models.Events
{
    public class GetEventsParam
    {
        public short ProviderID { get; set; }
        public string MerchantID { get; set; }
    }

    public class ConfirmEventParam
    {
        public short ProviderID { get; set; }
        public string MerchantID { get; set; }
        /// <summary>
        /// The event to confirm, together with the provider and merchant it was read for.
        /// </summary>
        public string EventID { get; set; }
    }
}
