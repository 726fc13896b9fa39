namespace Consumer.PaymentHub.Provider.Models
{
    /// <summary>
    /// Pagador informado na criação do pagamento.
    /// </summary>
    public class Customer
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Document { get; set; }
    }
}
