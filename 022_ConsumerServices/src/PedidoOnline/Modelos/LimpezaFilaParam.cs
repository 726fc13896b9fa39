/*
 * Parameters for clearing the online-order queues, with an observation text and separate lists for
 * regular and scheduled orders.
 */
using Consumer.ServiceAbstractions.Services.All;
using System.Collections.Generic;

namespace Consumer.Services.PedidoOnline.Modelos
{
    public class LimpezaFilaParam : BaseParam
    {
        public string Observacao { get; set; }
        public List<PedidoOnlineViewModel> Fila { get; set; }
        public List<PedidoOnlineViewModel> FilaAgendados { get; set; }

        public LimpezaFilaParam() { }
    }
}
