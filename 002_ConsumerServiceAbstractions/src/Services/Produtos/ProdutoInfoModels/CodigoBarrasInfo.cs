/*
 * Barcode data: the product code and EAN as strings, plus a nullable TotalPagarKg amount.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class CodigoBarrasInfo
    {
        public string CodigoProduto { get; set; }
        public string CodigoEAN { get; set; }
        public decimal? TotalPagarKg { get; set; }
    }
}
