/*
 * Holds order-deletion options: the user, an optional admin code, a list of codes for stock
 * return, a reason and a notification flag; the list is null unless set.
 */
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class ExclusaoPedidoParam
    {
        public int CodigoUsuario { get; set; }
        public int? CodigoUsuarioAdmin { get; set; }
        public List<int> DevolucaoEstoque { get; set; }
        public bool InserirMensagemNotificacao { get; set; }
        public string Motivo { get; set; }
    }
}
