/*
 * Outcome of comparing an item before and after an edit: one flag per kind of change, an overall
 * HouveAlteracao flag, the new item code when one was created, and the edited items. Nothing here
 * keeps HouveAlteracao consistent with the other flags.
 */
using System.Collections.Generic;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class ComparacaoResult
    {
        public bool AlterouCodigoProdutoDetalhe { get; set; }
        public bool AlterouComplementos { get; set; }
        public bool AlterouItemFracionado { get; set; }
        public bool AlterouObservacao { get; set; }
        public bool AlterouQuantidade { get; set; }
        public int? CodigoNovoItemPosEdicao { get; set; }
        public bool HouveAlteracao { get; set; }
        public bool ItemPersonalizadoOuFracionado { get; set; }
        /// <summary>
        /// Has no initializer, so it is null until a caller assigns a list.
        /// </summary>
        public List<ItemPedidoEditado> ItensEditados { get; set; }
    }
}
