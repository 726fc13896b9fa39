/*
 * Candidate product detail in a combo selection list, with its names, category, original sale
 * price and a Selecionado flag marking whether it is chosen.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class SelecaoProdutosCombo
    {
        public int CodigoProdutoDetalhe { get; set; }
        public string Nome { get; set; }
        public string NomeExtendido { get; set; }
        public string Categoria { get; set; }
        public decimal PrecoVendaOriginal { get; set; }
        public bool Selecionado { get; set; }
    }
}
