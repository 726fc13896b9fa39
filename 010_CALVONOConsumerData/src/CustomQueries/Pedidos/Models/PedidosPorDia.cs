/*
 * Number of orders and their total value for one date.
 */
using System;

namespace CALVONO.Consumer.Data.CustomQueries.Pedidos.Models
{
    public class PedidosPorDia
    {
        public DateTime Data { get; set; }
        public int Qtd { get; set; }
        public decimal Valor { get; set; }
    }
}
