/*
 * Holds the data shapes the order-item service passes around: item value records, the group and
 * structure trees built from them, parameters for building and copying items, and small result
 * holders for promotion splits, tip calculation, item totals and order deletion. The Clone methods
 * copy a structure down to every item, keeping each entry's sequence flags. Because every item
 * field is a value type or a string, a copy's values can be changed without altering the original.
 */
using System;
using System.Collections.Generic;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;
using Consumer.Common.Misc.Sequences;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;

namespace Consumer.Services.V20.Pedidos
{
    /// <summary>Options for building an item tree from ITENSPEDIDO: the mapper and the parent-quantity rule.</summary>
    internal class CriacaoItemGrupoParam<TItem>
    {
        public bool QuantidadeFilhoDependePai { get; set; }
        public decimal? QuantidadePai { get; set; }
        public bool SomenteFilhosAtivos { get; set; }
        public Func<ITENSPEDIDO, TItem> MapperCallback { get; set; }
    }

    /// <summary>Values of one order item, as recalculated and written back by the value update.</summary>
    public class ItemValorBase : IItemValor
    {
        public int? CodigoOpcaoWizardSelecionada { get; set; }
        public decimal Quantidade { get; set; }
        public PedidoOrigens? OrigemEnum { get; set; }
        public decimal PrecoCusto { get; set; }
        public decimal? ValorUnitario { get; set; }
        public PedidoItemTipos TipoItem { get; set; }
        public decimal? ValorItem { get; set; }
        public decimal? ValorComplemento { get; set; }
        public decimal? ValorFilho { get; set; }
        public decimal? ValorTotal { get; set; }

        /// <summary>
        /// MemberwiseClone copies the fields shallowly but keeps the runtime type. A cloned
        /// ItemValorModel therefore stays an ItemValorModel, and the casts in the Clone methods
        /// below rely on that.
        /// </summary>
        internal ItemValorBase MemberwiseCloneItem() => (ItemValorBase)MemberwiseClone();
    }

    /// <summary>
    /// Adds the row Codigo that IItemSalvo requires. This lets an item be handed to
    /// AtualizarValorItemInternal, which writes its values to the ITENSPEDIDO row with that code.
    /// </summary>
    public class ItemValorModel : ItemValorBase, IItemSalvo
    {
        public int Codigo { get; set; }
        public int? CodigoProdutoDetalhe { get; set; }
        public bool? ImpressaoRealizada { get; set; }
    }

    public class ItemPedidoGrupo : IItemComplemento<ItemValorModel>
    {
        public ItemValorModel Item { get; set; }
        public SequenceList32<ItemValorModel> Complementos { get; set; }

        public ItemPedidoGrupo Clone()
        {
            // A null Item stays null in the copy.
            var copia = new ItemPedidoGrupo { Item = (ItemValorModel)Item?.MemberwiseCloneItem() };
            // A null Complementos stays null in the copy instead of becoming an empty list.
            if (Complementos != null)
                copia.Complementos = new SequenceList32<ItemValorModel>(System.Linq.Enumerable.Select(Complementos, c => new Sequence32<ItemValorModel>((ItemValorModel)c.Content?.MemberwiseCloneItem()) { Sequence = c.Sequence, IsNew = c.IsNew, Removed = c.Removed }));
            return copia;
        }
    }

    public class ItemPedidoEstrutura : IItemEstrutura<ItemPedidoGrupo>
    {
        public ItemPedidoGrupo Principal { get; set; }
        public SequenceList32<ItemPedidoGrupo> Filhos { get; set; }

        public ItemPedidoEstrutura Clone()
        {
            // Principal is cloned through ItemPedidoGrupo.Clone, so its item and complements are
            // copied too.
            var copia = new ItemPedidoEstrutura { Principal = Principal?.Clone() };
            // Child groups are copied one by one with their own sequence flags, and each group's
            // content is cloned in depth.
            if (Filhos != null)
                copia.Filhos = new SequenceList32<ItemPedidoGrupo>(System.Linq.Enumerable.Select(Filhos, f => new Sequence32<ItemPedidoGrupo>(f.Content?.Clone()) { Sequence = f.Sequence, IsNew = f.IsNew, Removed = f.Removed }));
            return copia;
        }
    }

    public class VisaoItemModel : ItemBase
    {
        public string Observacao { get; set; }
    }

    /// <summary>Checks of an item to be copied: the platform it goes to and, for add-ons and group items, its parent.</summary>
    internal class ValidacaoItemCopiaInternaParam
    {
        public PlataformaVendaProdutos Plataforma { get; set; }
        public int? CodigoItemPai { get; set; }
        public int? CodigoProdutoDetalhePai { get; set; }
    }

    /// <summary>A free-item promotion split: the principal at its price and the free units apart.</summary>
    internal class AjustePromocaoItemModel
    {
        public ItemGrupoModel Principal { get; set; }
        public List<ItemGrupoModel> Promocoes { get; set; } = new List<ItemGrupoModel>();
    }

    /// <summary>The service charge split into the normal tip and the excess above the limit.</summary>
    internal class CalculoGorjetaModel
    {
        public decimal? ValorNormal { get; set; }
        public decimal? ValorExcedente { get; set; }
    }

    internal class TotalItens
    {
        public decimal ValorBaseCalculoDesconto { get; set; }
        public decimal ValorBaseCalculoServico { get; set; }
        public decimal ValorTotalIcmsDeson { get; set; }
        public decimal ValorTotalItensGorjeta { get; set; }
        public decimal ValorTotalItensIncuindoGorjeta { get; set; }
        public decimal ValorTotalItensNaoGorjeta { get; set; }
    }

    internal class InfoEdicaoItem
    {
        public int CodigoPedido { get; set; }
        public int? CodigoPagamento { get; set; }
    }

    internal class ExclusaoPedidoSemItemModel
    {
        public bool PossuiItens { get; set; }
        public bool RequerConfirmacaoPagamento { get; set; }
        /// <summary>
        /// Deletion is allowed only when both flags are false. For example, PossuiItens false with
        /// RequerConfirmacaoPagamento true gives false.
        /// </summary>
        public bool PermiteExcluir => !PossuiItens && !RequerConfirmacaoPagamento;
    }
}
