/*
 * Holds the sales platform used when validating a copied item; when unset, it holds the enum's
 * zero value.
 */
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class ValidacaoItemCopiaParam
    {
        public PlataformaVendaProdutos Plataforma { get; set; }
    }
}
