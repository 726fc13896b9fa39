using System.Collections.Generic;

namespace CALVONO.Consumer.Mobile.Models
{
    /// <summary>
    /// Montagem de um combo: o produto e, para cada item do combo, as opções e a escolhida.
    /// </summary>
    public class AddComboViewModel
    {
        public int CodigoProdutoDetalhe { get; set; }
        public int CodigoProduto { get; set; }
        public string NomeProdutoExtendido { get; set; }
        public int CodigoEtiqueta { get; set; }
        public List<ComboItemViewModel> ComboItens { get; set; }
    }

    public class ComboItemViewModel
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public bool Obrigatorio { get; set; }
        public List<ComboItemOpcaoSelecionada> TodasOpcoes { get; set; }
        public ComboItemOpcaoSelecionada OpcaoSelecionada { get; set; }
    }

    public class ComboItemOpcaoSelecionada
    {
        public ProdutoViewModel Produto { get; set; }
    }
}
