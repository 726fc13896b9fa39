/*
 * Display form of an order item, adding to ItemBase its codes, product and collaborator names,
 * print, production and delivery state, and timestamps. The new ValorTotal hides the inherited
 * one, so which total a caller reads depends on the static type: through an ItemBase reference it
 * gets the non-nullable base value, not this property.
 */
using System;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class PedidoItemVisaoModel : ItemBase, IItemSalvo
    {
        public bool Ativo { get; set; }
        public int Codigo { get; set; }
        public DateTime? CadastradoEm { get; set; }
        public string CodigoPersonalizado { get; set; }
        public int CodigoProduto { get; set; }
        public DateTime? EntregueEm { get; set; }
        public DateTime? ExcluidoEm { get; set; }
        public bool FichaConsumoImpressa { get; set; }
        public bool? ImpressaoRealizada { get; set; }
        public bool ImpressaoSolicitada { get; set; }
        public bool JuncaoMesaSolicitada { get; set; }
        public string NomeColaborador { get; set; }
        public string NomeProduto { get; set; }
        /// <summary>
        /// A plain string here, unlike the ItemObservacaoModel held by ItemModel.
        /// </summary>
        public string Observacao { get; set; }
        public decimal PrecoCusto { get; set; }
        public DateTime? ProduzidoEm { get; set; }
        public decimal Quantidade { get; set; }
        public decimal? ValorComplemento { get; set; }
        public decimal? ValorFilho { get; set; }
        /// <summary>
        /// The stored total (null while the item is not calculated); ItemBase.ValorTotal holds the
        /// total including the children.
        /// </summary>
        public new decimal? ValorTotal { get; set; }
    }
}
