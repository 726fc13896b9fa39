/*
 * Turns an order's top-level, non-service items into fixed-width plain-text consumption slips, one
 * string per printed copy. It then flags those items and their live direct children as printed.
 * GeneratePrintText and Reprint both validate the order, load all of its items once, choose the
 * parent items, and pass them with the full list to BuildFormsForItems. That method resolves
 * children recursively through BuildChildLines and lays out each slip with
 * ConsumptionFormTextBuilder. The paper width in millimetres is first mapped to a column count
 * that drives every centring and wrapping step, and MarkAsPrinted persists the flags in a single
 * save.
 */
using System.Globalization;
using ComandaApp.Application.Common.Extensions;
using ComandaApp.Application.UseCases.Authentication;
using ComandaApp.Contracts.Requests.Authentication;
using ComandaApp.Contracts.Responses.Print;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Security.Permission;
using ComandaApp.Domain.Security.UserLogged;
using ComandaApp.Exception;

namespace ComandaApp.Application.Services.Print;

// Centraliza a montagem visual do cupom interno de consumo.
internal static class ConsumptionFormTextBuilder
{
    /// <summary>
    /// Lays out one slip from top to bottom: separator, two blank lines, wrapped category, "VALE"
    /// line, wrapped upper-cased product name, then the child lines exactly as given (not centred,
    /// wrapped or accent-stripped), the centred order footer and two blank lines.
    /// </summary>
    public static string Build(
        string category, string valeLabel, string productName,
        IReadOnlyList<string> childLines,
        int orderId, DateTime? orderItemDateTime,
        int lineWidth)
    {
        // The separator is one column shorter than the line width, with at least one dash, so a
        // width of 32 gives 31 dashes and a width of 1 or less still gives one.
        var separatorLine = new string('-', Math.Max(1, lineWidth - 1));
        var sb = new System.Text.StringBuilder();

        sb.AppendLine(separatorLine);
        sb.AppendLine();
        sb.AppendLine();
        AppendCenteredWithWrap(sb, category, lineWidth);
        AppendCentered(sb, "VALE " + valeLabel, lineWidth);
        AppendCenteredWithWrap(sb, productName.ToUpperInvariant(), lineWidth);
        foreach (var line in childLines)
            sb.AppendLine(line);
        // A null item time formats as empty, so order 12 with no time prints "[Ped.: 12 ]".
        var footerLine = $"[Ped.: {orderId} {orderItemDateTime:dd/MM HH:mm}]";
        AppendCentered(sb, footerLine, lineWidth);
        sb.AppendLine();
        sb.AppendLine();

        return sb.ToString();
    }

    /// <summary>
    /// Pads on the left only: with width 32 and "VALE 1" (6 chars) the margin is (32-6)/2 = 13,
    /// giving a 19-character line. Text at or over the width is cut to exactly the width and is not
    /// centred.
    /// </summary>
    private static void AppendCentered(System.Text.StringBuilder sb, string text, int lineWidth)
    {
        text = NormalizeText(text ?? string.Empty);
        if (string.IsNullOrEmpty(text))
        {
            sb.AppendLine();
            return;
        }

        if (text.Length >= lineWidth)
        {
            sb.AppendLine(SafeTruncate(text, lineWidth));
            return;
        }

        var left = (lineWidth - text.Length) / 2;
        sb.AppendLine(text.PadLeft(text.Length + left));
    }

