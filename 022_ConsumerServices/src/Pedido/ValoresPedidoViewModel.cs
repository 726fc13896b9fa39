using System;
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Pedido
{
    /// <summary>
    /// Values of an order as shown to the user, with the share per person.
    /// </summary>
    public class ValoresPedidoViewModel
    {
        public decimal ValorTotalItens { get; set; }
        public decimal ValorTotalServico { get; set; }
        public decimal ValorEntrega { get; set; }
        public decimal ValorIva { get; set; }
        public decimal ValorDesconto { get; set; }
        public decimal ValorDescontoIcmsDeson { get; set; }
        public decimal ValorTotalPagar { get; set; }
        public decimal ValorTotalPago { get; set; }
        public decimal ValorRestantePagar { get; set; }
        public decimal ValorPorPessoa { get; set; }
        public PEDIDOS PedidoEntity { get; set; }
    }
}
