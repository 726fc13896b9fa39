/*
 * Order closing state: code, nullable closing time and an invoice-issued flag.
 */
using System;

namespace Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd
{
    public class PedidoFechamentoInfo
    {
        public int Codigo { get; set; }
        public DateTime? DataFechamento { get; set; }
        public bool NotaEmitida { get; set; }
    }
}
