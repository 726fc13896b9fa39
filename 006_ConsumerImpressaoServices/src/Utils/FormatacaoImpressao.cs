using System.Globalization;
using System.Linq;
using Consumer.Common.Idiomas.Extensions;
using Consumer.ServiceAbstractions.Services.Resumos.CupomModels.Commom;

namespace Consumer.Impressao.Services.Utils
{
    /// <summary>
    /// Turns order items and add-ons into the texts of a receipt line.
    /// </summary>
    public static class FormatacaoImpressao
    {
        /// <param name="pai">The parent item of a child item; null for top-level items.</param>
        public static ItemFormatado FormatarItem(FormatacaoItemParam param, ImpressaoPedidoItem item, ImpressaoPedidoItem pai)
        {
            var nome = item.Descricao ?? string.Empty;
            if (param.ExibeObservacoes && !string.IsNullOrWhiteSpace(item.Observacao))
                nome += $" ({item.Observacao.Trim()})";

            var total = item.ValorTotal;
            // Summarised totals carry the add-ons' values, whether the add-ons are printed or not.
            if (param.ResumirTotal)
                total += item.Complementos?.Sum(c => c.ValorTotal) ?? 0;

            return new ItemFormatado
            {
                Quantidade = FormatarQuantidade(item.Quantidade),
                Nome = nome,
                ValorUnitario = item.ValorUnitario.ToStringLocal(),
                ValorTotal = total.ToStringLocal()
            };
        }

        /// <summary>
        /// Null for an add-on without quantity, which is not printed. With summarised totals the add-on
        /// shows no values, as they stand in its item's total.
        /// </summary>
        public static ItemFormatado FormatarComplemento(FormatacaoItemParam param, ImpressaoPedidoComplemento complemento, ImpressaoPedidoItem item, ImpressaoPedidoItem pai)
        {
            if (complemento == null || complemento.Quantidade <= 0)
                return null;

            return new ItemFormatado
            {
                Quantidade = FormatarQuantidade(complemento.Quantidade),
                Nome = complemento.Descricao ?? string.Empty,
                ValorUnitario = param.ResumirTotal ? string.Empty : complemento.ValorUnitario.ToStringLocal(),
                ValorTotal = param.ResumirTotal ? string.Empty : complemento.ValorTotal.ToStringLocal()
            };
        }

        /// <summary>Whole quantities without decimals ("2 "), fractions with up to three ("0,5 ").</summary>
        private static string FormatarQuantidade(decimal quantidade)
        {
            return quantidade.ToString("0.###", CultureInfo.CurrentCulture) + " ";
        }
    }
}
