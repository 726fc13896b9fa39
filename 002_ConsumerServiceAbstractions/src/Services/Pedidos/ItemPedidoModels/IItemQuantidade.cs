/*
 * Holds a decimal quantity, range-checked from 1 to int.MaxValue by DataAnnotations validators,
 * and a nullable order origin.
 */
using CALVONO.Common;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public interface IItemQuantidade
    {
        [Range(1, int.MaxValue)]
        decimal Quantidade { get; set; }

        PedidoOrigens? OrigemEnum { get; set; }
    }
}
