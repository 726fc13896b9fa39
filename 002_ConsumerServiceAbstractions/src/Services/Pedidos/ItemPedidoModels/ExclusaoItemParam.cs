/*
 * Removal request: user, optional admin, reason, and DevolucaoEstoque, an int list that starts
 * null.
 */
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class ExclusaoItemParam
    {
        public int CodigoUsuario { get; set; }
        public int? CodigoUsuarioAdmin { get; set; }
        public List<int> DevolucaoEstoque { get; set; }
        public string Motivo { get; set; }
    }
}
