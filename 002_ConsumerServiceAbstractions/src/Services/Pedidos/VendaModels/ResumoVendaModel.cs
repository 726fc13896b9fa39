/*
 * Sale summary that bundles the item structures and payment views with the totals. It also holds a
 * checked item sum, a tag and two flags, one for whether values still need calculating and one for
 * whether the totals diverge. Totais uses the same ValolesVendaModel type as ResumoValoresModel.
 */
using System.Collections.Generic;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;

namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class ResumoVendaModel
    {
        public List<PedidoItemVisaoEstrutura> Itens { get; set; }
        public List<PedidoPagamentoVisaoModel> Pagamentos { get; set; }
        public bool PrecisaCalcular { get; set; }
        public decimal SomaItensConferida { get; set; }
        public string Tag { get; set; }
        public ValolesVendaModel Totais { get; set; }
        public bool TotaisDivergentes { get; set; }
    }
}
