/*
 * Builds a user's recent-items view from one flat list of order items. The list comes from the
 * order repository, called with 30 and the user's ContactId. Each item without a ParentId becomes
 * a top-level entry, and its descendants are found in the same list by ParentId and nested beneath
 * it. When the list is non-empty, a table-or-command label is read once from the system repository
 * and copied into every entry. A HashSet of processed ids is passed through the whole mapping and
 * filled as each tree is built.
 */
using ComandaApp.Contracts.Responses.Orders.Items;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.Services.Orders.RecentItems;

public class RecentItemsService(ISystemRepository systemRepository, IReadOnlyOrderRepository orderRepository)
    : IRecentItemsService
{
    private readonly ISystemRepository _systemRepository = systemRepository;
    private readonly IReadOnlyOrderRepository _orderRepository = orderRepository;

    public async Task<List<RecentItemsResponse>> RecentItems(User user)
    {
        List<OrderItem> orderItems = await _orderRepository.ListRecentsItems(30, user.ContactId);

        // Returning early skips the system repository call when there is nothing to map.
        if (orderItems.Count == 0)
        {
            return new List<RecentItemsResponse>();
        }

        string tableOrCommand = await _systemRepository.GetTableOrCommand();

        return MapRecentItems(orderItems, tableOrCommand);
    }

    /// <summary>
    /// Entries come out newest parent first. OrderByDescending treats a null RegistrationDateTime
    /// as the smallest value, so such parents land at the end.
    /// </summary>
    private static List<RecentItemsResponse> MapRecentItems(List<OrderItem> orderItems, string tableOrCommand)
    {
        List<RecentItemsResponse> result = [];
        HashSet<int> processedItemIds = [];

        // Filtra apenas itens pai (ParentId = null) e ordena do mais recente para o mais antigo
        List<OrderItem> parentItems = orderItems
            .Where(item => !item.ParentId.HasValue)
            .OrderByDescending(x => x.RegistrationDateTime)
            .ToList();

        foreach (OrderItem item in parentItems)
        {
            // Parents are added to the set only after their tree is built, so this skips a parent
            // whose Id already went into the set earlier, such as a second entry with the same Id.
            if (processedItemIds.Contains(item.Id))
            {
                continue;
            }

            // A null label falls back to "M". With a null Order, IsClosing and IsClosed are both
            // false, because RequestedAccount is then null rather than 'S'. An open order with
            // RequestedAccount 'S' gives IsClosing true.
            RecentItemsResponse recentItem = new()
            {
                Id = tableOrCommand ?? "M",
                OrderId = item.OrderId ?? 0,
                TableNumber = item.Order?.Number ?? 0,
                CreatedAt = item.RegistrationDateTime?.ToString("dd/MM/yyyy HH:mm:ss") ?? string.Empty,
                IsClosing = item.Order?.CloseDate == null && item.Order?.RequestedAccount == 'S',
                IsClosed = item.Order?.CloseDate != null,
                Item = MapRecentItemDetail(item, orderItems, processedItemIds)
            };

            result.Add(recentItem);
            _ = processedItemIds.Add(item.Id);
        }

        return result;
    }

    /// <summary>
    /// Children are searched for in the whole fetched list and ordered oldest first. Complements
    /// become flat name/quantity pairs with no deeper nesting. Every other child type recurses
    /// through MapRecentChildItem.
    /// </summary>
    private static RecentItemDetailResponse MapRecentItemDetail(OrderItem item, List<OrderItem> allItems,
        HashSet<int> processedItemIds)
    {
        // Busca filhos deste item
        List<OrderItem> childItems = allItems
            .Where(i => i.ParentId == item.Id)
            .OrderBy(i => i.RegistrationDateTime)
            .ToList();

        // Separa complementos (tipo 2) de sub-itens
        List<RecentComplementResponse> complements = [.. childItems.Where(i => i.OrderItemTypeId == (int)OrderItemTypes.Complement).Select(i =>
            new RecentComplementResponse()
            {
                ProductName = i.ProductName ?? string.Empty,
                Quantity = i.Quantity ?? 0
            })];

        List<RecentChildItemResponse> subItems = [.. childItems.Where(i => i.OrderItemTypeId != (int)OrderItemTypes.Complement).Select(i =>
            MapRecentChildItem(i, allItems, processedItemIds))];

        // Marca todos os filhos como processados
        foreach (OrderItem child in childItems)
        {
            // This marking runs after the recursive calls, so deeper descendants are already in
            // the set. The set is only read by the parent loop, never during the recursion.
            _ = processedItemIds.Add(child.Id);
        }

        return new RecentItemDetailResponse()
        {
            Id = item.Id,
            ProductName = item.ProductName ?? string.Empty,
            Observation = item.Details ?? string.Empty,
            Quantity = item.Quantity ?? 0,
            Complements = complements,
            ChildItems = subItems
        };
    }

    /// <summary>
    /// Repeats the detail mapping one level down, but the result has no Id. Recursion stops at
    /// items that have no children in the fetched list.
    /// </summary>
    private static RecentChildItemResponse MapRecentChildItem(OrderItem item, List<OrderItem> allItems,
        HashSet<int> processedItemIds)
    {
        // Busca filhos deste item
        List<OrderItem> childItems = allItems
            .Where(i => i.ParentId == item.Id)
            .OrderBy(i => i.RegistrationDateTime)
            .ToList();

        // Separa complementos (tipo 2) de sub-itens
        List<RecentComplementResponse> complements = [.. childItems.Where(i => i.OrderItemTypeId == (int)OrderItemTypes.Complement).Select(i =>
            new RecentComplementResponse()
            {
                ProductName = i.ProductName ?? string.Empty,
                Quantity = i.Quantity ?? 0
            })];

        List<RecentChildItemResponse> subItems = [.. childItems.Where(i => i.OrderItemTypeId != (int)OrderItemTypes.Complement).Select(i =>
            MapRecentChildItem(i, allItems, processedItemIds))];

        // Marca todos os filhos como processados
        foreach (OrderItem? child in childItems)
        {
            _ = processedItemIds.Add(child.Id);
        }

        return new RecentChildItemResponse()
        {
            ProductName = item.ProductName ?? string.Empty,
            Quantity = item.Quantity ?? 0,
            Observation = item.Details ?? string.Empty,
            Complements = complements,
            ChildItems = subItems
        };
    }
}
