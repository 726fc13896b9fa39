using System.Collections.Generic;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;

namespace CALVONO.Consumer.Mobile.Models
{
    /// <summary>
    /// Edição de um item lançado: complementos e observações disponíveis e os escolhidos, e a
    /// tela de origem para onde voltar.
    /// </summary>
    public class ItemPedidoViewModels
    {
        public int CodigoItem { get; set; }
        public int? CodigoItemPai { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        public string NomeExtendido { get; set; }
        public int CodigoProdutoTipo { get; set; }
        public int CodigoEtiqueta { get; set; }

        public List<ItemExibicaoInt32> TodasObservacoes { get; set; }
        public int[] SelectedObservacoes { get; set; }
        public string ObservacoesAdicionais { get; set; }

        public List<ProdutoViewModel> TodosComplementos { get; set; }
        public ProdutoViewModel[] SelectedComplementos { get; set; }

        public string Origem { get; set; }
    }
}
