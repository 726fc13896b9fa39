using System.Collections.Generic;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;

namespace CALVONO.Consumer.Mobile.Models
{
    /// <summary>
    /// Lançamento de um produto por tamanho: tamanhos, partes (fracionado), complementos e
    /// observações disponíveis e os escolhidos.
    /// </summary>
    public class ItemPedidoTamanhoViewModels
    {
        public int CodigoProduto { get; set; }
        public string NomeProduto { get; set; }
        public int CodigoEtiqueta { get; set; }

        public List<ProdutoTamanhoViewModel> TodosTamanhos { get; set; }
        /// <summary>Código do tamanho escolhido; abaixo de 1 nenhum foi escolhido.</summary>
        public int Tamanho { get; set; }

        public List<ProdutoTamanhoViewModel> TodasPartes { get; set; }
        public int[] SelectedPartes { get; set; }

        public ProdutoViewModel[] SelectedComplementos { get; set; }

        public List<ItemExibicaoInt32> TodasObservacoes { get; set; }
        public int[] SelectedObservacoes { get; set; }
        public string ObservacoesAdicionais { get; set; }
    }
}
