/*
 * Records stock exits when an order item is sold. It loads the item's product detail and builds a
 * sale observation. If the product is stock-controlled, it deducts the sold quantity from it, and
 * then it separately deducts each input listed in the product's sheet. Each deduction truncates to
 * four decimals and checks a negative-stock setting. It then writes a StockMovement of type "S",
 * saves it, updates the current stock through the repository, and may queue a minimum-stock
 * message.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Exception;
using ComandaApp.Application.Common.Extensions;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers
{
    /// <summary>
    /// Helper responsável por processar movimentação de estoque ao adicionar itens de pedido.
    /// </summary>
    public class StockMovementHelper
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly IReadOnlyProductRepository _productRepository;
        private readonly Base.Interfaces.IMessageQueueService _messageQueue;
        private readonly Base.Interfaces.IConfigurationService _configurationService;

        public StockMovementHelper(
            IUnitOfWork unitOfWork,
            IReadOnlyProductRepository productRepository,
            Base.Interfaces.IMessageQueueService messageQueue,
            Base.Interfaces.IConfigurationService configurationService)
        {
            _unitOfWork = unitOfWork;
            _productRepository = productRepository;
            _messageQueue = messageQueue;
            _configurationService = configurationService;
        }

        /// <summary>
        /// Processa movimentação de estoque para um item do pedido.
        /// </summary>
        /// <param name="orderItem">Item do pedido</param>
        /// <param name="userId">ID do usuário</param>
        /// <param name="serverDateTime">Data/hora do servidor</param>
        public async Task ProcessStockMovementAsync(OrderItem orderItem, int userId, DateTime serverDateTime)
        {
            // An item without a product detail, or with one the repository cannot find, moves no
            // stock at all, inputs included.
            if (orderItem.ProductDetailId == null)
                return;

            var productDetail = await _productRepository.GetProductDetailsIdAsync(orderItem.ProductDetailId.Value);
            if (productDetail == null)
                return;

            // Example: a complement named Bacon in order 42 gives "Venda de complemento Bacon do
            // pedido 42".
            string complement = orderItem.OrderItemTypeId == (int)OrderItemTypes.Complement ? "complemento " : "";
            string observation = $"Venda de {complement}{orderItem.ProductName} do pedido {orderItem.OrderId}";

            if (productDetail.Product?.StockControlled == 'S')
            {
                await ProcessProductStockAsync(orderItem, productDetail, observation, userId, serverDateTime);
            }


            // Inputs are deducted whether or not the sold product itself is stock-controlled.
            await ProcessProductSheetStockAsync(orderItem, observation, userId, serverDateTime);

        }

        private async Task ProcessProductStockAsync(
            OrderItem orderItem,
            ProductDetail productDetail,
            string observation,
            int userId,
            DateTime serverDateTime)
        {
            // The absolute value is used, so a negative quantity still deducts. A zero or null
            // quantity writes nothing.
            decimal quantity = Math.Abs(orderItem.Quantity ?? 0);
            if (quantity <= 0) return;

            decimal currentStock = productDetail.CurrentStock ?? 0;

            decimal newStock = currentStock - quantity;

            // Truncates toward zero at four decimals. Example: 10 − 0.33335 = 9.66665 becomes
            // 9.6666.
            newStock = Math.Truncate(newStock * 10000) / 10000;

            // This is the products setting; inputs use a separate one.
            bool allowNegativeStock = await _configurationService.PermiteEstoqueNegativoProdutosAsync();

            // The bad-request error names the product and is raised before any movement row is
            // written for it.
            if (newStock < 0 && !allowNegativeStock)
                throw ConsumerException.BadRequest(
                    string.Format(ResourceErrorMessages.NEGATIVE_STOCK_NOT_ALLOWED, productDetail.Product?.Name ?? "Produto"));

            // Quantity is stored negative next to the stock before and after, so each row shows
            // the full change.
            var stockMovement = new StockMovement
            {
                ProductDetailId = productDetail.Id,
                UserId = userId,
                OrderItemId = orderItem.Id,
                Observation = Common.Extensions.StringExtensions.Truncate(observation, 255),
                Type = "S",
                InitialQuantity = currentStock,
                Quantity = -Math.Abs(quantity),
                FinalQuantity = newStock,
                InsertDate = serverDateTime
            };

            // The movement is saved first, and the stock column is then updated through a separate
            // repository call.
            await _unitOfWork.AddWithoutCommitAsync(stockMovement);
            await _unitOfWork.SaveChangesAsync();

            await _productRepository.UpdateCurrentStockAsync(productDetail.Id, newStock);

            bool notifyMinStock = await _configurationService.NotificaEstoqueMinimoAsync();
            // A message is sent whenever the new stock is at or below the minimum, not only on
            // first crossing. Example: with minimum 5, going from 6 to 4 notifies, and going from
            // 4 to 3 notifies again.
            if (notifyMinStock && productDetail.MinimumStock.HasValue)
            {
                decimal minStock = productDetail.MinimumStock.Value;

                if (newStock <= minStock)
                {
                    // Product is non-null here because the stock-controlled check passed.
                    await _messageQueue.StockMinimum(productDetail.Product.Name, newStock);
                }
            }
        }

        private async Task ProcessProductSheetStockAsync(
            OrderItem orderItem,
            string observation,
            int userId,
            DateTime serverDateTime)
        {
            if (orderItem.ProductDetailId == null)
                return;

            // Each sheet entry names an input by ProductDetailItemCode and gives its quantity per
            // unit sold.
            var productSheets = await _productRepository.ListProductSheet(
                orderItem.ProductDetailId.Value, ProductTypes.Inputs);

            if (productSheets.Count == 0)
                return;

            // Both settings are read once and used for every input of this item.
            bool notifyMinStock = await _configurationService.NotificaEstoqueMinimoAsync();
            bool allowNegativeStock = await _configurationService.PermiteEstoqueNegativoInsumosAsync();

            foreach (var sheet in productSheets)
            {
                bool allowStockExit = true;

                // An unstamped removal record for this item and input suppresses the exit once.
                // The record is stamped with local time rather than serverDateTime and updated,
                // and later calls then deduct that input normally.
                var removedOrderItemSheet = await _productRepository.GetRemovedOrderItemSheet(
                    orderItem.Id,
                    sheet.ProductDetailItemCode);

                if (removedOrderItemSheet != null)
                {
                    if (removedOrderItemSheet.UpdateDate == null)
                    {
                        removedOrderItemSheet.UpdateDate = DateTime.Now;
                        await _unitOfWork.UpdateAsync(removedOrderItemSheet);
                        allowStockExit = false;
                    }
                }

                if (allowStockExit)
                {
                    var inputProduct = await _productRepository.GetProductDetailsIdAsync(sheet.ProductDetailItemCode);

                    // Inputs that are not stock-controlled, or that cannot be found, are skipped
                    // silently.
                    if (inputProduct?.Product?.StockControlled == 'S')
                    {
                        // Usage is item quantity times sheet quantity, truncated to four decimals.
                        // Example: 2 × 0.33333 = 0.66666 becomes 0.6666. Unlike the product path,
                        // the sign is kept, so a negative item quantity gives negative usage and
                        // raises stock.
                        decimal qtusage = (orderItem.Quantity ?? 0) * (sheet.Quantity ?? 0);
                        qtusage = Math.Truncate(qtusage * 10000) / 10000;

                        decimal currentStock = inputProduct.CurrentStock ?? 0;
                        decimal newStock = currentStock - qtusage;

                        newStock = Math.Truncate(newStock * 10000) / 10000;

                        // Uses the inputs setting, and the error names the input.
                        if (newStock < 0 && !allowNegativeStock)
                            throw ConsumerException.BadRequest(
                                string.Format(ResourceErrorMessages.NEGATIVE_STOCK_NOT_ALLOWED, inputProduct.Product?.Name ?? "Insumo"));

                        var stockMovement = new StockMovement
                        {
                            ProductDetailId = sheet.ProductDetailItemCode,
                            UserId = userId,
                            OrderItemId = orderItem.Id,
                            Observation = Common.Extensions.StringExtensions.Truncate(observation, 255),
                            Type = "S",
                            InitialQuantity = currentStock,
                            Quantity = -qtusage,
                            FinalQuantity = newStock,
                            InsertDate = serverDateTime
                        };

                        await _unitOfWork.AddWithoutCommitAsync(stockMovement);
                        await _unitOfWork.SaveChangesAsync();

                        // Updates the input's stock by its own detail id, not the sold item's.
                        await _productRepository.UpdateCurrentStockAsync(sheet.ProductDetailItemCode, newStock);

                        if (notifyMinStock && inputProduct.MinimumStock.HasValue)
                        {
                            decimal minStock = inputProduct.MinimumStock.Value;

                            if (newStock <= minStock)
                            {
                                await _messageQueue.StockMinimum(inputProduct.Product.Name, newStock);
                            }
                        }
                    }
                }
            }
        }
    }
}
