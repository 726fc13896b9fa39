/*
 * Option of a combo item: the product detail offered and its name, its category, its price within
 * the combo, its quantity and a Selecionado flag.
 */
namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class ComboItemOpcaoModel
    {
        public int CodigoCategoria { get; set; }
        public int CodigoComboItemOpcao { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        public string NomeProdutoDetalhe { get; set; }
        public decimal PrecoNoCombo { get; set; }
        public decimal Quantidade { get; set; }
        public bool Selecionado { get; set; }
    }
}
