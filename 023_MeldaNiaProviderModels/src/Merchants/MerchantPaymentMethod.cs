using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Merchants
{
    public class MerchantPaymentMethod
    {
        public string Id { get; set; }
        public int ExternalId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// Mesma forma da configuração de Pix: o provedor e os métodos aceitos.
    /// </summary>
    public class MerchantCreditCardPaymentOnlineConfiguration
    {
        public string Provider { get; set; }
        public IList<MerchantPaymentMethod> PaymentMethods { get; set; }
    }
}
