/*
 * Builds one chat message from a ResumoImpressao: an optional bold order header, each item tree,
 * an address block, delivery and payment lines, the money breakdown and a closing note. Formatar
 * drives the layout and calls FormatarItem recursively for each item, Juntar to collapse address
 * parts and Valor for every amount, all with the shared pt-BR culture. Any exception, including
 * the one for a null summary, comes back inside the response instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Consumer.Common.Formatting;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;

namespace Consumer.Services.Utils.Formatadores
{
    /// <summary>
    /// Writes an order summary as chat text (WhatsApp markup): items with their parts and
    /// complements, address, payment and totals.
    /// </summary>
    public class FormatadorWhatsApp
    {
        /// <summary>
        /// Shared by Valor and the quantity format, so amounts use a comma decimal and the real
        /// sign; 12.5 prints as R$ 12,50.
        /// </summary>
        private static readonly CultureInfo Cultura = new CultureInfo("pt-BR");
        private readonly WhatsAppFormatting formatting = new WhatsAppFormatting();

        public SingleResponse<string> Formatar(ResumoImpressao resumo)
        {
            try
            {
                if (resumo == null)
                    throw new ArgumentNullException(nameof(resumo));

                var sb = new StringBuilder();
                var pedido = resumo.Pedido;

                if (pedido != null)
                    sb.AppendLine(formatting.ToBold($"Pedido {pedido.Codigo}")).AppendLine();

                // A null item list is treated as empty, and each top-level item starts at level 0.
                foreach (var item in resumo.Itens ?? new List<ResumoItemPai>())
                    FormatarItem(sb, item, 0);

                var end = resumo.Endereco;
                // The whole address block is skipped when the street is blank, even if the other
                // fields are filled.
                if (end != null && !string.IsNullOrWhiteSpace(end.Logradouro))
                {
                    sb.AppendLine().AppendLine(formatting.ToBold("Endereço"));
                    sb.AppendLine(Juntar(", ", end.Logradouro, end.Numero, end.Complemento));
                    // Juntar nests here: a city with a blank UF gives just the city, and when both
                    // are blank the empty result is dropped by the outer call, so no stray " - "
                    // appears.
                    sb.AppendLine(Juntar(" - ", end.Bairro, Juntar("/", end.Cidade, end.UF), end.Cep));
                    if (!string.IsNullOrWhiteSpace(end.Referencia))
                        sb.AppendLine(formatting.ToItalic(end.Referencia));
                }

                if (pedido != null)
                {
                    sb.AppendLine();
                    if (!string.IsNullOrWhiteSpace(pedido.TipoEntrega))
                        sb.AppendLine($"{formatting.ToBold("Entrega:")} {pedido.TipoEntrega}");
                    if (!string.IsNullOrWhiteSpace(pedido.FormaPagamento))
                        sb.AppendLine($"{formatting.ToBold("Pagamento:")} {pedido.FormaPagamento}");

                    // The item and final totals always print; the optional charges print only when
                    // non-zero, and both discounts get a leading minus, so 5 shows as -R$ 5,00.
                    sb.AppendLine($"Itens: {Valor(pedido.ValorItens)}");
                    if (pedido.ValorEntrega != 0) sb.AppendLine($"Entrega: {Valor(pedido.ValorEntrega)}");
                    if (pedido.ValorServico != 0) sb.AppendLine($"Serviço: {Valor(pedido.ValorServico)}");
                    if (pedido.ValorIva != 0) sb.AppendLine($"IVA: {Valor(pedido.ValorIva)}");
                    if (pedido.ValorDesconto != 0) sb.AppendLine($"Desconto: -{Valor(pedido.ValorDesconto)}");
                    if (pedido.ValorDescontoIcmsDeson != 0) sb.AppendLine($"Desconto ICMS: -{Valor(pedido.ValorDescontoIcmsDeson)}");
                    sb.AppendLine(formatting.ToBold($"Total: {Valor(pedido.ValorTotal)}"));

                    if (!string.IsNullOrWhiteSpace(pedido.Observacao))
                        sb.AppendLine().AppendLine(formatting.ToItalic(pedido.Observacao));
                }

                // TrimEnd drops the line break left by the last AppendLine.
                return new SingleResponse<string>(sb.ToString().TrimEnd());
            }
            catch (Exception ex)
            {
                return new SingleResponse<string>(ex);
            }
        }

        /// <summary>
        /// Level 0 prints the name in bold with no dash; deeper levels add two spaces per level and
        /// a dash, as in "  - 1x Name". Children print before complements, both one level down, and
        /// the item's note follows at its own indent plus two spaces.
        /// </summary>
        private void FormatarItem(StringBuilder sb, ResumoItemPai item, int nivel)
        {
            var recuo = new string(' ', nivel * 2);
            // At most three decimals, with trailing zeros removed: 2 gives "2", 1.5 gives "1,5",
            // 0.3333 gives "0,333".
            var qtd = item.Quantidade.ToString("0.###", Cultura);
            sb.AppendLine(nivel == 0 ? $"{qtd}x {formatting.ToBold(item.Nome)}" : $"{recuo}- {qtd}x {item.Nome}");

            foreach (var filho in item.Filhos ?? new List<ResumoItemPai>())
                FormatarItem(sb, filho, nivel + 1);
            foreach (var complemento in item.Complementos ?? new List<ResumoItemPai>())
                FormatarItem(sb, complemento, nivel + 1);

            if (!string.IsNullOrWhiteSpace(item.Observacao))
                sb.AppendLine($"{recuo}  {formatting.ToItalic(item.Observacao)}");
        }

        private static string Valor(decimal valor) => valor.ToString("C", Cultura);

        /// <summary>
        /// Blank or null parts are skipped and the rest are trimmed before joining; with no usable
        /// part the result is an empty string.
        /// </summary>
        private static string Juntar(string separador, params string[] partes)
        {
            var lista = new List<string>();
            foreach (var p in partes)
                if (!string.IsNullOrWhiteSpace(p)) lista.Add(p.Trim());
            return string.Join(separador, lista);
        }
    }
}
