/*
 * Describes an order sold on credit, as listed: codes, opening and closing times, client contact
 * and money totals. ValorEntrega is a plain decimal, 0 when unset, while the other totals are
 * nullable.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PedidoFiadoModel
    {
        public int Codigo { get; set; }
        public int? CodigoContatoFiado { get; set; }
        public DateTime DataAbertura { get; set; }
        public DateTime? DataFechamento { get; set; }
        public string Endereco { get; set; }
        public string FoneCelular { get; set; }
        public string FonePrincipal { get; set; }
        public string Nome { get; set; }
        public int? Numero { get; set; }
        public decimal? TotalDesconto { get; set; }
        public decimal? TotalServico { get; set; }
        public decimal ValorEntrega { get; set; }
        public decimal? ValorTotalItens { get; set; }
    }
}
