/*
 * Adds item type and value fields over IItemPreco; ValorItem and ValorTotal carry a Range from
 * zero upward, so negative amounts fail DataAnnotations validation, while ValorComplemento and
 * ValorFilho have none.
 */
using CALVONO.Common;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public interface IItemValor : IItemPreco
    {
        PedidoItemTipos TipoItem { get; set; }

        [Range(0, double.PositiveInfinity)]
        decimal? ValorItem { get; set; }

        decimal? ValorComplemento { get; set; }

        decimal? ValorFilho { get; set; }

        [Range(0, double.PositiveInfinity)]
        decimal? ValorTotal { get; set; }
    }
}
