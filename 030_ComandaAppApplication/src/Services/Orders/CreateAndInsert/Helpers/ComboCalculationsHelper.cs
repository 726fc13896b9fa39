/*
 * Prices the chosen items of a combo: it loads the combo's product detail, collects the options of
 * all its combo items that are not deleted, and checks each requested item against them by
 * ComboItemId and ProductDetailId. Each accepted item is priced at the option's PriceInCombo
 * rather than its sale price, and its complements are priced through
 * CalculationsHelper.CalculateComplementFlavorsAsync. The item total then adds the rounded
 * complement sum to price × quantity.
 */
using ComandaApp.Application.Common.Aggregates;
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Exception;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers
{
    public class ComboCalculationsHelper
    {
        private readonly IReadOnlyProductRepository _productRepository;
        private readonly CalculationsHelper _calculationsHelper;

        public ComboCalculationsHelper(
            IReadOnlyProductRepository productRepository,
            CalculationsHelper calculationsHelper)
        {
            _productRepository = productRepository;
            _calculationsHelper = calculationsHelper;
        }

        /// <summary>
        /// Results keep the order of the requested items; any invalid, missing or unavailable item
        /// throws and aborts the whole calculation.
        /// </summary>
        public async Task<List<ComboItemCalculationAggregates>> CalculateComboItemsAsync(
            List<ComboItemRequest> comboItems,
            int productDetailId)
        {
            var calculations = new List<ComboItemCalculationAggregates>();

            var productDetail = await _productRepository.GetProductDetailsIdAsync(productDetailId);
            if (productDetail == null)
            {
                throw ConsumerException.NotFound($"Combo não encontrado: {productDetailId}");
            }

            // Options of every combo item are flattened into one list, so the lookup below must
            // match on both ComboItemId and ProductDetailId; options carrying a DeleteDate are
            // excluded, making a deleted option fail as invalid.
            var comboItemOptions = productDetail.ComboItems
                .SelectMany(ci => ci.ComboItemOptions)
                .Where(cio => !cio.DeleteDate.HasValue)
                .ToList();

            foreach (var comboItem in comboItems)
            {
                var selectedOption = comboItemOptions.FirstOrDefault(cio =>
                    cio.ComboItemId == comboItem.ComboItemId &&
                    cio.ProductDetailId == comboItem.ProductDetailId);

                if (selectedOption == null)
                {
                    throw ConsumerException.BadRequest(
                        $"Opção inválida para o combo. ComboItemId: {comboItem.ComboItemId}, ProductDetailId: {comboItem.ProductDetailId}");
                }

                var itemProductDetail = await _productRepository.GetProductDetailsIdAsync(comboItem.ProductDetailId);
                if (itemProductDetail == null)
                {
                    throw ConsumerException.NotFound($"Produto do combo não encontrado: {comboItem.ProductDetailId}");
                }

                // Availability is checked on the chosen item's product detail; the combo detail
                // loaded above is only used for its option list.
                ValidateProductAvailability(itemProductDetail);

                var unitPrice = selectedOption.PriceInCombo;

                var complementCalculations = await _calculationsHelper
                    .CalculateComplementFlavorsAsync(comboItem.Complements);

                // Complement totals are already rounded individually; the sum is rounded again to
                // cents and is added once, not multiplied by the item quantity.
                var complementSum = Math.Round(complementCalculations.Sum(c => c.TotalPrice), 2, MidpointRounding.AwayFromZero);
                
                // Example: PriceInCombo 5.00, quantity 2, complements 1.50 and 0.75 give ItemPrice
                // 10.00, ComplementSum 2.25 and TotalPrice 12.25.
                calculations.Add(new ComboItemCalculationAggregates
                {
                    ComboItemId = comboItem.ComboItemId,
                    ProductDetail = itemProductDetail,
                    UnitPrice = unitPrice,
                    CostPrice = itemProductDetail.CostPrice ?? 0,
                    Quantity = comboItem.Quantity,
                    ItemPrice = Math.Round(unitPrice * comboItem.Quantity, 2, MidpointRounding.AwayFromZero),
                    ComplementSum = complementSum,
                    TotalPrice = Math.Round((unitPrice * comboItem.Quantity) + complementSum, 2, MidpointRounding.AwayFromZero),
                    ComplementCalculations = complementCalculations,
                    FreeObservation = comboItem.FreeObservation
                });
            }

            return calculations;
        }

        /// <summary>
        /// Same rules and order as CalculationsHelper's check: discontinued first, then deleted,
        /// then paused, and the first match throws BadRequest.
        /// </summary>
        private static void ValidateProductAvailability(ProductDetail productDetail)
        {
            if (productDetail.Product?.Discontinued == 'S') // 'S' = Discontinued
            {
                throw ConsumerException.BadRequest("Produto descontinuado: " + productDetail.Product.Name);
            }

            if (productDetail.DeleteDate.HasValue)
            {
                throw ConsumerException.BadRequest("Produto deletado: " + (productDetail.Product?.Name ?? "Produto"));
            }

            if (productDetail.PausedDate.HasValue)
            {
                throw ConsumerException.BadRequest("Produto pausado: " + (productDetail.Product?.Name ?? "Produto"));
            }
        }
    }
}
