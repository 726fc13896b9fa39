/*
 * Flat row joining a combo item with one of its options. It carries every field of ComboItemModel
 * and ComboItemOpcaoModel together, as SelecionarComboItemInfo returns it for a combo item and
 * product detail code.
 */
namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class ComboItemInfo
    {
        public int CodigoCategoria { get; set; }
        public int CodigoComboItem { get; set; }
        public int CodigoComboItemOpcao { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        public string NomeComboItem { get; set; }
        public string NomeProdutoDetalhe { get; set; }
        public bool Obrigatorio { get; set; }
        public decimal PrecoNoCombo { get; set; }
        public decimal Quantidade { get; set; }
        public string RotuloComboItem { get; set; }
        public bool Selecionado { get; set; }
    }
}
