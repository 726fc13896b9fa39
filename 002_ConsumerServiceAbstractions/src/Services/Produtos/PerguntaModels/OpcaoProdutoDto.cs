/*
 * Product option of a question: an optional product detail code, the minimum and maximum quantity,
 * the multiple-of step and a nullable promo price.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels
{
    public class OpcaoProdutoDto
    {
        public int? CodigoProdutoDetalhe { get; set; }
        public decimal QtdMin { get; set; }
        public decimal QtdMax { get; set; }
        public decimal MultiploDe { get; set; }
        public decimal? PrecoPromo { get; set; }
    }
}
