namespace DeliveryIntegration.Service.OpenDelivery.Models
{
    /// <summary>
    /// Endereço de coleta ou de entrega enviado ao parceiro de logística; os nomes em minúsculas
    /// vão ao JSON como estão.
    /// </summary>
    public class Address
    {
        public string country { get; set; }
        public string state { get; set; }
        public string city { get; set; }
        public string district { get; set; }
        public string street { get; set; }
        public string number { get; set; }
        public string postalCode { get; set; }
        public string complement { get; set; }
        public string reference { get; set; }
        public string instructions { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
    }
}
