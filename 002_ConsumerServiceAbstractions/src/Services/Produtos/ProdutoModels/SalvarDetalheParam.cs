/*
 * Save request for one product detail, with an optional moment.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels
{
    public class SalvarDetalheParam
    {
        public DateTime? Momento { get; set; }
        public ProdutoDetalheDto Detalhe { get; set; }
    }
}
