/*
 * Turns an order, its items and its payments into the order-details response, and also offers a
 * digit-only string formatter. ToDto keeps only the items with no parent and hands each one to
 * ToItemDto. ToItemDto searches the whole item sequence again to split that item's children into
 * flat complements and recursively mapped child items. CreateSummary builds the money totals and
 * falls back to CalculateTotalValue when the order has no stored total. Each item's children are
 * found by scanning the full sequence twice, so the work grows with the square of the item count.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Models.Responses;
using ComandaApp.Domain.Enums;
using System.Text;
using System.Text.RegularExpressions;

namespace ComandaApp.Domain.Common.Mapper
{
    public static class MappingExtensions
    {
        /// <summary>
        /// items must hold every item of the order, nested ones included, because children are
        /// looked up by ParentId inside this same sequence. observationResults is optional and
        /// keyed by item Id. CloseDate decides Close, and a closed order can still report InClosing
        /// when RequestedAccount is 'S'.
        /// </summary>
        public static OrderDetailsResponseDto ToDto(
            this Order order,
            IEnumerable<OrderItem> items,
            decimal totalPaid,
            List<Payment> payments,
            bool enableOrderClosure,
            bool enablePayment,
            Dictionary<int, ItemObservationDto> observationResults = null)       
        {
            // Pedidos principais (parentId == null)
            var mainItems = items
                .Where(i => i.ParentId == null)
                .ToList();

            return new OrderDetailsResponseDto
            {
                OrderId = order.Id,
                Number = order.Number,
                OpeningDate = order.OpeningDate,
                CloseDate = order.CloseDate,
                Observation = order.Name,
                Tag = order.Tag,

                InClosing = order.RequestedAccount == 'S',
                Close = order.CloseDate.HasValue,

                PeopleQuantity = order.PeopleQuantity,
                ClientName = GetClientName(order.ClientContact),
                ClientId = order.ClientContact?.Id,

                CreatorOrderUserName = order.CreatorUser?.Contact?.Name ?? string.Empty,
                CollaboratorName = order.Collaborator?.Name ?? string.Empty,

                Items = mainItems.Select(item => item.ToItemDto(items, observationResults)).ToList(),

                Summary = CreateSummary(order, totalPaid, payments),
                EnableOrderClosure = enableOrderClosure,
                EnablePayment = enablePayment
            };
        }

        /// <summary>
        /// Complement children become flat entries, while every other child recurses into a full
        /// OrderItemDto, so the nesting depth follows the ParentId chain. ProductDetail and
        /// Collaborator are read with no null check, so both must be loaded for this item, and
        /// ProductDetail must also be loaded for each complement.
        /// </summary>
        private static OrderItemDto ToItemDto(
            this OrderItem item,
            IEnumerable<OrderItem> allItems,
            Dictionary<int, ItemObservationDto> observationResults = null)
        {
            // Complementos (subitens com tipo 2)
            var complements = allItems
                .Where(i => i.ParentId == item.Id && i.OrderItemTypeId == (int)OrderItemTypes.Complement)
                .Select(i => new OrderItemComplementDto
                {
                    ProductId = i.ProductDetail.ProductId,
                    ProductDetailId = i.ProductDetail.Id,
                    ProductName = i.ProductName ?? string.Empty,
                    Quantity = i.Quantity,
                    UnitPrice = i.UnitValue,
                    TotalPrice = i.TotalValue,
                })
                .ToList();

            // Subitens "reais" (tipo != 2)
            var childItems = allItems
                .Where(i => i.ParentId == item.Id && i.OrderItemTypeId != (int)OrderItemTypes.Complement)
                .Select(i => i.ToItemDto(allItems, observationResults))
                .ToList();

            // Observação
            var observationDto = new ItemObservationDto();

            // When observationResults is null, the null-conditional call yields null, and null !=
            // true sends the code into the fallback just like a missing key. The fallback turns
            // the item's Details into a free-text observation, with an empty string when Details
            // is null.
            if (observationResults?.TryGetValue(item.Id, out observationDto) != true)
            {
                observationDto = new ItemObservationDto
                {
                    Free = item.Details ?? string.Empty,
                };
            }

            // Null fields get these defaults: ProductDetailId 0, ItemType 1, Quantity 1, UnitPrice
            // 0. TotalPrice is copied without any default.
            return new OrderItemDto
            {
                ProductId = item.ProductDetail.ProductId,
                ProductDetailId = item.ProductDetailId ?? 0,
                ProductName = item.ProductName ?? string.Empty,
                ItemType = item.OrderItemTypeId ?? 1,
                Quantity = item.Quantity ?? 1,
                UnitPrice = item.UnitValue ?? 0,
                TotalPrice = item.TotalValue,
                CreatorItemUserId = item.Collaborator.Id,
                CreatorItemUserName = item.Collaborator.Name,
                Observation = observationDto,
                Complements = complements,
                ChildItems = childItems
            };
        }

        /// <summary>
        /// RemainingToPay is simply total minus paid, so an overpayment gives a negative value. For
        /// example, a total of 100 with 120 paid gives -20. payments must be non-null because it is
        /// enumerated directly.
        /// </summary>
        private static OrderSummaryDetailDto CreateSummary(Order order, decimal totalPaid, List<Payment> payments)
        {
            // A stored TotalValue wins even when it is 0. The total is computed only when the
            // column is null.
            var totalValue = order.TotalValue ?? CalculateTotalValue(order);

            return new OrderSummaryDetailDto
            {
                ItemsValue = order.ItemsTotal ?? 0,
                ServiceValue = order.ServiceFeeTotal ?? 0,
                DiscountTotal = order.DiscountTotal ?? 0,

                TotalValue = totalValue,
                TotalPaid = totalPaid,
                RemainingToPay = totalValue - totalPaid,

                Payments = payments.Select(p => new PaymentMethodDto
                {
                    Method = p.PaymentMethod?.Description ?? string.Empty,
                    Observation = p.Observation,
                    Value = p.Value ?? 0
                }).ToList()
            };
        }

        /// <summary>
        /// A contact whose name is null but who has a phone gives " - " followed by the phone. With
        /// no phone, the plain name is returned, or an empty string when the name is null too.
        /// </summary>
        private static string? GetClientName(Contact? client)
        {
            if (client == null)
                return null;

            var name = client.Name ?? string.Empty;
            var phone = client.MainPhone ?? string.Empty;

            if (!string.IsNullOrEmpty(phone))
                return $"{name} - {phone}";

            return name;
        }

        /// <summary>
        /// Null parts count as 0. For example, items 100 + service 10 + delivery 5 - discount 8 -
        /// exemption discount 2 = 105.
        /// </summary>
        private static decimal CalculateTotalValue(Order order)
        {
            return (order.ItemsTotal ?? 0)
                 + (order.ServiceFeeTotal ?? 0)
                 + order.DeliveryAmount
                 - (order.DiscountTotal ?? 0)
                 - (order.IcmsExemptionDiscountTotal ?? 0);
        }

        /// <summary>
        /// Returns an empty string for null input and for input with no digits. For example, "(11)
        /// 98765-4321" gives "11987654321".
        /// </summary>
        public static string FormatNumber(this string value)
        {
            if (value is null) return string.Empty;

            var sb = new StringBuilder();

            var separators = new[] { " ", "-", "_", ".", ",", @"\", "/", "'" };
            // Splits on common separators, then keeps every run of digits in each piece,
            // so "12a34" gives "1234".
            var partes = value.Split(separators, StringSplitOptions.RemoveEmptyEntries);

            var regex = new Regex(@"\d+");

            // The regex keeps every digit run in each piece, so the result holds all of the
            // input's digits in their original order.
            foreach (var parte in partes)
            {
                foreach (Match match in regex.Matches(parte))
                {
                    sb.Append(match.Value);
                }
            }

            return sb.ToString();
        }
    }
}
