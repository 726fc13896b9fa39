namespace Consumer.Services.Contato
{
    /// <summary>
    /// A contact's address as the legacy services read it: the postcode and street number that
    /// locate its delivery fee, and the fee the address is mapped to.
    /// </summary>
    public class Endereco
    {
        public int Codigo { get; set; }
        public string Cep { get; set; }
        public string Numero { get; set; }
        public int? CodigoTaxaEntrega { get; set; }
    }
}
