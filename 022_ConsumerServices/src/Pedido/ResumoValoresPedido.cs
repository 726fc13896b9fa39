using System;
using System.Collections.Generic;

namespace Consumer.Services.Pedido
{
    /// <summary>
    /// Summary of the stored totals of an order, with what was paid and what is left.
    /// </summary>
    public class ResumoValoresPedido
    {
        public decimal ValorItens { get; set; }
        public decimal ValorEntrega { get; set; }
        public decimal ValorServico { get; set; }
        public decimal ValorIva { get; set; }
        public decimal ValorDesconto { get; set; }
        public decimal ValorTotal { get; set; }
        public decimal ValorPago { get; set; }
        public decimal ValorRestantePagar { get; set; }
    }
}
