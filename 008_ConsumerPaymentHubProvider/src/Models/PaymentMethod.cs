namespace Consumer.PaymentHub.Provider.Models
{
    /// <summary>
    /// Método de pagamento do usuário; os campos são os filtros de UserPaymentMethodsRequest.
    /// </summary>
    public class PaymentMethod
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Provider { get; set; }
        public string Type { get; set; }
        public string Acquirer { get; set; }
        public string Brand { get; set; }
        public bool Enabled { get; set; }
    }
}
