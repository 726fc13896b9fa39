/*
 * Records the stage timestamps of one order: opening, preparation start, ready for pickup, out for
 * delivery, delivered and closing. Each one is nullable, so any stage may lack a time. It also
 * carries the courier name, the delivery type, an optional delivery fee code, description and
 * value, and the order total.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.MeuDelivery
{
    public class PedidoTempoEntrega
    {
        public int Codigo { get; set; }
        public string Entregador { get; set; }
        public DateTime? DataAbertura { get; set; }
        public DateTime? PreparoIniciadoEm { get; set; }
        public DateTime? ProntoParaRetiradaEm { get; set; }
        public DateTime? SaiuEntregaEm { get; set; }
        public DateTime? EntregueEm { get; set; }
        public DateTime? DataFechamento { get; set; }
        public int CodigoTipoEntrega { get; set; }
        public int? CodigoTaxaEntrega { get; set; }
        public string DescricaoTaxaEntrega { get; set; }
        public decimal? ValorEntrega { get; set; }
        public decimal? ValorTotal { get; set; }
    }
}
