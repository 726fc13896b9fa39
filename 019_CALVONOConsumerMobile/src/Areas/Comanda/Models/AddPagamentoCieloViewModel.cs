namespace CALVONO.Consumer.Mobile.Areas.Comanda.Models
{
    /// <summary>
    /// Retorno de um pagamento feito na Cielo LIO: o valor em centavos, a bandeira e os códigos
    /// da transação devolvidos pela maquininha, com a resposta completa em JSON.
    /// </summary>
    public class AddPagamentoCieloViewModel
    {
        public int CodigoPedido { get; set; }
        public int CodigoFormaPagamento { get; set; }
        public int? CodigoPos { get; set; }

        public long ValorEmCentavos { get; set; }
        public string Bandeira { get; set; }
        public string AuthCode { get; set; }
        public string CieloCode { get; set; }
        public string CieloResponseJson { get; set; }
    }
}
