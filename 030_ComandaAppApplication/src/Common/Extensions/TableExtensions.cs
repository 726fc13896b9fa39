/*
 * Builds the open-table response for a table from its order, with a status derived from the
 * order's account flag and total.
 */
using ComandaApp.Contracts.Responses.Tables;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.Common.Extensions;

public static class TableExtensions
{
    /// <summary>
    /// A null order gives a default response, without the table number or user name.
    /// </summary>
    public static OpenTableResponse CreateOpenTableData(Order? order, int tableNumber, string userName)
    {
        if (order == null)
            return new OpenTableResponse();


        return new OpenTableResponse
        {
            Number = tableNumber,
            TableNumber = order.TableNumber,
            OrderId = order.Id,
            OpenedAt = order.OpeningDate,
            TotalAmount = order.TotalValue ?? 0,
            BillRequested = order.RequestedAccount == 'S',
            UserId = order.CreatorUserId ?? 0,
            UserName = userName,
            Observation = order.Name ?? string.Empty,
            Client = order.ClientContact != null
                ? new TableClientResponse { Name = order.ClientContact.Name ?? string.Empty }
                : null,
            Status = DetermineTableStatus(order)
        };
    }

    /// <summary>
    /// A requested account ('S') means Blocked even when the total is zero; otherwise a positive
    /// total means Busy, while a zero or null total means Available.
    /// </summary>
    private static string DetermineTableStatus(Order? order)
    {
        if (order == null) return TableStatus.Available.ToString();
        if (order.RequestedAccount == 'S') return TableStatus.Blocked.ToString();

        return order.TotalValue > 0 ? TableStatus.Busy.ToString() : TableStatus.Available.ToString();
    }
}
