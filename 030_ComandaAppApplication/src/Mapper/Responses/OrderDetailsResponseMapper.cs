/*
 * Assembles the full order-details response from an order, its flat item list, its payments and
 * two permission flags. ToDto takes items with no parent as roots, and ToItemDto expands each root
 * by splitting its direct children into complements and further child items. ToChildItemDto
 * repeats the same split recursively for deeper levels. Helpers map the status, client, attendants
 * and a money summary, where a missing stored total is replaced by a sum of its parts.
 */
using ComandaApp.Contracts.Responses.Orders;
using ComandaApp.Contracts.Responses.Orders.Items;
using OrderDetailsResponse = ComandaApp.Contracts.Responses.Orders.Items.OrderDetailsResponse;
using ItemObservationResponse = ComandaApp.Contracts.Responses.Orders.Items.ItemObservationResponse;
using OrderItemResponse = ComandaApp.Contracts.Responses.Orders.Items.OrderItemResponse;
using PaymentMethodResponse = ComandaApp.Contracts.Responses.Orders.PaymentMethodResponse;
using ComandaApp.Contracts.Responses.Payments;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.Mapper.Responses;

public static class OrderDetailsResponseMapper
{
    /// <summary>
    /// items must hold the whole tree of the order, because children are found by scanning it for a
    /// matching ParentId. When given, observationResults replaces the observation of any item whose
    /// Id is a key.
    /// </summary>
    public static OrderDetailsResponse ToDto(
            this Order order,
            IEnumerable<OrderItem> items,
            decimal totalPaid,
            List<Payment> payments,
            bool enableOrderClosure,
            bool enablePayment,
            User user,
            Dictionary<int, ItemObservationResponse>? observationResults = null)
    {
        // Only roots become top-level entries; nested items appear under their parent instead of
        // being listed again.
        var topLevelItems = items.Where(i => i.ParentId == null).ToList();

        return new OrderDetailsResponse
        {
            OrderId = order.Id,
            Number = order.Number ?? 0,
            TableNumber = order.TableNumber,
            Observation = order.Name ?? string.Empty,
            PeopleQuantity = order.PeopleQuantity,
            Informations = MapInformations(order),
            Client = MapClientData(order),
            Attendant = MapAttendantData(order),
            Items = topLevelItems.Select(item => item.ToItemDto(items, user, observationResults)).ToList(),
            Summary = CreateSummary(order, totalPaid, payments),
            Permissions = new OrderPermissionsResponse
            {
                CanCloseOrder = enableOrderClosure,
                CanAddPayment = enablePayment
            }
        };
    }

    /// <summary>
    /// user only supplies the Current attendant name of each top-level item; Creator comes from the
    /// item's own collaborator.
    /// </summary>
    private static OrderItemResponse ToItemDto(
        this OrderItem item,
        IEnumerable<OrderItem> allItems,
        User user,
        Dictionary<int, ItemObservationResponse>? observationResults = null)
    {
        // Direct children typed as Complement become flat lines with no further nesting. A missing
        // quantity counts as 0 here, while an item's own missing quantity defaults to 1.
        var complements = allItems
            .Where(i => i.ParentId == item.Id && i.OrderItemTypeId == (int)OrderItemTypes.Complement)
            .Select(i => new OrderItemComplementResponse
            {
                ProductName = i.ProductName ?? string.Empty,
                Quantity = i.Quantity ?? 0,
                UnitPrice = i.UnitValue ?? 0,
                TotalPrice = i.TotalValue
            })
            .ToList();

        // Every other direct child is expanded by ToChildItemDto, which follows the same rule, so
        // the nesting depth follows the data. Each level rescans allItems in full.
        var childItems = allItems
            .Where(i => i.ParentId == item.Id && i.OrderItemTypeId != (int)OrderItemTypes.Complement)
            .Select(i => i.ToChildItemDto(allItems, observationResults))
            .ToList();

        // A precomputed observation wins. When the dictionary is null or lacks this Id, the item's
        // Details text, or an empty string, is wrapped as the free observation.
        var itemObservation = observationResults?.GetValueOrDefault(item.Id)
            ?? new ItemObservationResponse { Free = item.Details ?? string.Empty };

        return new OrderItemResponse
        {
            OrderItemId = item.Id,
            ProductName = item.ProductName ?? string.Empty,
            Quantity = item.Quantity ?? 1,
            UnitPrice = item.UnitValue ?? 0,
            TotalPrice = item.TotalValue,
            Attendant = ToAttendantDto(item, user),
            Observation = itemObservation,
            Complements = complements,
            PrimaryChildItems = childItems
        };
    }

    private static AttendantDataResponse ToAttendantDto(OrderItem item, User user)
    {
        return new AttendantDataResponse
        {
            Creator = item.Collaborator?.Name ?? string.Empty,
            Current = user.Contact?.Name ?? string.Empty
        };
    }

