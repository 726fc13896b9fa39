using System.Web.Mvc;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Models
{
    /// <summary>
    /// Tela de inclusão de um pagamento no pedido: a forma escolhida, o valor recebido e os dados
    /// do cartão (operadora, POS, autorização e NSU) quando a forma os exige.
    /// </summary>
    public class AddPagamentoViewModel
    {
        public int CodigoPedido { get; set; }
        public int CodigoFormaPagto { get; set; }
        public string DescricaoFormaPagto { get; set; }

        public decimal ValorRecebido { get; set; }
        public decimal ValorRestante { get; set; }
        public decimal ValorTotal { get; set; }
        public int QtdPessoas { get; set; }

        public short? CodigoOperadoraCartao { get; set; }
        public SelectList ListaOperadoraCartao { get; set; }

        public int? CodigoPos { get; set; }
        public SelectList ListaPOS { get; set; }

        public string NumeroAutorizacaoCartao { get; set; }
        public long? NsuTransacao { get; set; }

        /// <summary>A forma escolhida é paga pela maquininha Cielo LIO em que o app roda.</summary>
        public bool IsCieloLio { get; set; }
    }
}
