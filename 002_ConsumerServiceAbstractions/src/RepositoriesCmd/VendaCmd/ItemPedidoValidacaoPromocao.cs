/*
 * Order-item fields read when checking promotions: codes, an optional promotion code and type, a
 * nullable deletion time, a by-weight flag and a decimal quantity.
 */
using System;

namespace Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd
{
    public class ItemPedidoValidacaoPromocao
    {
        public int Codigo { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        public int? CodigoPromocao { get; set; }
        public DateTime? DataExclusao { get; set; }
        public bool PorKilo { get; set; }
        public decimal Quantidade { get; set; }
        public string TipoPromocao { get; set; }
    }
}
