/*
 * Builds a plain-text receipt for a delivery-hub order by writing header, items, totals, payments
 * and observations into one StringBuilder, in that fixed order. The second FormatarPedido overload
 * deserializes a provider record's JSON, reuses the first overload, then appends the status
 * history. Both overloads catch any exception, log it and return whatever was already written, so
 * a partial receipt is still returned. Column widths come from base-class members (ItemTamanho*,
 * TotalTamanho*, TamanhoLinha). An Origin value of 4 changes several outputs: which subtotal is
 * used, the ToLocalTimeIf condition, the preparation-start line and the localizer line.
 */
using System;
using Consumer.Resources.App.Forms;
using Consumer.Utils.Extensions.Logging;
using System.Text;
using System.Linq;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Enumerators;
using System.Collections.Generic;

namespace Consumer.Services.V20.Pedidos.Formatadores
{
    public class FormatadorCupomDeliveryHub : FormatadorCupom
    {
        /// <summary>
        /// Optional; every call goes through ?. so formatting still works when no logger is set.
        /// </summary>
        public CommonObjects.Logging.ILogger Logger { get; set; }

        public FormatadorCupomDeliveryHub() : base(44)
        {
        }

        /// <summary>
        /// Each section appends to the same builder. If one throws, the earlier sections stay in
        /// the result and the later ones are skipped. The returned builder is never null.
        /// </summary>
        public System.Text.StringBuilder FormatarPedido(DeliveryIntegration.Domain.Models.PedidoModel pedido)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            try
            {
                FormatarCabecalhoPedidoDeliveryHub(sb, pedido);
                FormatarItensPedidoDeliveryHub(sb, pedido);
                FormatarTotaisPedidoDeliveryHub(sb, pedido);
                FormatarFormasPagamentoDeliveryHub(sb, pedido, pedido.Origin);
                FormatarObservacoesDeliveryHub(sb, pedido);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);



                // Uses ?. on pedido because a null order fails in the header section and ends up
                // here.
                Logger?.WriteInfo($"Cupom do pedido {pedido?.DisplayId} ({pedido?.ExternalId}), origem {pedido?.Origin}, saiu incompleto.");
            }

