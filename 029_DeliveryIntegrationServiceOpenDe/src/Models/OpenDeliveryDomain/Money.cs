namespace DeliveryIntegration.Service.OpenDelivery.Models.OpenDeliveryDomain
{
    /// <summary>Valor com moeda (BRL por padrão).</summary>
    public class Money
    {
        public decimal Value { get; set; }
        public string Currency { get; set; } = "BRL";
    }
}
