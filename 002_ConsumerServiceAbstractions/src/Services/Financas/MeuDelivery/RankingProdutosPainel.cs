/*
 * Ranking totals plus TopProdutos, which starts as an empty list so callers can add items without
 * a null check.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Financas.MeuDelivery
{
    public class RankingProdutosPainel
    {
        public Decimal ValorTotalVendido { get; set; }
        public Decimal LucroTotal { get; set; }
        public Decimal MargemMedia { get; set; }

        public List<ProdutoVenda> TopProdutos { get; set; } = new List<ProdutoVenda>();
    }
}
