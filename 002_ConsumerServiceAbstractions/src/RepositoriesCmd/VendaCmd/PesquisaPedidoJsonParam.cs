/*
 * Search filter: a closing-time upper bound and an optional result cap.
 */
using System;

namespace Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd
{
    public class PesquisaPedidoJsonParam
    {
        public DateTime FechadoAte { get; set; }
        public int? Take { get; set; }
    }
}
