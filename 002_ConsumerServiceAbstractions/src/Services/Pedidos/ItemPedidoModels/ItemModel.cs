/*
 * Editable order item with product codes, quantity, prices and print state. Its methods only set
 * or clear fields: the promotion methods change CodigoPromocao and optionally ValorUnitario,
 * LimparValores nulls the calculated values, and Clone returns a shallow copy.
 */
using System.Collections.Generic;
using CALVONO.Common;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class ItemModel : IItemSalvo
    {
        public int Codigo { get; set; }
        public int? CodigoColaborador { get; set; }
        public int? CodigoItemOrigem { get; set; }
        public int? CodigoOpcaoWizardSelecionada { get; set; }
        public int CodigoProduto { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        public int? CodigoPromocao { get; set; }
        public bool? ImpressaoRealizada { get; set; }
        /// <summary>
        /// No initializer, so it starts null, unlike Observacao.
        /// </summary>
        public List<ItemExibicaoInt32> ItensFichaRemocao { get; set; }
        public string NomeProduto { get; set; }
        /// <summary>
        /// Starts as an empty observation, so Lista and Livre can be used at once.
        /// </summary>
        public ItemObservacaoModel Observacao { get; set; } = new ItemObservacaoModel();
        public PedidoOrigens? OrigemEnum { get; set; }
        public decimal PrecoCusto { get; set; }
        public decimal Quantidade { get; set; }
        public PedidoItemTipos TipoItem { get; set; }
        public decimal? ValorComplemento { get; set; }
        public decimal? ValorFilho { get; set; }
        public decimal? ValorItem { get; set; }
        public decimal? ValorTotal { get; set; }
        public decimal? ValorUnitario { get; set; }

        /// <summary>
        /// Marks the item as sold under the given promotion.
        /// </summary>
        public void AplicarPromocao(int codPromocao)
        {
            CodigoPromocao = codPromocao;
        }

        /// <summary>Drops the promotion; with limparValorUnitario the promotional unit price goes too.</summary>
        public void RemoverPromocao(bool limparValorUnitario)
        {
            CodigoPromocao = null;
            if (limparValorUnitario) ValorUnitario = null;
        }

        /// <summary>Clears the calculated values so they are worked out again; the unit price only on request.</summary>
        public void LimparValores(bool limparValorUnitario)
        {
            // Quantidade and PrecoCusto are left untouched; only these value fields are nulled.
            ValorItem = null;
            ValorComplemento = null;
            ValorFilho = null;
            ValorTotal = null;
            if (limparValorUnitario) ValorUnitario = null;
        }

        public void LimparImpressao()
        {
            // Sets false rather than null, so the item reads as not printed instead of unknown.
            ImpressaoRealizada = false;
        }

        public ItemModel Clone()
        {
            // Shallow: Observacao and ItensFichaRemocao are shared with the original, so changing
            // their contents affects both.
            return (ItemModel)MemberwiseClone();
        }
    }
}
