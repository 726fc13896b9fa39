/*
 * Nullable mirror of ProdutoVenda for data that may lack values. ToProdutoVenda converts it into
 * the non-nullable form.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.MeuDelivery
{
    public class ProdutoVendaRaw
    {
        public Int32? Codigo { get; set; }
        public Int32? CodigoProdutoDetalhe { get; set; }
        public Int32? CodigoCategoria { get; set; }
        public String Nome { get; set; }
        public Decimal? PrecoCusto { get; set; }
        public Decimal? PrecoVenda { get; set; }
        public Decimal? QuantidadeVendida { get; set; }
        public Decimal? LucroBruto { get; set; }
        public Decimal? LucroLiquido { get; set; }
        public Decimal? MargemLucro { get; set; }

        /// <summary>
        /// Each null number maps to 0 and a null Nome to an empty string. Nothing is recomputed, so
        /// LucroBruto, LucroLiquido and MargemLucro pass through as given even if they disagree
        /// with the prices. Example: PrecoVenda 12.5 with PrecoCusto null yields PrecoCusto 0,
        /// PrecoVenda 12.5 and MargemLucro 0.
        /// </summary>
        public ProdutoVenda ToProdutoVenda()
        {
            return new ProdutoVenda
            {
                Codigo = Codigo ?? 0,
                CodigoProdutoDetalhe = CodigoProdutoDetalhe ?? 0,
                CodigoCategoria = CodigoCategoria ?? 0,
                Nome = Nome ?? String.Empty,
                PrecoCusto = PrecoCusto ?? 0,
                PrecoVenda = PrecoVenda ?? 0,
                QuantidadeVendida = QuantidadeVendida ?? 0,
                LucroBruto = LucroBruto ?? 0,
                LucroLiquido = LucroLiquido ?? 0,
                MargemLucro = MargemLucro ?? 0,
            };
        }
    }
}
