/*
 * Combo item header: its code, name and label, and whether it is mandatory.
 */
namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class ComboItemModel
    {
        public int CodigoComboItem { get; set; }
        public string NomeComboItem { get; set; }
        public bool Obrigatorio { get; set; }
        public string RotuloComboItem { get; set; }
    }
}
