/*
 * Builds the plain-text receipt for one order, laid out for a thermal printer whose width arrives
 * in millimetres and is turned into a character column count. GeneratePrintText validates the
 * order, loads configuration, items and server time, then BuildPrintContent appends header, order
 * info, items, totals, payments, extra info and footer into one StringBuilder in that fixed order.
 * Every builder reads the shared _lineWidth and _separator fields, so those must be set at the
 * start of each call before anything is appended. Text is stripped of accents and then centred,
 * padded or wrapped so no line exceeds the column count.
 */
using ComandaApp.Application.Common.Aggregates;
using ComandaApp.Application.Common.Extensions;
using ComandaApp.Application.Services.Base.Interfaces;
using ComandaApp.Contracts.Responses.Print;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Repositories.Payments;
using ComandaApp.Domain.Repositories.Rewards;
using ComandaApp.Exception;
using System.Globalization;
using System.Text;

namespace ComandaApp.Application.Services.Print;

/// <summary>
/// Holds read-only repositories for orders, items, payments and rewards plus a system repository
/// for configuration, server time and the table-or-command setting. The per-call layout state lives
/// in instance fields, not in parameters.
/// </summary>
public class GetOrderPrintTextService(IReadOnlyOrderRepository orderRepository, IReadOnlyOrderItemRepository orderItemRepository, ISystemRepository systemRepository, IReadOnlyPaymentRepository paymentRepository, IReadOnlyRewardsRepository rewardRepository, IConfigurationService configurationService) : IGetOrderPrintTextService
{
    private readonly IReadOnlyOrderRepository _orderRepository = orderRepository;
    private readonly IReadOnlyOrderItemRepository _orderItemRepository = orderItemRepository;
    private readonly ISystemRepository _systemRepository = systemRepository;
    private readonly IReadOnlyPaymentRepository _paymentRepository = paymentRepository;
    private readonly IReadOnlyRewardsRepository _rewardRepository = rewardRepository;
    private readonly IConfigurationService _configurationService = configurationService;
    /// <summary>
    /// Column count for the current print job; set by GeneratePrintText and read by every padding,
    /// centring and wrapping helper.
    /// </summary>
    private int _lineWidth;
    /// <summary>
    /// Row of dashes exactly _lineWidth long, rebuilt per call so it matches the current width.
    /// </summary>
    private string _separator = string.Empty;
    /// <summary>
    /// Selects the grouped item listing in BuildItems, where identical items collapse into one line
    /// with summed quantity and value.
    /// </summary>
    private readonly bool _resumirItens = true;

    public async Task<OrderPrintTextResponse> GeneratePrintText(int orderId, int printWidth)
    {
        try
        {
            // Width and separator are set before any validation, so the builders below see the
            // current job's width.
            _lineWidth = ConvertMillimetersToColumns(printWidth);
            _separator = CreateSeparator(_lineWidth);

            // A missing order raises a not-found error; a soft-deleted order or one with pending
            // processing raises a bad-request error before any printing work is done.
            var orderModel = await _orderRepository.GetOrderByIdAsync(orderId, true)
                ?? throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);

            if (orderModel.DeleteDate.HasValue)
                throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_DELETED);

