/*
 * Describes one past order in a client's history. Status and Tipo arrive as text, not enums, and
 * every money value is a plain decimal that reads 0 when unset.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PedidoHistoricoClienteModel
    {
        public int Codigo { get; set; }
        public DateTime DataAbertura { get; set; }
        public DateTime? DataFechamento { get; set; }
        public string NomeCliente { get; set; }
        public string NomeColaborador { get; set; }
        /// <summary>
        /// Nota is the only nullable number here, and it is null when unset.
        /// </summary>
        public int? Nota { get; set; }
        public int Numero { get; set; }
        public string Status { get; set; }
        public string Telefone { get; set; }
        public string Tipo { get; set; }
        public decimal TotalDesconto { get; set; }
        public decimal TotalPagar { get; set; }
        public decimal TotalServico { get; set; }
        public decimal ValorEntrega { get; set; }
        public decimal ValorTotalItens { get; set; }
    }
}
