/*
 * Save request for one product record, with an optional moment.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels
{
    public class SalvarParam
    {
        public DateTime? Momento { get; set; }
        public ProdutoDto Produto { get; set; }
    }
}
