/*
 * Describes one order row in a list: code, dates, client, numbers, note, type and total. Total is
 * a plain decimal, 0 when unset, while DataFechamento, Numero and NumeroMesa are nullable.
 */
using System;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PedidoListDto
    {
        public int Codigo { get; set; }
        public bool ContaSolicitada { get; set; }
        public DateTime DataAbertura { get; set; }
        public DateTime? DataFechamento { get; set; }
        public string NomeCliente { get; set; }
        public int? Numero { get; set; }
        public short? NumeroMesa { get; set; }
        public string Observacao { get; set; }
        public PedidosTipo Tipo { get; set; }
        public decimal Total { get; set; }
    }
}
