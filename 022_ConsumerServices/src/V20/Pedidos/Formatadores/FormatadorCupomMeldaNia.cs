/*
 * Turns an MdPedidoDto, or the JSON stored for it, into one StringBuilder of receipt lines by
 * appending five sections in a fixed order: header with customer and address, items, totals,
 * payments and observations. Column widths and line wrapping come from the FormatadorCupom base
 * members (ItemTamanho*, TotalTamanho*, TamanhoLinha, QuebrarLinha), so item and total lines share
 * one layout. Items are written recursively so that complements follow their parent item. Null
 * item and payment lists are treated as empty, and null optional values either leave their line
 * out or print an empty value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CALVONO.Common;
using Consumer.Resources.App.Forms;
using MeldaNia.Dto;

namespace Consumer.Services.V20.Pedidos.Formatadores
{
    /// <summary>
    /// Formats a MeldaNia order as receipt text, in the layout of the DeliveryHub receipt:
    /// header, customer and address, items, totals, payments and observations.
    /// </summary>
    public class FormatadorCupomMeldaNia : FormatadorCupom
    {
        public FormatadorCupomMeldaNia() : base(44)
        {
        }

        /// <summary>Reads the order from the JSON stored for it and formats it.</summary>
        public StringBuilder FormatarPedido(string pedidoJson)
            => FormatarPedido(Newtonsoft.Json.JsonConvert.DeserializeObject<MdPedidoDto>(pedidoJson));

        /// <summary>
        /// p must not be null, since the header reads its members directly; the sections share sb,
        /// so the order of these calls is the order of the sections on the receipt.
        /// </summary>
        public StringBuilder FormatarPedido(MdPedidoDto p)
        {
            var sb = new StringBuilder();
            FormatarCabecalho(sb, p);
            FormatarItens(sb, p);
            FormatarTotais(sb, p);
            FormatarPagamentos(sb, p);
            FormatarObservacoes(sb, p);
            return sb;
        }

        void FormatarCabecalho(StringBuilder sb, MdPedidoDto p)
        {
            sb.AppendLine(FormatadorCupomIFoodRes.Restaurante + " " + clsParametros.NomeEstabelecimento);
            // The date falls back to DataInsert when DataEfetuado is null.
            sb.AppendLine(FormatadorCupomIFoodRes.Pedido + " " + p.ShortId + " (" + p.Codigo + ")  " + FormatadorCupomIFoodRes.Data + " " + (p.DataEfetuado ?? p.DataInsert));
            sb.AppendLine();

            // A schedule wins over the expected delivery time; only one of them is printed.
            if (p.DataHoraAgendado != null)
                sb.AppendLine(FormatadorCupomIFoodRes.EntregaAgendada + " " + p.DataHoraAgendado);
            else if (p.DataEntregaPrevista != null)
                sb.AppendLine(FormatadorCupomIFoodRes.PrevisaoEntrega + " " + p.DataEntregaPrevista);

            sb.AppendLine();
            sb.AppendLine(FormatadorCupomIFoodRes.DadosCliente);
            // A missing customer still prints both labels with empty values, because the reads are
            // null-conditional.
            sb.AppendLine(FormatadorCupomIFoodRes.CliNome + " " + p.MdClienteDto?.Nome);
            sb.AppendLine(FormatadorCupomIFoodRes.CliTelefone + " " + p.MdClienteDto?.Telefone01);
            sb.AppendLine();

            // Orders without a delivery address (pickup) print no address block.
            var e = p.MdEnderecoEntregaDto;
            if (e != null)
            {
                sb.AppendLine(FormatadorCupomIFoodRes.CliEndereco + " " + e.EndLogradouro + " " + e.EndNumero);
                sb.AppendLine(FormatadorCupomIFoodRes.CliBairro + " " + e.EndBairro);
                sb.AppendLine(FormatadorCupomIFoodRes.CliComplemento + " " + e.EndComplemento);
                sb.AppendLine(FormatadorCupomIFoodRes.CliRef + " " + e.EndReferencia);
                sb.AppendLine(FormatadorCupomIFoodRes.CliCidade + " " + e.EndCidade + "-" + e.EndEstado);
                sb.AppendLine(FormatadorCupomIFoodRes.CliCep + " " + e.EndCep);
            }
        }

        void FormatarItens(StringBuilder sb, MdPedidoDto p)
        {
            sb.AppendLine();
            sb.AppendLine(FormatadorCupomIFoodRes.ItensPedido);
            // Header row of the item columns; the price label is written after the padding so that
            // it sits at the right end, like the right-aligned prices from AdicionarLinha.
            sb.AppendLine(FormatadorCupomIFoodRes.ItQtd + new string(' ', ItemTamanhoQuantidade - 3)
                + FormatadorCupomIFoodRes.ItDescricao + new string(' ', ItemTamanhoDescricao - 4)
                + new string(' ', ItemTamanhoPreco - 5) + FormatadorCupomIFoodRes.ItPreco);
            sb.AppendLine();

            // Only items with no CodigoPai start the list; complements are reached through their
            // parent in AdicionarItens, so they are not printed as top-level lines.
            var itens = p.MdItensDto ?? new List<MdPedidoItemDto>();
            AdicionarItens(sb, itens, itens.Where(i => i.CodigoPai == null), false);
        }

        /// <summary>
        /// Complements come nested or flat (pointing to their item by CodigoPai); they are indented
        /// and carry their quantity in the description when it is not 1.
        /// </summary>
        void AdicionarItens(StringBuilder sb, List<MdPedidoItemDto> todos, IEnumerable<MdPedidoItemDto> itens, bool subItens)
        {
            foreach (var item in itens)
            {
                // The line price is unit value times quantity: 2 × 12.50 prints 25.00. Complement
                // lines leave the quantity column empty and put the quantity in the description
                // instead, so 1.5 gives "  1.5 Name" while 1 gives "  Name".
                decimal preco = item.ValorUnitario * item.Quantidade;
                if (!subItens)
                    AdicionarLinha(sb, Helper.ToInt32OrNull(item.Quantidade), item.NomeProduto, preco);
                else
                    AdicionarLinha(sb, null, item.Quantidade != 1 ? $"  {item.Quantidade:0.###} {item.NomeProduto}" : $"  {item.NomeProduto}", preco);

                if (!string.IsNullOrEmpty(item.Observacoes))
                    AdicionarLinha(sb, null, FormatadorCupomIFoodRes.Obs + item.Observacoes, null);

                // The nested list wins when it has entries; otherwise complements are found in the
                // flat list by CodigoPai. Every level is called with subItens true, so deeper
                // complements get the same two-space indent, not a deeper one.
                var filhos = item.MdItensFilhosDto?.Count > 0 ? item.MdItensFilhosDto : todos.Where(i => i.CodigoPai == item.Codigo).ToList();
                AdicionarItens(sb, todos, filhos, true);
            }
        }

        void AdicionarLinha(StringBuilder sb, int? qtd, string descricao, decimal? preco)
        {
            // A null or non-positive quantity or price prints an empty column, so observation
            // lines and free complements show no price.
            string sqtd = qtd > 0 ? qtd.Value.ToString() : "";
            string spreco = preco > 0 ? Consumer.Resources.FormatoRes.MoedaSimbolo + preco.Value.ToString("N2") : "";
            string[] linhas = QuebrarLinha(descricao ?? "", ItemTamanhoDescricao);

            // Only the first line of a wrapped description carries the quantity and price.
            for (int i = 0; i < linhas.Length; i++)
            {
                if (i > 0)
                {
                    sqtd = "";
                    spreco = "";
                }
                // Quantity and description are left-aligned in their columns, and the price is
                // right-aligned in the last one.
                sb.AppendLine(sqtd.PadRight(ItemTamanhoQuantidade) + linhas[i].PadRight(ItemTamanhoDescricao) + spreco.PadLeft(ItemTamanhoPreco));
            }
        }

        void FormatarTotais(StringBuilder sb, MdPedidoDto p)
        {
            // Totals are indented by TotalTamanhoVazia spaces, and the separator dashes fill the
            // rest of TamanhoLinha.
            string tvazio = new string(' ', TotalTamanhoVazia);
            sb.AppendLine();
            sb.AppendLine();

            // Discounts print as negative values; lines without a value are left out.
            AdicionarTotal(sb, tvazio, FormatadorCupomIFoodRes.ToSubtotal, p.ValorItens);
            AdicionarTotal(sb, tvazio, FormatadorCupomIFoodRes.ToTaxaEntrega, p.ValorEntrega);
            if (p.ValorDescontoEntrega > 0)
                AdicionarTotal(sb, tvazio, "Desconto Tx.Entrega:", -p.ValorDescontoEntrega.Value);
            if (p.ValorCupom > 0)
                AdicionarTotal(sb, tvazio, "Cupom:", -p.ValorCupom.Value);
            if (p.ValorCashback > 0)
                AdicionarTotal(sb, tvazio, "Cashback:", -p.ValorCashback.Value);

            sb.AppendLine(tvazio + new string('-', TamanhoLinha - TotalTamanhoVazia));
            AdicionarTotal(sb, tvazio, FormatadorCupomIFoodRes.ToTotal, p.ValorTotal);
        }

        void AdicionarTotal(StringBuilder sb, string tvazio, string descricao, decimal valor)
        {
            // C2 formats with the current culture's currency, so the sign style of the negative
            // deductions depends on that culture, unlike item prices, which are built from
            // MoedaSimbolo and N2.
            string svalor = valor.ToString("C2").PadLeft(TotalTamanhoValor);
            sb.AppendLine(tvazio + descricao.PadRight(TotalTamanhoDescricao) + svalor);
        }

        void FormatarPagamentos(StringBuilder sb, MdPedidoDto p)
        {
            sb.AppendLine();
            sb.AppendLine(FormatadorCupomIFoodRes.FormaPagamento);

            // One line per payment: the method, the card brand when present, and the paid value.
            foreach (var pg in p.MdPagamentosDto ?? new List<MdPagamentoDto>())
            {
                string descricao = Helper.ToUpperAllFirstChar(pg.DescricaoMetodoPagto ?? "");
                if (!string.IsNullOrEmpty(pg.DescricaoBandeira))
                    descricao += " - " + pg.DescricaoBandeira;

                // For cash, the change amount is shown when it differs from the amount paid.
                descricao += " " + Consumer.Resources.FormatoRes.MoedaSimbolo + pg.Valor.ToString("N2");
                // For example, Valor 42.00 with TrocoPara 50.00 appends 50.00 as the change
                // amount; a null, zero or equal TrocoPara appends nothing.
                if (pg.TrocoPara > 0 && pg.TrocoPara != pg.Valor)
                    descricao += " | " + FormatadorCupomIFoodRes.Troco + " " + Consumer.Resources.FormatoRes.MoedaSimbolo + pg.TrocoPara.Value.ToString("N2");

                sb.AppendLine(descricao);
            }
        }

        void FormatarObservacoes(StringBuilder sb, MdPedidoDto p)
        {
            sb.AppendLine();
            sb.AppendLine(FormatadorCupomIFoodRes.Observacoes);
            // The heading is always printed, even when there is no observation and no document.
            if (!string.IsNullOrEmpty(p.Observacao))
                sb.AppendLine(p.Observacao);

            if (!string.IsNullOrEmpty(p.CPFNotaFiscal))
                sb.AppendLine(FormatadorCupomIFoodRes.IncluirDocumento + " " + p.CPFNotaFiscal);
        }
    }
}
