/*
 * Builds an unsaved OrderItem from an item request and a price calculation that was already worked
 * out, with no database access. The line value is the unit price times the quantity, and the total
 * adds the complement and child sums exactly as the caller passes them. Promotional items get a "
 * (promo)" suffix on their name. The print, table-junction and consumption-form flags all start as
 * 'N', and the origin is fixed at 2.
 */
using ComandaApp.Domain.Common.Extensions;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Models.Responses;

namespace ComandaApp.Domain.Services.Orders.CreateAndUpdate.Helpers
{
    /// <summary>
    /// Helper especializado para criação de OrderItems
    /// </summary>
    public class ItemCreationHelper
    {
        #region Public Methods
        /// <summary>
        /// Cria um OrderItem completo com cálculos
        /// </summary>
        public OrderItem CreateOrderItem(int orderId, CreateOrUpdateOrderItemDto itemDto, Entities.User user, ProductCalculationResponseDto calculation, decimal complementSum, decimal childSum, DateTime registrationDate, int? parentId = null, OrderItemTypes itemType = OrderItemTypes.Product)
        {
            // Calcular valor do item (multiplicado pela quantidade total)
            var itemValue = calculation.UnitPrice * itemDto.Quantity;
            // Example: UnitPrice 10 and Quantity 3 give itemValue 30, and with complementSum 4 and
            // childSum 0 the totalValue is 34.
            var totalValue = itemValue + complementSum + childSum;
            // Ajustar ProductName se for item de promoção
            var productName = itemDto.ProductName;
            // The suffix applies when the request itself is flagged as promotional, or when the
            // calculation carries a DESCONTO, VALOR or WIZARD_PROMO promotion; the Contains check
            // keeps a name that already ends in the suffix from getting it twice.
            if ((itemDto.IsPromotionItem || (calculation.HasPromotion && (calculation.PromotionType == "DESCONTO" || calculation.PromotionType == "VALOR" || calculation.PromotionType == "WIZARD_PROMO"))) && !productName.Contains(" (promo)"))
            {
                productName = productName + " (promo)";
            }
            // A ProductId of zero or less is stored as null, a null FreeObservation becomes an
            // empty Details string after passing through Truncate(500), and the collaborator is
            // taken from the user's ContactId rather than its Id.
            return new OrderItem
            {
                OrderId = orderId,
                ProductId = itemDto.ProductId > 0 ? itemDto.ProductId : (int?)null,
                Quantity = itemDto.Quantity,                        // Quantidade total do item
                UnitValue = calculation.UnitPrice,
                CostPrice = calculation.CostPrice,
                ProductDetailId = itemDto.ProductDetailId,
                ParentId = parentId,
                OrderItemTypeId = (int)itemType,
                ItemValue = itemValue,                              // Valor total (UnitPrice * Quantity)
                ComplementValue = complementSum,
                ChildValue = childSum,
                TotalValue = totalValue,
                ProductName = productName,                          // Nome ajustado para incluir "(promo)" se necessário
                Details = itemDto.FreeObservation?.Truncate(500) ?? string.Empty,
                CollaboratorId = user.ContactId,
                RegistrationDateTime = registrationDate,
                Printed = 'N',
                TableJunction = 'N',
                PrintedConsumptionForm = 'N',
                OrderOriginId = 2
            };
        }
        #endregion Public Methods
    }
}
