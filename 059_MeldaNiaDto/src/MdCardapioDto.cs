namespace MeldaNia.Dto
{
    /// <summary>
    /// The establishment's online menu as published on MeldaNia: its address on the platform (or
    /// own domain), contact, location, minimum order and the service modes it offers.
    /// </summary>
    public class MdCardapioDto
    {
        public string Url { get; set; }
        public string UrlDominio { get; set; }
        public string Nome { get; set; }
        public string Telefone { get; set; }
        public decimal ValorPedidoMinimoItens { get; set; }
        public bool MostrarEndereco { get; set; }
        public bool HabilitarConsumirLocal { get; set; }
        public bool HabilitarRetirada { get; set; }
        public bool HabilitarDelivery { get; set; }
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Cidade { get; set; }
        public string UF { get; set; }
        public long Codigo { get; set; }
        public int? MeldaniaVersao { get; set; }
        public bool HabilitarChat { get; set; }
        public bool? HabilitarPagamentoInternet { get; set; }
        public MeioPagamentoOnline? MeioPagamentoOnline { get; set; }
        public int? PaymentHubVersion { get; set; }
        public string OneSignalAppId { get; set; }
        public string OneSignalRestApiKey { get; set; }
        public System.DateTime? DataUltimaPublicacao { get; set; }
        /// <summary>Set when the menu was removed from the platform.</summary>
        public System.DateTime? DataDelete { get; set; }
    }
}
