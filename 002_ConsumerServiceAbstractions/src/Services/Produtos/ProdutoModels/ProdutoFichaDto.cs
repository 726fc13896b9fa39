/*
 * Product sheet line: a product detail with a nullable quantity and a nullable promotional price.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels
{
    public class ProdutoFichaDto
    {
        public int Codigo { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        public decimal? Quantidade { get; set; }
        public decimal? PrecoPromocional { get; set; }
    }
}
