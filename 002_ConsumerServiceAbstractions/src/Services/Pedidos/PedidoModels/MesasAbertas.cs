/*
 * Describes one open table as listed: the order code, the opening time, a name, numbers, the
 * running total and request flags.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class MesasAbertas
    {
        public int CodigoPedido { get; set; }
        public bool ContaSolicitada { get; set; }
        public DateTime DataAbertura { get; set; }
        public string Nome { get; set; }
        /// <summary>
        /// Numero is an int? and NumeroMesa is a short?; they are two separate nullable numbers,
        /// and either may be null.
        /// </summary>
        public int? Numero { get; set; }
        public short? NumeroMesa { get; set; }
        public bool ProcessandoNovosItens { get; set; }
        public decimal ValorTotal { get; set; }
    }
}
