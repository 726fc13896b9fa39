/*
 * Input for creating a group; it wraps a single CriarItemParam.
 */
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class CriarGrupoParam
    {
        public CriarItemParam CriarItem { get; set; }
    }
}