    /// <summary>
    /// Greedy word wrap for text wider than the line. Each finished line goes through
    /// AppendCentered, so a single word longer than the width is cut to the width there.
    /// </summary>
    private static void AppendCenteredWithWrap(System.Text.StringBuilder sb, string text, int lineWidth)
    {
        text = NormalizeText(text ?? string.Empty);
        if (string.IsNullOrEmpty(text))
        {
            sb.AppendLine();
            return;
        }

        if (text.Length <= lineWidth)
        {
            AppendCentered(sb, text, lineWidth);
            return;
        }

        // RemoveEmptyEntries collapses runs of spaces, so wrapped output has single spaces between
        // words.
        var words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var current = new System.Text.StringBuilder();

        foreach (var word in words)
        {
            var candidate = current.Length == 0 ? word : $"{current} {word}";
            // The current.Length > 0 check keeps an over-long first word on its own line instead
            // of emitting an empty one. Example with width 10 and "PIZZA GRANDE MISTA": "PIZZA
            // GRANDE" is 12 wide, so "PIZZA" is emitted; "GRANDE MISTA" is also 12, so "GRANDE" is
            // emitted; "MISTA" is flushed after the loop.
            if (candidate.Length > lineWidth && current.Length > 0)
            {
                AppendCentered(sb, current.ToString(), lineWidth);
                current.Clear();
                current.Append(word);
            }
            else
            {
                current.Clear();
                current.Append(candidate);
            }
        }

        if (current.Length > 0)
            AppendCentered(sb, current.ToString(), lineWidth);
    }

    private static string SafeTruncate(string text, int maxLength)
    {
        if (string.IsNullOrEmpty(text))
            return text;

        return text.Length > maxLength ? text[..maxLength] : text;
    }

    /// <summary>
    /// Strips diacritics: FormD splits letters from their combining marks, non-spacing marks are
    /// dropped, and FormC recomposes the rest, so "AÇAÍ" becomes "ACAI". Null or empty input is
    /// returned unchanged.
    /// </summary>
    private static string NormalizeText(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;

        var normalized = text.Normalize(System.Text.NormalizationForm.FormD);
        var sb = new System.Text.StringBuilder(normalized.Length);

        foreach (var c in normalized)
        {
            if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
                sb.Append(c);
        }

        return sb.ToString().Normalize(System.Text.NormalizationForm.FormC);
    }
}

