/*
 * Sums an order's items into one totals object. It totals the gross item value, the ICMS exemption
 * value of items flagged to lower the invoice, and the base for the service tax. Items load
 * through the read-only repository, and null values count as zero.
 */
using ComandaApp.Application.Common.Aggregates;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers
{
    /// <summary>
    /// Helper responsável por calcular totais de itens de pedido (ICMS, ISS, valor total, etc).
    /// </summary>
    public class OrderCalculationHelper
    {
        private readonly IReadOnlyOrderItemRepository _orderItemRepository;

        public OrderCalculationHelper(IReadOnlyOrderItemRepository orderItemRepository)
        {
            _orderItemRepository = orderItemRepository;
        }

        /// <summary>
        /// Calcula os totais agregados dos itens de um pedido (ICMS, ISS, valor total, etc).
        /// </summary>
        /// <param name="orderId">ID do pedido</param>
        /// <returns>Objeto com os totais calculados</returns>
        public async Task<OrderCalculationTotalsAggregates> CalculateItens(int orderId)
        {
            OrderCalculationTotalsAggregates resultado = new();
            List<OrderItem> listItens = await _orderItemRepository.GetOrderItemsForCalculationAsync(orderId);

            foreach (OrderItem item in listItens)
            {
                resultado.ValueTotalItens += item.ItemValue ?? 0;

                // Only items whose flag equals 1 add their exemption value.
                if (item.IcmsExemptionLowersInvoice == 1)
                    resultado.ValueTotalIcmsExemption += item.IcmsExemptionValue ?? 0;

                bool valueBaseCalculationService = false;

                // An item counts toward the service base only when its product's flag is 'N'. Any
                // other value leaves the item out.
                if (item.ProductDetail.Product.ServiceTaxExempt == 'N')
                {
                    // Complements and combo items also need their parent's product flag to be 'N'.
                    // For these types the query must load Parent and its product chain. Example: a
                    // complement marked 'N' under a parent that is not 'N' adds nothing to the
                    // base.
                    if (item.OrderItemTypeId == (int)OrderItemTypes.Complement || item.OrderItemTypeId == (int)OrderItemTypes.ComboItem)
                    {
                        if (item.Parent.ProductDetail.Product.ServiceTaxExempt == 'N')
                            valueBaseCalculationService = true;
                    }
                    else
                        valueBaseCalculationService = true;
                }

                if (valueBaseCalculationService)
                    resultado.ValueBaseCalculationService += item.ItemValue ?? 0;
            }

            // The discount base is the gross item total, with no ICMS exemption subtracted.
            resultado.ValueBaseCalculationDiscount = resultado.ValueTotalItens;

            return resultado;
        }
    }
}