            if (orderModel.HasPendingProcessing())
                throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_BEING_PROCESSED_BY_AGENT);

            // Printing cannot proceed without system configuration, because header, footer and
            // service fee all come from it.
            var configModel = await _systemRepository.GetConfigurationSystemAsync();
            var config = configModel ?? throw ConsumerException.Configuration("Configuração do sistema não encontrada");

            var orderItems = await _orderItemRepository.GetOrderItemsByOrderIdAsync(orderId);

            // Server time, not the local clock, is used for the printed timestamp and for the
            // elapsed time of orders that are still open.
            var serverDateTime = await _systemRepository.GetServerDateTimeCONFIG();

            var printContent = await BuildPrintContent(orderModel, orderItems, config, serverDateTime);

            // PrintWidth reports the column count used for layout, not the millimetre width the
            // caller passed in.
            return new OrderPrintTextResponse
            {
                Success = true,
                PrintContent = printContent,
                PrintWidth = _lineWidth,
            };
        }
        catch (ConsumerException)
        {
            throw;
        }
    }

    /// <summary>
    /// Maps paper width in millimetres to characters per line. Known widths 58, 74 and 80 use fixed
    /// columns (32, 42, 48). Any other value below 80 is returned unchanged and used directly as a
    /// column count, so 40 gives 40 columns. Values above 80 scale by 42/74 with a floor of 32: 100
    /// gives 100*42/74 = 56.76, rounded to 57.
    /// </summary>
    private static int ConvertMillimetersToColumns(int widthInMm)
    {
        if (widthInMm < 80 && widthInMm != 58 && widthInMm != 74)
            return widthInMm;

        return widthInMm switch
        {
            58 => 32,
            74 => 42,
            80 => 48,
            _ => Math.Max(32, Convert.ToInt32(widthInMm * 42 / 74.0))
        };
    }

    /// <summary>
    /// Removes accents so the text prints with plain characters. The string is decomposed (FormD),
    /// nonspacing marks are dropped and the rest recomposed, so "Configuração" becomes
    /// "Configuracao". Null or empty input is returned as is.
    /// </summary>
    private static string NormalizeText(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;

        var normalizedString = text.Normalize(NormalizationForm.FormD);
        var stringBuilder = new StringBuilder(normalizedString.Length);

        foreach (var character in normalizedString)
        {
            var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(character);
            if (unicodeCategory != UnicodeCategory.NonSpacingMark)
                stringBuilder.Append(character);
        }

        return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
    }

    private static string CreateSeparator(int width) => new('-', width);

    /// <summary>
    /// Normalizes before cutting, so the length check and the slice act on the accent-free text
    /// that will actually print. Null or empty input passes through unchanged.
    /// </summary>
    private static string SafeTruncate(string text, int maxLength)
    {
        if (string.IsNullOrEmpty(text))
            return text;

        var normalizedText = NormalizeText(text);
        return normalizedText.Length <= maxLength
            ? normalizedText
            : normalizedText[..maxLength];
    }
    /// <summary>
    /// Section order here is the order on paper; each builder appends its own blank lines and
    /// separators, so reordering calls changes spacing as well as layout.
    /// </summary>
    private async Task<string> BuildPrintContent(Order order, List<OrderItem> orderItems,
        Config config, DateTime serverDateTime)
    {
        var sb = new StringBuilder(2048);

        this.BuildHeader(sb, config, serverDateTime);

        await this.BuildOrderInfo(sb, order);

        this.BuildItems(sb, orderItems);

        this.BuildTotals(sb, order, config.ServiceFee);

        await this.BuildPayments(sb, order);

        await this.BuildAdditionalInfo(sb, order, serverDateTime);

        this.BuildFooter(sb, config);

        return sb.ToString();
    }

    /// <summary>
    /// The company name falls back to a default label when absent, and address and CNPJ lines wrap
    /// on word boundaries because they can exceed the width. The receipt's first message is split
    /// on newlines and each trimmed line is centred. Without that message, two default title lines
    /// are printed instead. The header always ends with the non-fiscal notice between blank lines.
    /// </summary>
    private void BuildHeader(StringBuilder sb, Config config, DateTime serverDateTime)
    {
        AppendCentered(sb, NormalizeText(config.CompanyName ?? "ESTABELECIMENTO"));

        if (!string.IsNullOrEmpty(config.Address))
        {
            var address = config.Address + ", " + config.Number;
            AppendCenteredWithWrap(sb, NormalizeText(address));
        }

        if (!string.IsNullOrEmpty(config.Phone))
            AppendCentered(sb, NormalizeText(config.Phone));

        if (!string.IsNullOrEmpty(config.CNPJ))
        {
            // When IE is empty the label is still printed, followed by blank spaces, so the CNPJ
            // line keeps the same shape either way.
            var cnpj = "CNPJ: " + FormatCnpj(config.CNPJ);
            if (!string.IsNullOrEmpty(config.IE))
                cnpj += " I.E.: " + config.IE;
            else
                cnpj += " I.E.:  ";
            AppendCenteredWithWrap(sb, NormalizeText(cnpj));
        }

        sb.AppendLine(_separator);

        AppendCentered(sb, $"IMPRESSO EM {serverDateTime:dd/MM/yyyy HH:mm:ss}");

        if (!string.IsNullOrEmpty(config.ReceiptMessage1))
        {
            var lines = config.ReceiptMessage1.Split(new[] { "\r\n", "\n" },
                StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                AppendCenteredWithWrap(sb, NormalizeText(line.Trim()));
            }
        }
        else
        {
            AppendCentered(sb, "SIMPLES CONFERENCIA DA CONTA");
            AppendCentered(sb, "RELATORIO GERENCIAL");
        }

        sb.AppendLine();
        AppendCentered(sb, "*** NAO E DOCUMENTO FISCAL ***");
        sb.AppendLine();
    }

    /// <summary>
    /// Name and client lines are padded to full width; opening and closing dates each get a
    /// following blank line, and the closing date only appears once the order is closed.
    /// </summary>
    private async Task BuildOrderInfo(StringBuilder sb, Order order)
    {
        if (!string.IsNullOrEmpty(order.Name))
        {
            var aliasLine = NormalizeText(order.Name).PadRight(_lineWidth);
            sb.AppendLine(aliasLine);
        }

        if (order.ClientContact != null && !string.IsNullOrEmpty(order.ClientContact.Name))
        {
            var clientLine = NormalizeText(order.ClientContact.Name).PadRight(_lineWidth);
            sb.AppendLine(clientLine);
        }

        sb.AppendLine();

        var openingLine = $" ABERTO EM {order.OpeningDate:dd/MM/yyyy HH:mm}".PadRight(_lineWidth);
        sb.AppendLine(openingLine);

        sb.AppendLine();

        if (order.CloseDate.HasValue)
        {
            var closingLine = $" FECHADO EM {order.CloseDate.Value:dd/MM/yyyy HH:mm}".PadRight(_lineWidth);
            sb.AppendLine(closingLine);
            sb.AppendLine();
        }

        AppendCentered(sb, $"(Pedido N.: {order.Id})");

        // A setting of "M" labels the number as MESA; any other value, including null, labels it
        // COMANDA. Only for "C" is a separate MESA line added when the order also carries a table
        // number.
        var tableOrCommand = await _systemRepository.GetTableOrCommand();
        if (order.Number.HasValue)
        {
            var tableType = tableOrCommand?.ToUpper() == "M" ? "MESA" : "COMANDA";
            AppendCentered(sb, $"{tableType} {order.Number.Value}");

            if (tableOrCommand?.ToUpper() == "C")
            {
                if (order.TableNumber.HasValue)
                    AppendCentered(sb, $"MESA {order.TableNumber.Value}");
            }
        }
    }

    /// <summary>
    /// Prints a header with "Total" right-aligned at the last column: at 32 columns "ITEM (V.Unit)"
    /// is padded to 27 characters and "Total" fills 28 to 32. Only top-level, non-deleted items
    /// ordered by Id are listed; child rows are printed beneath their parent as complements.
    /// </summary>
    private void BuildItems(StringBuilder sb, List<OrderItem> orderItems)
    {
        var itemHeader = "ITEM (V.Unit)";
        var totalHeader = "Total";
        var padding = _lineWidth - totalHeader.Length;
        var headerLine = itemHeader.PadRight(padding) + totalHeader;
        sb.AppendLine(headerLine);

        var mainItems = orderItems.Where(i => !i.ParentId.HasValue
                                           && !i.DeleteDate.HasValue).OrderBy(i => i.Id).ToList();

        List<PrintGroupItemAggregates>? items;

        if (_resumirItens)
        {
            items = GroupIdenticalItems(mainItems, orderItems);

            foreach (var itemGroup in items)
            {
                BuildItemLine(sb, itemGroup.Item, itemGroup.Complements, itemGroup.TotalQuantity,
                              itemGroup.TotalValue);
            }
        }
        else
        {
            foreach (var item in mainItems)
            {
                var complements = orderItems.Where(i => i.ParentId == item.Id
                    && !i.DeleteDate.HasValue).OrderBy(i => i.Id).ToList();

                BuildItemLine(sb, item, complements, item.Quantity ?? 0, item.TotalValue);
            }
        }
    }

    /// <summary>
    /// Renders one item or group as a wrapped name line with the total on the right, then its
    /// comma-separated details, then its complements.
    /// </summary>
    private void BuildItemLine(StringBuilder sb, OrderItem item,
        List<OrderItem> complements, decimal totalQuantity, decimal totalValue)
    {
        var productName = NormalizeText(item.ProductName ?? "");

        // Appends a promo marker when the item has promotions, unless the name already contains
        // "promo" in any case, so the word is never doubled.
        if (item.Promotions?.Count > 0 && !productName.Contains("promo", StringComparison.OrdinalIgnoreCase))
            productName += " (promo)";

        // pt-BR N2 uses dot thousands and comma decimals, so 1234.5 prints as "1.234,50".
        var priceStr = totalValue.ToString("N2", new CultureInfo("pt-BR"));
        // Quantity is cast to int, which truncates toward zero: 2.5 prints as "2". The unit price
        // is shown in parentheses only when the quantity exceeds 1.
        var qtyStr = $"{(int)totalQuantity}";
        string leftPart;
        if (totalQuantity > 1)
        {
            var itemUnitValue = item.UnitValue ?? 0;
            leftPart = $"{qtyStr} {productName} ({itemUnitValue:N2})";
        }
        else
        {
            leftPart = qtyStr + " " + productName;
        }

        var formattedItem = WrapStringWithPrice(leftPart, priceStr);

        sb.Append(formattedItem);

        if (!string.IsNullOrEmpty(item.Details))
        {
            var details = item.Details.Split(',', StringSplitOptions.RemoveEmptyEntries);
            var itemUnitValue = item.UnitValue ?? 0;
            // The unit value is attached to the last detail only when it is positive and differs
            // from the line total. With unit 10 and total 20 it shows; with unit 10 and total 10
            // it does not.
            bool useUnitValueOnLast = itemUnitValue > 0 && itemUnitValue != totalValue;

            for (int i = 0; i < details.Length; i++)
            {
                var normalizedDetail = NormalizeText(details[i].Trim());
                if (useUnitValueOnLast && i == details.Length - 1)
                {
                    var wrappedDetails = WrapStringWithPrice($"  *{normalizedDetail} ({itemUnitValue:N2})");
                    sb.Append(wrappedDetails);
                }
                else
                {
                    var wrappedDetails = WrapStringWithPrice($"  *{normalizedDetail}");
                    sb.Append(wrappedDetails);
                }
            }
        }

        // Complements with a positive total print with "+", their unit value and a right-aligned
        // price. Free complements print with "*" and no price.
        foreach (var comp in complements)
        {
            var compName = NormalizeText(comp.ProductName ?? "");
            var compPrice = comp.TotalValue;
            var unitValue = comp.UnitValue ?? 0;
            if (compPrice > 0)
            {
                var compPriceStr = compPrice.ToString("N2", new CultureInfo("pt-BR"));
                var formattedComp = WrapStringWithPrice($"  + {compName} ({unitValue:N2})", compPriceStr);
                sb.Append(formattedComp);
            }
            else
            {
                var formattedComp = WrapStringWithPrice("  * " + compName);
                sb.Append(formattedComp);
            }
        }
    }

    /// <summary>
    /// Cuts content into fixed-size chunks, not on word boundaries, and places the price on the
    /// first row. At 32 columns with price "12,50" the chunk size is 32-5-1 = 26, so a 30-character
    /// name becomes rows of 26 and 4 characters; the first is padded to 26 and followed by a space
    /// and the price, filling exactly 32.
    /// </summary>
    private string WrapStringWithPrice(string content, string price = "")
    {
        StringBuilder sb = new();

        var firstLineLength = _lineWidth;
        if (!string.IsNullOrEmpty(price))
        {
            firstLineLength = _lineWidth - price.Length - 1;
        }

        // Quebra o conteúdo em linhas
        List<string> lines = [];
        StringBuilder currentLine = new();

        // Every chunk, including the ones after the first, uses the first-line length, so
        // continuation rows are also shortened by the price width.
        foreach (char c in content)
        {
            currentLine.Append(c);
            if (currentLine.Length >= firstLineLength)
            {
                lines.Add(currentLine.ToString());
                currentLine.Clear();
            }
        }

        if (currentLine.Length > 0)
        {
            lines.Add(currentLine.ToString());
        }

        // Empty content still yields one row, so a price is never lost when the label is blank.
        if (lines.Count == 0)
        {
            lines.Add("");
        }

        for (int i = 0; i < lines.Count; i++)
        {
            if (i == 0 && !string.IsNullOrEmpty(price))
            {
                var firstLine = lines[i].PadRight(firstLineLength);
                sb.AppendLine($"{firstLine} {price}");
            }
            else
            {
                sb.AppendLine(lines[i]);
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Groups main items that share product detail, unit value, details text and the same
    /// complements. The first unprocessed item, lowest Id since the input is sorted, represents the
    /// group and lends it its complements. Two colas with Ids 5 and 9, each quantity 1 and value
    /// 6.00, become one group with quantity 2 and value 12.00.
    /// </summary>
    private static List<PrintGroupItemAggregates> GroupIdenticalItems(List<OrderItem> mainItems,
                                                    List<OrderItem> allItems)
    {
        var groupedItems = new List<PrintGroupItemAggregates>();
        var processedIds = new HashSet<int>();

        foreach (var item in mainItems)
        {
            // Items already absorbed into an earlier group are skipped, so each item is counted in
            // exactly one group.
            if (processedIds.Contains(item.Id))
                continue;

            var complements = allItems.Where(i => i.ParentId == item.Id
                            && !i.DeleteDate.HasValue).OrderBy(i => i.Id).ToList();

            // The representative item matches itself whenever its own complements compare equal,
            // so its quantity and value are included in the sums below.
            var identicalItems = mainItems.Where(i =>
                !processedIds.Contains(i.Id) &&
                i.ProductDetailId == item.ProductDetailId &&
                i.UnitValue == item.UnitValue &&
                i.Details == item.Details &&
                HaveSameComplements(i.Id, complements, allItems)).ToList();

            decimal totalQuantity = 0;
            decimal totalValue = 0;

            foreach (var dupItem in identicalItems)
            {
                totalQuantity += dupItem.Quantity ?? 0;
                totalValue += dupItem.TotalValue;
                processedIds.Add(dupItem.Id);
            }

            groupedItems.Add(new PrintGroupItemAggregates
            {
                Item = item,
                Complements = complements,
                TotalQuantity = totalQuantity,
                TotalValue = totalValue
            });
        }

        return groupedItems;
    }

    /// <summary>
    /// Loads the candidate's non-deleted complements and compares them with the reference list
    /// after sorting both by product detail and unit value, so insertion order does not matter.
    /// Counts must match, and each pair must agree on product detail, unit value and quantity.
    /// </summary>
    private static bool HaveSameComplements(int itemId, List<OrderItem> complementsToCompare, List<OrderItem> allItems)
    {
        var itemComplements = allItems.Where(i => i.ParentId == itemId
            && !i.DeleteDate.HasValue).OrderBy(i => i.ProductDetailId).ThenBy(i => i.UnitValue).ToList();

        var otherComplements = complementsToCompare.OrderBy(i => i.ProductDetailId).ThenBy(i => i.UnitValue).ToList();

        if (itemComplements.Count != otherComplements.Count)
            return false;

        for (int i = 0; i < itemComplements.Count; i++)
        {
            if (itemComplements[i].ProductDetailId != otherComplements[i].ProductDetailId ||
                itemComplements[i].UnitValue != otherComplements[i].UnitValue ||
                itemComplements[i].Quantity != otherComplements[i].Quantity)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Prints the items total and the amount due always. Discount, service fee and delivery lines
    /// appear only when positive. All amounts are read from the order; none is recomputed here, and
    /// the service fee parameter is not used in this method.
    /// </summary>
    private void BuildTotals(StringBuilder sb, Order order, int? serviceFee)
    {
        sb.AppendLine(_separator);

        var itemsTotal = order.ItemsTotal ?? 0;
        var discountTotal = order.DiscountTotal ?? 0;
        var serviceFeeTotal = order.ServiceFeeTotal ?? 0;
        var deliveryAmount = order.DeliveryAmount;
        var totalValue = order.TotalValue ?? 0;

        AppendTotalLine(sb, "TOTAL:", itemsTotal);

        if (discountTotal > 0)
            AppendTotalLine(sb, "- DESCONTO:", discountTotal);

        if (serviceFeeTotal > 0)
            AppendTotalLine(sb, "+ SERVICO:", serviceFeeTotal);

        if (deliveryAmount > 0)
            AppendTotalLine(sb, "+ ENTREGA:", deliveryAmount);

        AppendTotalLine(sb, "= TOTAL A PAGAR:", totalValue);
    }

    private async Task BuildPayments(StringBuilder sb, Order orderModel)
    {
        // The whole paid section is omitted when the order has no payments.
        var payments = await _paymentRepository.GetPaymentsByOrderIdAsync(orderModel.Id);

        if (payments.Count > 0)
        {
            sb.AppendLine();
            sb.AppendLine("TOTAL PAGO".PadRight(_lineWidth));

            foreach (var payment in payments)
            {
                var paymentName = NormalizeText(
                    FormatPaymentName(payment));
                var paymentValue = payment.Value ?? 0;

                var formattedPayment = WrapStringWithPrice(paymentName, paymentValue.ToString("N2", new CultureInfo("pt-BR")));
                sb.Append(formattedPayment);
            }

            var totalPaid = payments.Sum(p => p.Value ?? 0);
            var totalOrder = orderModel?.TotalValue ?? 0;
            // Balance is order total minus the sum of payments: total 50.00 with 60.00 paid prints
            // a change line of 10.00, while 40.00 paid prints 10.00 still due. An exact match
            // prints neither line.
            var balance = totalOrder - totalPaid;

            if (balance > 0)
                sb.AppendLine($"*** FALTA PAGAR: {balance:N2}");
            else if (balance < 0)
                sb.AppendLine($"TROCO: {Math.Abs(balance):N2}");
        }
    }

    private async Task BuildAdditionalInfo(StringBuilder sb, Order order, DateTime serverDateTime)
    {
        sb.AppendLine();

        // For an open order the elapsed time runs up to the server time; for a closed one it runs
        // up to the close date.
        var durationText = FormatTimeSpan(order.CloseDate.GetValueOrDefault(serverDateTime) - order.OpeningDate);
        sb.AppendLine(durationText.PadRight(_lineWidth));

        BuildPeopleQuantity(sb, order);

        sb.AppendLine();

        if (order.Collaborator != null && !string.IsNullOrEmpty(order.Collaborator.Name))
        {
            var attendant = "Atendente: " + NormalizeText(order.Collaborator.Name);
            sb.AppendLine(attendant.PadRight(_lineWidth));
        }

        // The reward block needs a client; an order without a ClientContactId prints none.
        await BuildRewardInfo(sb, order.ClientContactId);
    }

    /// <summary>
    /// Splits the order total across people only when more than one is recorded. Total 100.00 for 3
    /// people shows 33,33 per person. Both texts share one line when they fit, otherwise each gets
    /// its own.
    /// </summary>
    private void BuildPeopleQuantity(StringBuilder sb, Order order)
    {
        if (order.PeopleQuantity <= 1) return;

        var value = order.TotalValue.GetValueOrDefault() / order.PeopleQuantity;

        var peopleText = $"Qtd. Pessoas: {order.PeopleQuantity}";
        var dividedByPersonText = "Por pessoa: " + value.ToString("N2", new CultureInfo("pt-BR"));

        var combinedText = peopleText + " " + dividedByPersonText;
        if (combinedText.Length <= _lineWidth)
        {
            sb.AppendLine(combinedText.PadRight(_lineWidth));
        }
        else
        {
            sb.AppendLine(peopleText.PadRight(_lineWidth));
            sb.AppendLine(dividedByPersonText.PadRight(_lineWidth));
        }
    }

    /// <summary>
    /// From one day upward the day count leads, separated by a dot: 1 day 3 h 5 min gives "Tempo:
    /// 1.03h05m", while 2 h 5 min gives "Tempo: 02h05m".
    /// </summary>
    private static string FormatTimeSpan(TimeSpan timeSpan)
    {
        if (timeSpan.TotalDays >= 1)
            return $"Tempo: {timeSpan.Days}.{timeSpan.Hours:D2}h{timeSpan.Minutes:D2}m";
        else
            return $"Tempo: {timeSpan.Hours:D2}h{timeSpan.Minutes:D2}m";
    }

    /// <summary>
    /// Any exception from the rewards lookup is swallowed, so the rest of the receipt still prints
    /// without the reward block. The block appears only when campaigns are active and the client
    /// has at least one positive balance.
    /// </summary>
    private async Task BuildRewardInfo(StringBuilder sb, int? clientId)
    {
        if (!clientId.HasValue)
            return;

        try
        {
            var rewardInfo = await GetRewardsSummaryAggregates(clientId.Value);

            if (rewardInfo.HasActiveCampaigns && rewardInfo.Balances.Count > 0)
            {
                sb.AppendLine();
                AppendCentered(sb, "***");

                foreach (var balance in rewardInfo.Balances)
                {
                    AppendCenteredWithWrap(sb, NormalizeText(balance.Description));
                }
                AppendCentered(sb, "***");
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Queries points-style campaigns ("Pontos" and "Carimbos") and cashback campaigns separately,
    /// then looks up the client's balance in each. HasActiveCampaigns reflects any active campaign
    /// even when the client holds no balance. Only positive balances are kept.
    /// </summary>
    private async Task<RewardSummaryAggregates> GetRewardsSummaryAggregates(int clientId)
    {
        var summary = new RewardSummaryAggregates();

        var pointsCampaigns = await _rewardRepository.GetActiveCampaignsAsync(new[] {
            "Pontos",
            "Carimbos"
        });

        var cashbackCampaigns = await _rewardRepository.GetActiveCampaignsAsync(new[] {
            "Cashback"
        });

        summary.HasActiveCampaigns = pointsCampaigns.Count > 0 || cashbackCampaigns.Count > 0;

        foreach (var campaign in pointsCampaigns)
        {
            var campaignContact = await _rewardRepository.GetCampaignContactAsync(campaign.Id, clientId);

            if (campaignContact != null && campaignContact.CurrentBalance > 0)
            {
                var description = FormatPointsBalance(campaign,
                                            campaignContact.CurrentBalance);

                summary.Balances.Add(new RewardBalanceAggregates
                {
                    CampaignName = campaign.Name,
                    Balance = campaignContact.CurrentBalance,
                    Description = description
                });
            }
        }

        foreach (var campaign in cashbackCampaigns)
        {
            var campaignContact = await _rewardRepository.GetCampaignContactAsync(campaign.Id, clientId);

            if (campaignContact != null && campaignContact.CurrentBalance > 0)
            {
                var description = $"Seu saldo de Cashback: {campaignContact.CurrentBalance:N2}";

                summary.Balances.Add(new RewardBalanceAggregates
                {
                    CampaignName = campaign.Name,
                    Balance = campaignContact.CurrentBalance,
                    Description = description
                });
            }
        }

        return summary;
    }

    /// <summary>
    /// At or above the exchange threshold the message announces the full balance and a free item.
    /// Below it, the shortfall is threshold minus balance: with threshold 10 and balance 7 it
    /// reports 7 held and 3 missing. The singular currency word is used only for a value of exactly
    /// 1.
    /// </summary>
    private static string FormatPointsBalance(Campaign campaign, decimal currentBalance)
    {
        var points = campaign.ExchangePoints;

        if (currentBalance >= points)
        {
            var pontosParaGanhar = currentBalance;
            var currencyText = pontosParaGanhar == 1 ? campaign.CurrencySingular : campaign.CurrencyPlural;
            return $"Voce tem {pontosParaGanhar:N0} {currencyText}. Ganhe um item gratis na proxima compra!";
        }
        else
        {
            var pontosFaltantes = points - currentBalance;
            var pontosText = currentBalance == 1 ? campaign.CurrencySingular : campaign.CurrencyPlural;
            var faltamText = pontosFaltantes == 1 ? campaign.CurrencySingular : campaign.CurrencyPlural;

            return $"Voce tem {currentBalance:N0} {pontosText}. Faltam {pontosFaltantes:N0} {faltamText} para trocar.";
        }
    }

    /// <summary>
    /// Custom closing lines come from the receipt's second message, split on newlines; blank lines
    /// are skipped and the rest centred with wrapping. Without that message, fixed thank-you lines
    /// are printed. A separator and a version line always close the receipt, with a built-in
    /// version string when the configuration has none.
    /// </summary>
    private void BuildFooter(StringBuilder sb, Config config)
    {
        sb.AppendLine();

        if (!string.IsNullOrEmpty(config.ReceiptMessage2))
        {
            var lines = config.ReceiptMessage2.Split(new[] { "\r\n", "\n" },
                StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                var trimmedLine = line.Trim();
                if (!string.IsNullOrEmpty(trimmedLine))
                {
                    AppendCenteredWithWrap(sb, NormalizeText(trimmedLine));
                }
            }
        }
        else
        {
            AppendCentered(sb, "* Obrigado pela Preferencia! *");
            AppendCentered(sb, "Volte Sempre!");
            sb.AppendLine();
            AppendCentered(sb, "www.pdv-sistema.example");
        }

        sb.AppendLine(_separator);

        var version = !string.IsNullOrEmpty(config.Version) ? config.Version : "15.5.0.2";
        AppendCentered(sb, "PDV Sistema " + version);
        sb.AppendLine();
    }

    /// <summary>
    /// Pads only on the left by half the free space, rounded down, and adds no trailing spaces. At
    /// 32 columns a 10-character text gets 11 spaces, giving a 21-character line. Empty text
    /// becomes a blank line, and text at or over the width is cut to it.
    /// </summary>
    private void AppendCentered(StringBuilder sb, string text)
    {
        text = NormalizeText(text ?? "");
        if (string.IsNullOrEmpty(text))
        {
            sb.AppendLine();
            return;
        }

        if (text.Length >= _lineWidth)
        {
            sb.AppendLine(SafeTruncate(text, _lineWidth));
            return;
        }

        var padding = (_lineWidth - text.Length) / 2;
        sb.AppendLine(text.PadLeft(text.Length + padding));
    }

    /// <summary>
    /// Text that fits is passed straight to AppendCentered. Longer text is wrapped greedily by
    /// words, each finished line centred. A single word longer than the width is cut to the width
    /// and starts its own line.
    /// </summary>
    private void AppendCenteredWithWrap(StringBuilder sb, string text)
    {
        text = NormalizeText(text ?? "");
        if (string.IsNullOrEmpty(text))
        {
            sb.AppendLine();
            return;
        }

        if (text.Length <= _lineWidth)
        {
            AppendCentered(sb, text);
            return;
        }

        var words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var currentLine = new StringBuilder();

        foreach (var word in words)
        {
            var testLine = currentLine.Length > 0 ? currentLine + " " + word : word;

            if (testLine.Length <= _lineWidth)
            {
                if (currentLine.Length > 0)
                    currentLine.Append(' ');
                currentLine.Append(word);
            }
            else
            {
                if (currentLine.Length > 0)
                {
                    AppendCentered(sb, currentLine.ToString());
                    currentLine.Clear();
                }

                if (word.Length > _lineWidth)
                {
                    currentLine.Append(SafeTruncate(word, _lineWidth));
                }
                else
                {
                    currentLine.Append(word);
                }
            }
        }

        if (currentLine.Length > 0)
            AppendCentered(sb, currentLine.ToString());
    }

    /// <summary>
    /// The label is cut so that it, one space and the value fit in one row. WrapStringWithPrice
    /// then never needs a second row, and the value stays right-aligned.
    /// </summary>
    private void AppendTotalLine(StringBuilder sb, string label, decimal value)
    {
        label = NormalizeText(label);
        var valueStr = value.ToString("N2", new CultureInfo("pt-BR"));

        var availableLabelWidth = _lineWidth - valueStr.Length - 1;
        if (label.Length > availableLabelWidth)
            label = SafeTruncate(label, availableLabelWidth);

        var formattedItem = WrapStringWithPrice(label, valueStr);
        sb.Append(formattedItem);
    }

    /// <summary>
    /// Strips everything but letters and digits and uppercases. Exactly 14 characters are formatted
    /// as 2.3.3/4-2, for example 12345678000195 to 12.345.678/0001-95. Any other length returns the
    /// original input unchanged.
    /// </summary>
    private static string FormatCnpj(string cnpj)
    {
        if (string.IsNullOrEmpty(cnpj))
            return "";

        var cleanCnpj = new string(cnpj.Where(char.IsLetterOrDigit).ToArray()).ToUpper();

        if (cleanCnpj.Length == 14)
        {
            return $"{cleanCnpj.Substring(0, 2)}.{cleanCnpj.Substring(2, 3)}.{cleanCnpj.Substring(5, 3)}/{cleanCnpj.Substring(8, 4)}-{cleanCnpj.Substring(12, 2)}";
        }

        return cnpj;
    }

    /// <summary>
    /// Joins the method description, card operator name and bracketed observation, all uppercased,
    /// skipping empty parts. It falls back to a generic label when all three are empty.
    /// </summary>
    private static string FormatPaymentName(Payment payment)
    {
        var parts = new List<string>();

        if (!string.IsNullOrEmpty(payment.PaymentMethod?.Description))
            parts.Add(payment.PaymentMethod.Description.ToUpper());

        if (payment.CardOperator != null && !string.IsNullOrEmpty(payment.CardOperator.Name))
            parts.Add(payment.CardOperator.Name.ToUpper());

        if (!string.IsNullOrEmpty(payment.Observation))
            parts.Add("(" + payment.Observation.ToUpper() + ")");

        return parts.Count > 0 ? string.Join(" ", parts) : "PAGAMENTO";
    }
}
