/*
 * Holds everything a printed order summary needs: client, address, item tree and order totals;
 * each part is null unless set.
 */
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class ResumoImpressao
    {
        public ResumoCliente Cliente { get; set; }
        public ResumoEndereco Endereco { get; set; }
        public List<ResumoItemPai> Itens { get; set; }
        public ResumoPedido Pedido { get; set; }
    }
}
