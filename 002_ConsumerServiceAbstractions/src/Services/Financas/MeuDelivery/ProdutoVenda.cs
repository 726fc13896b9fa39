/*
 * Sales row with non-nullable codes and decimals, filled by ProdutoVendaRaw.ToProdutoVenda, where
 * missing values become 0. QuantidadeVendida is a decimal, so fractional quantities fit.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.MeuDelivery
{
    public class ProdutoVenda
    {
        public Int32 Codigo { get; set; }
        public Int32 CodigoProdutoDetalhe { get; set; }
        public Int32 CodigoCategoria { get; set; }
        public String Nome { get; set; }
        public Decimal PrecoCusto { get; set; }
        public Decimal PrecoVenda { get; set; }
        public Decimal QuantidadeVendida { get; set; }
        public Decimal LucroBruto { get; set; }
        public Decimal LucroLiquido { get; set; }
        public Decimal MargemLucro { get; set; }
    }
}
