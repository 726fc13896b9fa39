/*
 * Shapes for the collaborator reports: an order-level service history row with subtotal,
 * commission and status, and a per-collaborator ranking row with the service count and totals.
 * Both only hold values and have no behaviour.
 */
using CALVONO.Consumer.Data.Entities;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.CustomQueries.Colaboradores.Models
{
    public class HistoricoDeAtendimento
    {        
        public int CodigoPedido { get; set; }
        public DateTime DataAbertura { get; set; }        
        /// <summary>
        /// Nullable, so a history row can exist with no collaborator code.
        /// </summary>
        public int? CodigoColaborador { get; set; }
        public string NomeColaborador { get; set; }
        public string Numero { get; set; }
        public string Tipo { get; set; }
        public decimal Subtotal { get; set; }
        public decimal ComissaoColaborador { get; set; }
        public decimal Comissao { get; set; }
        public string Status { get; set; }
    }

    public class RankingColaboradores
    {
        /// <summary>
        /// Nullable, so a ranking row can carry no collaborator code.
        /// </summary>
        public int? CodigoColaborador { get; set; }
        public string NomeColaborador { get; set; }
        public int Atendimentos { get; set; }
        public decimal Subtotal { get; set; }
        public decimal TicketMedio { get; set; }
        public decimal ComissaoColaborador { get; set; }
        public decimal Comissao { get; set; }
    }
}
