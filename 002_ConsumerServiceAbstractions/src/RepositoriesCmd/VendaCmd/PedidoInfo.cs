/*
 * Short order read model: open and bill-requested flags, code and number, opening time, nullable
 * deletion and closing times, a note, an optional Senha and the PedidosTipo enum.
 */
using System;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd
{
    public class PedidoInfo
    {
        public bool Aberto { get; set; }
        public int Codigo { get; set; }
        public bool ContaSolicitada { get; set; }
        public DateTime DataAbertura { get; set; }
        public DateTime? DataExclusao { get; set; }
        public DateTime? DataFechamento { get; set; }
        public int Numero { get; set; }
        public string Observacao { get; set; }
        public int? Senha { get; set; }
        public PedidosTipo TipoEnum { get; set; }
    }
}