public class GetConsumptionFormsPrintTextService(
    IReadOnlyOrderRepository orderRepository,
    IReadOnlyOrderItemRepository orderItemRepository,
    IUnitOfWork unitOfWork,
    ILoggedUser loggedUser,
    IPermissionService permissionService,
    IAuthorizeAdminUseCase authorizeAdminUseCase) : IGetConsumptionFormsPrintTextService
{
    /// <summary>
    /// Prints only parent items whose PrintedConsumptionForm is not 'S', so once MarkAsPrinted has
    /// saved, a repeat call yields no slips for them. The order must exist, must not be deleted and
    /// must have no pending processing; a closed order is not rejected here.
    /// </summary>
    public async Task<ConsumptionFormsPrintResponse> GeneratePrintText(int orderId, int printWidth)
    {
        // The converted column count, not the millimetre input, is what the response reports as
        // PrintWidth.
        var lineWidth = ConvertMillimetersToColumns(printWidth);
        var order = await orderRepository.GetOrderByIdAsync(orderId, true);
        if (order is null)
            throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);

        if (order.DeleteDate != null)
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_DELETED);

        if (order.HasPendingProcessing())
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_BEING_PROCESSED_BY_AGENT);

        // The full item list is kept because children, grandchildren and fraction siblings are
        // looked up in it later. Children are used whatever their own printed flag.
        var items = await orderItemRepository.GetOrderItemsForConsumptionFormAsync(orderId);

        // Itens pais ainda não impressos (PrintedConsumptionForm != 'S')
        var pendingGroups = items
            .Where(i => i.ParentId == null
                     && i.OrderItemTypeId != (int)OrderItemTypes.Service
                     && i.PrintedConsumptionForm != 'S')
            .ToList();

        var (forms, printedItems) = BuildFormsForItems(pendingGroups, items, order.Id, lineWidth);

        // Runs only after all slips are built, because it clears ProductDetail, which
        // BuildFormsForItems reads for the category.
        await MarkAsPrinted(printedItems);

        return new ConsumptionFormsPrintResponse
        {
            Success = true,
            Forms = forms,
            PrintWidth = lineWidth
        };
    }

    /// <summary>
    /// Rebuilds slips for caller-chosen parent items regardless of their printed flag. The order
    /// must also be open with no account request, and at least one item id is required. Ids that
    /// match no top-level non-service item of this order are silently skipped.
    /// </summary>
    public async Task<ConsumptionFormsPrintResponse> Reprint(int orderId, Contracts.Requests.Print.ReprintConsumptionFormsRequest request)
    {
        var lineWidth = ConvertMillimetersToColumns(request.PrintWidth);
        var order = await orderRepository.GetOrderByIdAsync(orderId, true);
        if (order is null)
            throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);

        if (order.DeleteDate != null)
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_DELETED);

        if (order.CloseDate != null)
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ALREADY_CLOSED);

        if (order.RequestedAccount == 'S')
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_CLOSING_REQUESTED);

        if (request.OrderItemIds is null || request.OrderItemIds.Count == 0)
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ITEM_IDS_REQUIRED);

        var loggedUserEntity = await loggedUser.Get();
        var userPermissions = await permissionService.GetUserPermissions(loggedUserEntity.Username);
        // Users without the reprint permission must supply admin credentials, which go through
        // authorizeAdminUseCase before any item is loaded. Users holding the permission skip this
        // step entirely.
        if (!userPermissions.Contains(Permissions.ReimpressaoFichas))
        {
            if (string.IsNullOrWhiteSpace(request.AdminUsername) || string.IsNullOrWhiteSpace(request.AdminPassword))
                throw ConsumerException.BadRequest(ResourceErrorMessages.REPRINT_REQUIRES_ADMIN_AUTHORIZATION);

            await authorizeAdminUseCase.Execute(new AuthorizeAdminRequest
            {
                Username = request.AdminUsername,
                Password = request.AdminPassword
            });
        }

        var allItems = await orderItemRepository.GetOrderItemsForConsumptionFormAsync(orderId);

        var selectedParents = allItems
            .Where(i => request.OrderItemIds.Contains(i.Id)
                     && i.ParentId == null
                     && i.OrderItemTypeId != (int)OrderItemTypes.Service)
            .ToList();

        var (forms, printedItems) = BuildFormsForItems(selectedParents, allItems, order.Id, lineWidth);

        await MarkAsPrinted(printedItems);

        return new ConsumptionFormsPrintResponse
        {
            Success = true,
            Forms = forms,
            PrintWidth = lineWidth
        };
    }

    // Retorna um formulário por unidade (Quantity) para cada item pai,
    // e lista os itens marcados para atualização de PrintedConsumptionForm
    private static (List<string> Forms, List<OrderItem> PrintedItems) BuildFormsForItems(
        List<OrderItem> parentItems,
        List<OrderItem> allOrderItems,
        int orderId,
        int lineWidth)
    {
        var forms        = new List<string>();
        var printedItems = new List<OrderItem>();

        foreach (var item in parentItems)
        {
            // A missing product detail, product or tag yields an empty category, which
            // AppendCenteredWithWrap prints as a blank line.
            var category        = item.ProductDetail?.Product?.Tag?.Description ?? string.Empty;
            var productName     = item.ProductName ?? string.Empty;

            // Quantidade inteira → uma via por unidade com "1"; fracionada → uma via com o valor decimal
            var qty          = item.Quantity ?? 0m;
            // Null and zero quantities both count as one unit, so such an item still gets one
            // slip.
            if (qty == 0m) qty = 1m;
            bool qtyIsInt    = qty % 1 == 0;
            // Whole quantities give one copy per unit, each labelled "1" (3 gives three "VALE 1"
            // slips). Fractional ones give a single slip showing the invariant-culture value (0.5
            // gives "VALE 0.5").
            int copies       = qtyIsInt ? Convert.ToInt32(qty) : 1;
            string valeLabel = qtyIsInt ? "1" : qty.ToString(CultureInfo.InvariantCulture);

            // Only direct, non-deleted children are gathered here; deeper levels are resolved
            // inside BuildChildLines.
            var allChildren  = allOrderItems
                .Where(c => c.ParentId == item.Id && c.DeleteDate == null)
                .ToList();

            // Child lines are built once and shared by every copy of the item.
            var childLines   = BuildChildLines(allChildren, allOrderItems, string.Empty);

            for (var qtyLoop = 0; qtyLoop < copies; qtyLoop++)
                forms.Add(ConsumptionFormTextBuilder.Build(
                    category,
                    valeLabel,
                    productName,
                    childLines,
                    orderId,
                    item.RegistrationDateTime,
                    lineWidth));

            // The parent and its direct children are flagged; grandchildren shown on the slip are
            // not added to printedItems.
            printedItems.Add(item);
            printedItems.AddRange(allChildren);
        }

        return (forms, printedItems);
    }

    private async Task MarkAsPrinted(List<OrderItem> printedItems)
    {
        // An empty list skips the save entirely.
        if (printedItems.Count == 0) return;

        foreach (var orderItem in printedItems)
        {
            orderItem.PrintedConsumptionForm = 'S';
            // Clearing the ProductDetail and Parent navigations before UpdateAsync means these
            // items must not be read for slip content afterwards.
            orderItem.ProductDetail = null!;
            orderItem.Parent = null;
            await unitOfWork.UpdateAsync(orderItem);
        }

        // All flag changes are committed by one SaveChangesAsync after the loop.
        await unitOfWork.SaveChangesAsync();
    }

    // Monta as linhas dos filhos com indentação progressiva (recursivo até n níveis)
    private static List<string> BuildChildLines(
        List<OrderItem> childItems,
        List<OrderItem> allItems,
        string margin)
    {
        var lines = new List<string>();

        foreach (var child in childItems)
        {
            // The default prefix is the raw quantity in current-culture format plus a space, and a
            // null quantity leaves just the space. Complements with a positive quantity get a
            // leading "+", as in "+1 ".
            var qtyPrefix = $"{child.Quantity} ";
            if (child.OrderItemTypeId == (int)OrderItemTypes.FractionedProduct)
            {
                // Fraction children show their share instead: two live fraction siblings under the
                // same parent each print "1/2 ".
                var fractionCount = allItems.Count(s => s.ParentId == child.ParentId && s.DeleteDate == null && s.OrderItemTypeId == (int)OrderItemTypes.FractionedProduct);
                qtyPrefix = $"1/{fractionCount} ";
            }

            else if (child.OrderItemTypeId == (int)OrderItemTypes.Complement && child.Quantity > 0)
                qtyPrefix = "+" + qtyPrefix;

            // mesmo padrão: maiúsculo, sem preço unitário
            lines.Add(margin + qtyPrefix + (child.ProductName ?? string.Empty).ToUpperInvariant());

            // Sub-filhos em indentação maior
            var grandChildren = allItems
                .Where(c => c.ParentId == child.Id && c.DeleteDate == null)
                .ToList();

            // Recursion adds four spaces per level, so a grandchild line starts with four spaces
            // and its own children with eight.
            if (grandChildren.Count > 0)
                lines.AddRange(BuildChildLines(grandChildren, allItems, margin + "    "));
        }

        return lines;
    }

    /// <summary>
    /// Widths under 58 pass through unchanged as a column count, and 58, 74 and 80 mm use fixed
    /// columns. Any other width scales by 42/74 with a floor of 32: 100 mm gives 56.76, rounded to
    /// 57, and 60 mm gives 34.
    /// </summary>
    private static int ConvertMillimetersToColumns(int widthInMm)
    {
        if (widthInMm < 58)
            return widthInMm;

        return widthInMm switch
        {
            58 => 32,
            74 => 42, // Daruma IDC
            80 => 48,
            _ => Math.Max(32, Convert.ToInt32(widthInMm * 42d / 74d))
        };
    }
}