    /// <summary>
    /// Mirrors ToItemDto for nested levels, but carries no attendant data and places its own
    /// children under SecondaryChildItems.
    /// </summary>
    private static OrderItemChildResponse ToChildItemDto(
        this OrderItem item,
        IEnumerable<OrderItem> allItems,
        Dictionary<int, ItemObservationResponse>? observationResults = null)
    {
        var complements = allItems
            .Where(i => i.ParentId == item.Id && i.OrderItemTypeId == (int)OrderItemTypes.Complement)
            .Select(i => new OrderItemComplementResponse
            {
                ProductName = i.ProductName ?? string.Empty,
                Quantity = i.Quantity ?? 0,
                UnitPrice = i.UnitValue ?? 0,
                TotalPrice = i.TotalValue
            })
            .ToList();

        var childItems = allItems
            .Where(i => i.ParentId == item.Id && i.OrderItemTypeId != (int)OrderItemTypes.Complement)
            .Select(i => i.ToChildItemDto(allItems, observationResults))
            .ToList();

        var itemObservation = observationResults?.GetValueOrDefault(item.Id)
            ?? new ItemObservationResponse { Free = item.Details ?? string.Empty };

        return new OrderItemChildResponse
        {
            OrderItemId = item.Id,
            ProductName = item.ProductName ?? string.Empty,
            Quantity = item.Quantity ?? 1,
            UnitPrice = item.UnitValue ?? 0,
            TotalPrice = item.TotalValue,
            Observation = itemObservation,
            Complements = complements,
            SecondaryChildItems = childItems
        };
    }
    /// <summary>
    /// Unlike item-level attendants, both names come from the order here: Creator from the creating
    /// user's contact and Current from the order's collaborator.
    /// </summary>
    private static AttendantDataResponse MapAttendantData(Order order)
    {
        return new AttendantDataResponse
        {
            Creator = order.CreatorUser?.Contact?.Name ?? string.Empty,
            Current = order.Collaborator?.Name ?? string.Empty
        };
    }
    private static OrderInformationsResponse MapInformations(Order order)
    {
        // A close date takes precedence, so a closed order shows "Fechado" even when
        // RequestedAccount is 'S'. Otherwise 'S' gives "Solicitou Conta" and any other value gives
        // "Aberto".
        var inClosing = order.RequestedAccount == 'S';
        var closed = order.CloseDate.HasValue;
        string status = closed ? "Fechado" : inClosing ? "Solicitou Conta" : "Aberto";
        return new OrderInformationsResponse
        {
            OpeningDate = order.OpeningDate,
            CloseDate = order.CloseDate,
            InClosing = inClosing,
            Closed = closed,
            Status = status
        };
    }
    private static OrderSummaryResponse CreateSummary(Order order, decimal totalPaid, List<Payment> payments)
    {
        // A stored TotalValue is used as it is; only a null one triggers the computed total.
        decimal totalValue = order.TotalValue ?? CalculateTotalValue(order);
        // The remainder goes negative when more than the total has been paid, and IsPaid holds for
        // zero or less. For example, a total of 100 with 120 paid gives -20 and IsPaid true.
        var remainingToPay = totalValue - totalPaid;
        return new OrderSummaryResponse
        {
            ItemsValue = order.ItemsTotal ?? 0,
            ServiceValue = order.ServiceFeeTotal ?? 0,
            DiscountTotal = order.DiscountTotal ?? 0,
            TotalValue = totalValue,
            TotalPaid = totalPaid,
            RemainingToPay = remainingToPay,
            IsPaid = remainingToPay <= 0,
            Payments = payments.Select(p => new PaymentMethodResponse
            {
                Method = p.PaymentMethod?.Description ?? string.Empty,
                Observation = p.Observation,
                Value = p.Value ?? 0
            }).ToList()
        };
    }
    /// <summary>
    /// Items plus service plus delivery, minus the discount and the ICMS exemption discount, with
    /// each null part counted as 0; for example 80 + 8 + 5 - 10 - 3 = 80.
    /// </summary>
    private static decimal CalculateTotalValue(Order order)
    {
        return (order.ItemsTotal ?? 0) +
               (order.ServiceFeeTotal ?? 0) +
               order.DeliveryAmount -
               (order.DiscountTotal ?? 0) -
               (order.IcmsExemptionDiscountTotal ?? 0);
    }
    private static ClientDataResponse? MapClientData(Order order)
    {
        // The client block is omitted only when both the contact id and the contact are missing.
        // With just an id, Name falls back to empty and Phone to null.
        if (!order.ClientContactId.HasValue && order.ClientContact == null)
            return null;
        var contact = order.ClientContact;
        // The document number and type prefer the values recorded on the order and fall back to
        // those of the contact.
        return new ClientDataResponse
        {
            Id = order.ClientContactId ?? contact?.Id ?? 0,
            Name = contact?.Name ?? string.Empty,
            Phone = contact?.MainPhone,
            DocumentNumber = order.RecipientDocumentNumber ?? contact?.TaxId,
            DocumentType = MapDocumentType(order.RecipientDocumentTypeId ?? contact?.RecipientDocumentTypeId)
        };
    }
    /// <summary>
    /// A null or unlisted type id maps to null rather than to a label.
    /// </summary>
    private static string? MapDocumentType(short? documentTypeId)
    {
        return documentTypeId switch
        {
            1 => "CPF",
            2 => "CNPJ",
            3 => "Estrangeiro",
            0 => "Nenhum",
            _ => null
        };
    }
}
