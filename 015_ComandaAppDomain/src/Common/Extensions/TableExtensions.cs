/*
 * Builds the open-table response for a table from its current order, and derives the status text
 * from the order's bill request and total.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Responses;

namespace ComandaApp.Domain.Common.Extensions
{
    public static class TableExtensions
    {
        /// <summary>
        /// A null order gives a response with only a default OpenedAt and an empty Status, without
        /// the table number or user name. Otherwise a null total and a null creator both become 0.
        /// </summary>
        public static OpenTableResponseDto CreateOpenTableData(this Order? order, int tableNumber, string userName)
        {
            if (order == null)
            {
                return new OpenTableResponseDto { OpenedAt = default, Status = string.Empty };
            }

            return new OpenTableResponseDto
            {
                Number = tableNumber,
                OrderId = order.Id,
                OpenedAt = order.OpeningDate,
                TotalAmount = order.TotalValue ?? 0,
                BillRequested = order.RequestedAccount == 'S',
                UserId = order.CreatorUserId ?? 0,
                UserName = userName,
                Status = DetermineTableStatus(order)
            };
        }

        /// <summary>
        /// Order matters here. A requested bill shows Blocked even when there is a positive total.
        /// A positive total shows Busy, and a zero or null total shows Available.
        /// </summary>
        private static string DetermineTableStatus(Order? order)
        {
            if (order == null)
                return TableStatus.Available.ToString();

            if (order.RequestedAccount == 'S')
                return TableStatus.Blocked.ToString();

            if (order.TotalValue > 0)
                return TableStatus.Busy.ToString();

            return TableStatus.Available.ToString();
        }
    }
}
