/*
 * Turns a flat list of order items into the recent-items response, nesting complements under their
 * parent line.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Models.Responses;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Domain.Services.Orders;

public partial class OrderService
{
    /// <summary>
    /// Builds the recent-items view: one entry per parent item, newest first, with its live
    /// complements (type 2) listed under it in launch order.
    /// </summary>
    private static List<RecentItemsResponseDto> ItemStructure(List<OrderItem> orderItems, string tableOrCommand)
    {
        // Only items without a parent become entries. Each entry scans the whole list for its
        // complements, so children of other types are left out. A null tableOrCommand gives M as
        // the id. An item without an order gets zero for order and table and shows neither closing
        // nor closed. Closing means no close date with RequestedAccount equal to S.
        return orderItems
            .Where(item => !item.ParentId.HasValue)
            .OrderByDescending(item => item.RegistrationDateTime)
            .Select(item => new RecentItemsResponseDto
            {
                Id = tableOrCommand ?? "M",
                OrderId = item.OrderId ?? 0,
                TableNumber = item.Order?.Number ?? 0,
                CreatedAt = item.RegistrationDateTime?.ToString("dd/MM/yyyy HH:mm:ss") ?? string.Empty,
                IsClosing = item.Order?.CloseDate == null && item.Order?.RequestedAccount == 'S',
                IsClosed = item.Order?.CloseDate != null,
                Item = new RecentItemDetailResponseDto
                {
                    Id = item.Id,
                    ProductName = item.ProductName ?? string.Empty,
                    Quantity = item.Quantity ?? 0,
                    Observation = item.Details ?? string.Empty,
                    Complements = orderItems
                        .Where(c => c.ParentId == item.Id && c.OrderItemTypeId == (int)OrderItemTypes.Complement)
                        .OrderBy(c => c.RegistrationDateTime)
                        .Select(c => new RecentComplementsResponseDto
                        {
                            ProductName = c.ProductName ?? string.Empty,
                            Quantity = c.Quantity ?? 0
                        }).ToList()
                }
            }).ToList();
    }
}
