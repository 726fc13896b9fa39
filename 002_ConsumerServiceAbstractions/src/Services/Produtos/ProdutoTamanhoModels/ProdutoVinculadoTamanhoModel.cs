/*
 * Product detail linked to a size, with its name, sale price and StatusVenda flag.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoTamanhoModels
{
    public class ProdutoVinculadoTamanhoModel
    {
        public int CodigoProdutoDetalhe { get; set; }
        public string NomeProduto { get; set; }
        public decimal PrecoVenda { get; set; }
        public bool StatusVenda { get; set; }
    }
}