            return sb;
        }

        public System.Text.StringBuilder FormatarPedido(Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels.ProvedorPedidoModel order)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            try
            {
                // If the JSON yields null, the inner FormatarPedido fails in its header, logs, and
                // returns an empty builder. The history is still appended after it.
                var pedido = Newtonsoft.Json.JsonConvert.DeserializeObject<PedidoModel>(order.Json);

                // Replaces the local builder so the history follows the receipt body. If
                // deserialization throws, sb stays empty and no history is written.
                sb = FormatarPedido(pedido);

                sb.AppendLine();
                sb.AppendLine(PedidoEditRes.HistoricoStatus);
                // A null Ocorrencias makes this loop throw. The catch keeps the receipt body
                // already in sb.
                foreach (var ocorrencia in order.Ocorrencias)
                {
                    sb.AppendLine($"{ocorrencia.Data} - {ocorrencia.Descricao}");
                }

            }
            catch(Exception ex)
            {
                Logger?.WriteException(ex);

                Logger?.WriteInfo($"Falha ao montar o cupom do pedido integrado (origem {order?.ProvedorOrigem?.Codigo}) com o histórico de status.");
            }


            return sb;
        }

        /// <summary>
        /// Translates three upper-case codes into a phrase, leaving unknown codes as they are. For
        /// example, ("DELIVERY","DEFAULT","MERCHANT") gives "Entrega padrão pelo estabelecimento".
        /// Null parts print as empty text. Trim only strips the ends, so an empty middle part
        /// leaves two inner spaces.
        /// </summary>
        private string FormataDelivery(string tipo, string metodoEntrega, string entreguePor)
        {
            switch (tipo)
            {
                case "DELIVERY":
                    tipo = "Entrega";
                    break;
                case "TAKEOUT":
                    tipo = "Retirada";
                    break;
                case "INDOOR":
                    tipo = "Consumo";
                    break;
                default:
                    break;
            }

            switch (metodoEntrega)
            {
                case "DEFAULT":
                    // Depends on the first switch having already rewritten tipo. "DEFAULT" becomes
                    // "padrão" only for delivery and "no balcão" for any other type.
                    metodoEntrega = tipo == "Entrega" ? "padrão" : "no balcão";
                    break;
                case "ECONOMIC":
                    metodoEntrega = "econômica";
                    break;
                case "EXPRESS":
                    metodoEntrega = "expressa";
                    break;
                case "PICKUP_AREA":
                    metodoEntrega = "em vaga especial";
                    break;
                case "TABLE":
                    metodoEntrega = "na mesa";
                    break;
                default:
                    break;
            }

            switch (entreguePor)
            {
                case "MERCHANT":
                    entreguePor = "pelo estabelecimento";
                    break;
                case "IFOOD":
                    entreguePor = "pelo iFood";
                    break;
                default:
                    break;
            }

            return $"{tipo} {metodoEntrega} {entreguePor}".Trim();
        }



        void FormatarCabecalhoPedidoDeliveryHub(StringBuilder sb, PedidoModel p)
        {
            sb.AppendLine(FormatadorCupomIFoodRes.Restaurante + " " + (p.Merchant?.Name ?? clsParametros.NomeEstabelecimento));
            sb.AppendLine(FormatadorCupomIFoodRes.Pedido + " " + p.DisplayId + " (" + p.ExternalId + ")  " + FormatadorCupomIFoodRes.Data + " " + DateTime.SpecifyKind(p.CreatedAt, DateTimeKind.Utc).ToLocalTimeIf(p.Origin == 4));
            sb.AppendLine();

            switch (p.OrderType)
            {
                case OrderType.DELIVERY:
                    // The enum name is upper-cased so it matches the string cases in
                    // FormataDelivery.
                    sb.AppendLine("*** " + FormataDelivery(p.OrderType.ToString().ToUpper(), p.DeliveryDetails?.Mode.ToUpper(), p.DeliveryDetails?.DeliveredBy.ToUpper()) + " ***");
                    break;
                case OrderType.TAKEOUT:
                    // Takeout has no deliverer, so an empty third part is passed and trimmed away.
                    sb.AppendLine("*** " + FormataDelivery(p.OrderType.ToString().ToUpper(), p.Takeout?.Mode.ToUpper(), "") + " ***");
                    break;
                case OrderType.INDOOR:
                    // The table value is passed unmapped and falls through to default. INDOOR with
                    // mode TABLE and table "12" prints "*** Consumo na mesa 12 ***".
                    sb.AppendLine("*** " + FormataDelivery(p.OrderType.ToString().ToUpper(), p.Indoor?.Mode.ToUpper(), p.Indoor?.Table) + " ***");
                    break;
                default:
                    break;
            }

            sb.AppendLine();
            // The first matching branch wins: schedule, then takeout, indoor, dine-in, and finally
            // DeliveryDetails. SpecifyKind only marks the value as UTC without shifting it before
            // ToLocalTimeIf. Each .Value throws if that time is null, and the last branch needs
            // DeliveryDetails. Either failure ends the receipt here through the caller's catch.
            if (p.Schedule != null)
                sb.AppendLine(FormatadorCupomIFoodRes.EntregaAgendada + " " + DateTime.SpecifyKind(p.Schedule.DeliveryDateTimeStart, DateTimeKind.Utc).ToLocalTimeIf(p.Origin == 4));
            else if (p.Takeout != null)
                sb.AppendLine(FormatadorCupomIFoodRes.PrevisaoRetirada + " " + DateTime.SpecifyKind(p.Takeout.TakeoutDateTime.Value, DateTimeKind.Utc).ToLocalTimeIf(p.Origin == 4));
            else if (p.Indoor != null)
                sb.AppendLine(FormatadorCupomIFoodRes.PrevisaoEntrega + " " + DateTime.SpecifyKind(p.Indoor.DeliveryDateTime.Value, DateTimeKind.Utc).ToLocalTimeIf(p.Origin == 4));
            else if (p.DineIn != null)
                sb.AppendLine(FormatadorCupomIFoodRes.PrevisaoEntrega + " " + DateTime.SpecifyKind(p.DineIn.DeliveryDateTime.Value, DateTimeKind.Utc).ToLocalTimeIf(p.Origin == 4));
            else
                sb.AppendLine(FormatadorCupomIFoodRes.PrevisaoEntrega + " " + DateTime.SpecifyKind(Helper.ToDateTime(p.DeliveryDetails.DeliveryDateTime), DateTimeKind.Utc).ToLocalTimeIf(p.Origin == 4));

            // The preparation-start line is printed only for Origin 4 orders that carry that time.
            if (p.PreparationStartDateTime != null && p.Origin == 4)
                sb.AppendLine(FormatadorCupomIFoodRes.InicioPreparo + " " + DateTime.SpecifyKind(p.PreparationStartDateTime.Value, DateTimeKind.Utc).ToLocalTimeIf(p.Origin == 4));

            sb.AppendLine();
            sb.AppendLine(FormatadorCupomIFoodRes.DadosCliente);
            sb.AppendLine(FormatadorCupomIFoodRes.CliNome + " " + p.Customer?.Name);
            sb.AppendLine(FormatadorCupomIFoodRes.CliTelefone + " " + p.Customer?.Phone);
            sb.AppendLine("Id: " + p.Customer?.Localizer);
            sb.AppendLine();

            // The address block appears only for orders with DeliveryDetails. A null address still
            // prints every label, with empty values.
            if (p.DeliveryDetails != null)
            {
                sb.AppendLine(FormatadorCupomIFoodRes.CliEndereco + " " + p.DeliveryDetails.DeliveryAddress?.StreetName + " " + p.DeliveryDetails.DeliveryAddress?.StreetNumber);
                sb.AppendLine(FormatadorCupomIFoodRes.CliBairro + " " + p.DeliveryDetails.DeliveryAddress?.Neighborhood);
                sb.AppendLine(FormatadorCupomIFoodRes.CliComplemento + " " + p.DeliveryDetails.DeliveryAddress?.Complement);
                sb.AppendLine(FormatadorCupomIFoodRes.CliRef + " " + p.DeliveryDetails.DeliveryAddress?.Reference);
                sb.AppendLine(FormatadorCupomIFoodRes.CliCidade + " " + p.DeliveryDetails.DeliveryAddress?.City + "-" + p.DeliveryDetails.DeliveryAddress?.State);
                sb.AppendLine(FormatadorCupomIFoodRes.CliCep + " " + p.DeliveryDetails.DeliveryAddress?.PostalCode);
            }
        
        }

        void FormatarItensPedidoDeliveryHub(StringBuilder sb, PedidoModel p)
        {
            // Each column label is padded by its width minus a fixed count so the header sits over
            // the item columns. The price label is padded on its left to right-align it.
            string tq = FormatadorCupomIFoodRes.ItQtd + new string(' ', ItemTamanhoQuantidade - 3);
            string td = FormatadorCupomIFoodRes.ItDescricao + new string(' ', ItemTamanhoDescricao - 4);
            string tp = new string(' ', ItemTamanhoPreco - 5) + FormatadorCupomIFoodRes.ItPreco;
            sb.AppendLine();
            sb.AppendLine(FormatadorCupomIFoodRes.ItensPedido);
            sb.AppendLine(tq + td + tp);
            sb.AppendLine();

            AdicionarItensPedidoDeliveryHub(sb, p.Items, false);
        }

        /// <summary>
        /// Recursive. Top-level items fill the quantity column. Sub-items leave that column empty
        /// and show the quantity inside the description only when it is not 1, so quantity 2
        /// "Bacon" becomes "  2 Bacon". Every nesting level gets the same two-space indent. The
        /// price is the line total, so 3 × 10.00 prints 30.00.
        /// </summary>
        void AdicionarItensPedidoDeliveryHub(StringBuilder sb, IList<Item> items, bool subItens)
        {
            string linha = "";
            int? qtd = null;
            string descricao = "";
            decimal preco = 0;

            if (items == null)
                return;

            foreach (Item item in items)
            {
                // The reset is needed because the sub-item branch never sets qtd, and otherwise a
                // previous value would carry over.
                qtd = null;
                preco = item.UnitPrice * item.Quantity;

                if (!subItens)
                {
                    // A null or non-positive result from Helper.ToInt32OrNull leaves the quantity
                    // column blank.
                    qtd = Helper.ToInt32OrNull(item.Quantity);
                    descricao = item.Name;
                }
                else
                {
                    descricao = (item.Quantity != 1) ? $"  {item.Quantity} {item.Name}" : $"  {item.Name}";
                }

                AdicionarLinhaItemPedidoDeliveryHub(sb, qtd, descricao, preco);

                if (!String.IsNullOrEmpty(item.Observations))
                {
                    linha = FormatadorCupomIFoodRes.Obs + item.Observations;
                    // Null quantity and price fill only the description column for the
                    // observation.
                    AdicionarLinhaItemPedidoDeliveryHub(sb, null, linha, null);
                }

                if (item.SubItens != null && item.SubItens.Count > 0)
                {
                    AdicionarItensPedidoDeliveryHub(sb, item.SubItens, true);
                }
            }
        }

        /// <summary>
        /// Wraps the description with QuebrarLinha to ItemTamanhoDescricao. Quantity and price
        /// appear only on the first wrapped line. A null or zero qtd or preco compares false with
        /// &gt; 0 and prints blank, so a zero-priced item shows no price. "N2" follows the current
        /// culture's separators.
        /// </summary>
        void AdicionarLinhaItemPedidoDeliveryHub(StringBuilder sb, int? qtd, string descricao, decimal? preco)
        {
            string linha = "";
            string sqtd = qtd > 0 ? qtd.Value.ToString("0.####") : "";
            string spreco = preco > 0 ? Consumer.Resources.FormatoRes.MoedaSimbolo + preco.Value.ToString("N2") : "";
            string[] deslinhadas = QuebrarLinha(descricao, ItemTamanhoDescricao);

            for (int i = 0; i < deslinhadas.Count(); i++)
            {
                descricao = deslinhadas[i];
                if (i > 0)
                {
                    sqtd = "";
                    spreco = "";
                }
                // Quantity and description are padded on the right. The price is padded on the
                // left so amounts right-align in the last column.
                sqtd += new string(' ', ItemTamanhoQuantidade - sqtd.Length);
                descricao += new string(' ', ItemTamanhoDescricao - descricao.Length);
                spreco = new string(' ', ItemTamanhoPreco - spreco.Length) + spreco;

                linha = sqtd + descricao + spreco;
                sb.AppendLine(linha);
            }
        }

        /// <summary>
        /// Lines are sorted by Ordem: 1 subtotal, 2 delivery fee, 3 additional fee, 4 merchant
        /// vouchers, 5 total. For example, subtotal 50, fee 5, a merchant voucher of 10 and an
        /// additional fee of 2 print a voucher line of -10 and a total of 47.
        /// </summary>
        void FormatarTotaisPedidoDeliveryHub(StringBuilder sb, PedidoModel p)
        {
            string linhaSeparador = "";
            string linha = "";
            string tvazio = new string(' ', TotalTamanhoVazia);
            string descricao = "";
            string valor = "";

            // Only sponsorship values named MERCHANT become voucher lines, negated so they
            // subtract. An ITEM target is named by the item whose ExternalId matches, falling back
            // to "Item". Unrecognised targets print the raw target. Null Benefits leaves vouchers
            // null.
            var vouchers = p.Benefits?
                .Where(b => b.SponsorshipValues.Any(s => s.Name == "MERCHANT" && s.Value > 0))
                .Select(b => new OrderTotalLine
                {
                    Ordem = 4,
                    Descricao = b.Target == "ITEM" ? FormatadorCupomIFoodRes.Voucher + " " +
                                   (b.TargetId == null ? "Item" : p.Items.FirstOrDefault(i => i.ExternalId == b.TargetId)?.Name ?? "Item") + ":" :
                                b.Target == "CART" ? "Voucher Pedido:" :
                                b.Target == "DELIVERY_FEE" ? "Voucher Tx.Entrega:" : b.Target,
                    Valor = -b.SponsorshipValues.Where(s => s.Name == "MERCHANT" && s.Value > 0).Sum(s => s.Value),
                })
                .ToList();


            // The voucher values are already negative, so adding discount to the total subtracts
            // them.
            decimal discount = vouchers?.Sum(d => d.Valor) ?? 0;
            decimal? additionalFees = p.Total.AdditionalFees;
            var lTotais = new List<OrderTotalLine>
            {
                new OrderTotalLine
                {
                    // Origin 4 takes SubTotal and other origins take OrderAmount. The total line
                    // repeats the same choice so the two agree.
                    Ordem = 1,
                    Descricao = FormatadorCupomIFoodRes.ToSubtotal,
                    Valor = p.Origin == 4 ? (Helper.ToDecimal(p.Total.SubTotal)) : (Helper.ToDecimal(p.Total.OrderAmount))
                },
                new OrderTotalLine
                {
                    Ordem = 2,
                    Descricao = FormatadorCupomIFoodRes.ToTaxaEntrega,
                    Valor = Helper.ToDecimal(p.Total.DeliveryFee)
                },
                new OrderTotalLine
                {
                    Ordem = 5,
                    Descricao = FormatadorCupomIFoodRes.ToTotal,
                    Valor = (p.Origin == 4 ? Helper.ToDecimal(p.Total.SubTotal) : Helper.ToDecimal(p.Total.OrderAmount)) + Helper.ToDecimal(p.Total.DeliveryFee) + discount + additionalFees.GetValueOrDefault()
                }
            };

            // The total above already includes additionalFees whatever its value. This line is
            // listed only when the fee is positive.
            if (additionalFees != null && additionalFees > 0)
            {
                lTotais.Add(new OrderTotalLine
                {
                    Ordem = 3,
                    Descricao = "Taxa Adicional:",
                    Valor = Helper.ToDecimal(additionalFees)
                });
            }

            if (vouchers != null)
            {
                lTotais.AddRange(vouchers);
            }

            sb.AppendLine();
            sb.AppendLine();

            // OrderBy is stable, so several vouchers keep their original order. A separator is
            // drawn over the line whose description equals the total label.
            foreach (OrderTotalLine tt in lTotais.OrderBy(t => t.Ordem))
            {
                if (tt.Descricao == FormatadorCupomIFoodRes.ToTotal)
                {
                    linhaSeparador = tvazio + new string('-', TamanhoLinha - TotalTamanhoVazia);
                    sb.AppendLine(linhaSeparador);
                }

                descricao = tt.Descricao;
                // "C2" uses the current culture's currency format, unlike item prices, which use
                // MoedaSimbolo with "N2".
                valor = tt.Valor.ToString("C2");
                descricao += new string(' ', Math.Max((TotalTamanhoDescricao - descricao.Length), 0));
                valor = new string(' ', Math.Max((TotalTamanhoValor - valor.Length), 0)) + valor;

                // The padded description exceeds the column only when the label itself was longer.
                // In that case the left indent is dropped and the text is cut to indent plus
                // column width, so the value starts at or near its usual column.
                if (descricao.Length > TotalTamanhoDescricao)
                {
                    linha = descricao.Substring(0, Math.Min(tvazio.Length + TotalTamanhoDescricao, descricao.Length)) + valor;
                }
                else
                {
                    linha = tvazio + descricao + valor;
                }

                sb.AppendLine(linha);
            }
        }

        /// <summary>
        /// Lists each payment with a positive value. Cash with a positive ChangeFor shows the
        /// change amount, or nothing extra when ChangeFor equals the value. Otherwise the paid
        /// amount is shown: value 40 with ChangeFor 50 prints the Troco label and 50.00.
        /// Sponsorships not named MERCHANT are then totalled into one prepaid line.
        /// </summary>
        void FormatarFormasPagamentoDeliveryHub(StringBuilder sb, PedidoModel p, int provider)
        {
            string linha = "";
            string descricao = "";
            string valor = "";
            
            sb.AppendLine();
            sb.AppendLine(FormatadorCupomIFoodRes.FormaPagamento);

            if (p.Payments?.Methods == null) return;

            var results = p.Payments.Methods
                .Where(x => x.Value > 0)
                .ToList();


            foreach (var pg in results)
            {

                valor = "";
                if (pg.Cash?.ChangeFor > 0)
                {
                    valor = pg.Cash?.ChangeFor != pg.Value ? " | " + FormatadorCupomIFoodRes.Troco + " " + Consumer.Resources.FormatoRes.MoedaSimbolo + pg.Cash?.ChangeFor.Value.ToString("N2") : "";
                }
                else
                    valor = " " + Consumer.Resources.FormatoRes.MoedaSimbolo + pg.Value.ToString("N2");

                descricao = CALVONO.Common.Helper.ToUpperAllFirstChar(pg.Description);


                if (pg.Card?.Brand != null)
                {
                    // The method name comes from PaymentUtils using the description, the prepaid
                    // flag and the order's Origin, followed by the card brand when one exists.
                    descricao = PaymentUtils.GetPaymentMethodName(pg.Description, pg.Prepaid, provider) + " - " + PaymentUtils.GetPaymentBrandName(pg.Card.Brand);
                }
                else
                {
                    descricao = PaymentUtils.GetPaymentMethodName(pg.Description, pg.Prepaid, provider) ?? "";
                }


                descricao += valor;
                linha = descricao;
                sb.AppendLine(linha);
            }

            // This is the complement of the MERCHANT filter used in the totals. Each positive
            // sponsorship value is shown either as a voucher line there or in this prepaid sum,
            // never both.
            var vouchers = p.Benefits?
                .Where(b => b.SponsorshipValues.Any(s => s.Name != "MERCHANT" && s.Value > 0))
                .ToList(); // precisa materializar a lista primeiro

            decimal? discount = vouchers?
                .Sum(d => d.SponsorshipValues
                    .Where(s => s.Name != "MERCHANT" && s.Value > 0)
                    .Sum(s => s.Value));

            // GetValueOrDefault treats null Benefits as zero, so no line is printed.
            if (discount.GetValueOrDefault() > 0)
            {
                descricao = PaymentUtils.GetPaymentMethodName("", true, provider) ?? "";
                descricao += " " + Consumer.Resources.FormatoRes.MoedaSimbolo + discount.Value.ToString("N2");
                linha = descricao;
                sb.AppendLine(linha);
            }
        }


        /// <summary>
        /// The pickup code and observations heading depend on DeliveryDetails, while the document
        /// number prints whenever it is present. The localizer line is added only for Origin 4,
        /// although the header prints the same value as "Id:" for every origin.
        /// </summary>
        void FormatarObservacoesDeliveryHub(StringBuilder sb, PedidoModel p)
        {
            if (p.DeliveryDetails != null)
            {
                sb.AppendLine();
                sb.AppendLine();

                if (!string.IsNullOrEmpty(p.DeliveryDetails?.PickupCode))
                {
                    sb.AppendLine($"Código de coleta: {p.DeliveryDetails?.PickupCode}");
                    sb.AppendLine();
                    sb.AppendLine();
                }
                sb.AppendLine(FormatadorCupomIFoodRes.Observacoes);
            }

            if (!string.IsNullOrEmpty(p.Customer?.DocumentNumber))
            {
                sb.AppendLine(FormatadorCupomIFoodRes.IncluirDocumento + " " + p.Customer?.DocumentNumber);
            }

            if (p.Origin == 4)
            {              
                if (!string.IsNullOrEmpty(p.Customer?.Localizer))
                {
                    sb.AppendLine();
                    sb.AppendLine(FormatadorCupomIFoodRes.Localizador + " " + p.Customer.Localizer);
                }
            }


        }


    }
}
