/*
 * Row of a product picker for question options. It holds the product detail with its names,
 * category and sale price, plus the Selecionado and Adicionado flags. It also carries the same
 * quantity limits, step and promo price as OpcaoProdutoDto.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels
{
    public class OpcaoProdutoSelecaoModel
    {
        public int Codigo { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        public string Nome { get; set; }
        public string NomeExtendido { get; set; }
        public string Categoria { get; set; }
        public decimal PrecoVenda { get; set; }
        public bool Selecionado { get; set; }
        public bool Adicionado { get; set; }
        public decimal QtdMin { get; set; }
        public decimal QtdMax { get; set; }
        public decimal MultiploDe { get; set; }
        public decimal? PrecoPromo { get; set; }
    }
}
