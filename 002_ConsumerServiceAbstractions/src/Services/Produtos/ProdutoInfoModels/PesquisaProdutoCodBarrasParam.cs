/*
 * Product search input that wraps one CodigoBarrasInfo.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class PesquisaProdutoCodBarrasParam
    {
        public CodigoBarrasInfo Info { get; set; }
    }
}
