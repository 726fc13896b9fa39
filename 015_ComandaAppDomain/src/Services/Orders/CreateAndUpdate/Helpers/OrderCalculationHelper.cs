/*
 * Computes an order's totals from its stored items. OrderCalculationHelper loads the items once
 * and drops soft-deleted ones. It then fills an OrderTotalsResult with the item, service-fee,
 * discount and ICMS exemption totals. Only top-level items count toward ItemsTotal and the
 * exemption, but any remaining item, child or not, adds its ItemValue to the service base unless
 * its own product or its parent's product is marked exempt.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Services.Base.Interfaces;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Domain.Services.Orders.CreateAndUpdate.Helpers
{
    /// <summary>
    /// Helper especializado para cálculos de totais de comanda
    /// </summary>
    public class OrderCalculationHelper(IReadOnlyOrderItemRepository orderItemRepository, IConfigurationService configurationService)
    {
        #region Fields
        private readonly IReadOnlyOrderItemRepository _orderItemRepository = orderItemRepository;
        private readonly IConfigurationService _configurationService = configurationService;
        #endregion Fields

        #region Public Methods
        /// <summary>
        /// Calcula totais de uma comanda com base nos itens
        /// </summary>
        public async Task<OrderTotalsResult> CalculateOrderTotalsAsync(int orderId, decimal serviceTaxPercentage, decimal discountPercentage)
        {
            var result = new OrderTotalsResult();

            // Soft-deleted items are filtered out here, so they never reach any total or the
            // parent lookup in ShouldConsiderServiceTax.
            var allItems = (await _orderItemRepository.GetOrderItemsByOrderIdAsync(orderId)).Where(item => item.DeleteDate == null).ToList();
            // Only items without a ParentId count toward ItemsTotal, so complements and combo
            // children add nothing to it.
            var activeItems = allItems.Where(item => item.ParentId == null).ToList();

            result.ItemsTotal = activeItems.Sum(item => item.TotalValue);

            foreach (var item in allItems)
            {
                if (item.ParentId == null && item.IcmsExemptionLowersInvoice == 1)
                {
                    result.IcmsExemptionTotal += item.IcmsExemptionValue ?? 0;
                }

                // Unlike ItemsTotal, child items are checked here too, so their ItemValue can
                // enter the service base.
                if (ShouldConsiderServiceTax(item, allItems))
                {
                    result.ServiceCalculationBase += item.ItemValue ?? 0;
                }
            }

            // A percentage of zero or below leaves the fee at its default of 0.
            if (serviceTaxPercentage > 0)
            {
                result.ServiceFeeTotal = CalculatePercentageValue(result.ServiceCalculationBase, serviceTaxPercentage);
            }

            if (discountPercentage > 0)
            {
                // The discount is taken from ItemsTotal, not from the service base.
                result.DiscountTotal = CalculatePercentageValue(result.ItemsTotal, discountPercentage);
            }

            // For example, items 100, fee 10, discount 5 and exemption 2 give 100 + 10 - 5 - 2 =
            // 103.
            result.TotalValue = result.ItemsTotal + result.ServiceFeeTotal - result.DiscountTotal - result.IcmsExemptionTotal;

            return result;
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Verifica se um item deve ser considerado para calculo de taxa de serviço
        /// </summary>
        private static bool ShouldConsiderServiceTax(OrderItem item, List<OrderItem> activeItems)
        {
            // Se o produto em si é marcado como ServiceTaxExempt = 'S'
            if (item.ProductDetail?.Product?.ServiceTaxExempt == 'S')
                return false;

            // Se é um child, verifica o parent quanto a ServiceTaxExempt
            if (item.OrderItemTypeId == (int)OrderItemTypes.Complement || item.OrderItemTypeId == (int)OrderItemTypes.ComboItem)
            {
                // The parent is searched only among non-deleted items; if it is missing,
                // parentItem is null and the child stays taxable.
                var parentItem = activeItems.FirstOrDefault(i => i.Id == item.ParentId);
                if (parentItem?.ProductDetail?.Product?.ServiceTaxExempt == 'S')
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Calculo do percentual
        /// </summary>
        private static decimal CalculatePercentageValue(decimal total, decimal percentage)
        {
            // Math.Round on a decimal rounds midpoints to even, so 123.45 at 10% gives 12.345,
            // which becomes 12.34.
            return Math.Round(total * (percentage / 100), 2);
        }
        #endregion Private Methods
    }

    /// <summary>
    /// Resultado dos cálculos de totais da comanda
    /// </summary>
    public class OrderTotalsResult
    {
        public decimal ItemsTotal { get; set; }
        public decimal ServiceCalculationBase { get; set; }
        public decimal ServiceFeeTotal { get; set; }
        public decimal DiscountTotal { get; set; }
        public decimal IcmsExemptionTotal { get; set; }
        public decimal TipItemsTotal { get; set; }
        public decimal NonTipItemsTotal { get; set; }
        public decimal TotalValue { get; set; }
    }
}
