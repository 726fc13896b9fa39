/*
 * Records stock exits for a sold order item: first its own product detail when that detail is
 * stock controlled, then each input listed on its product sheet. Each exit is written as a
 * StockMovement and saved at once, and the new current stock is then written through the product
 * repository from the stock value read before the movement. ProcessStockMovementAsync is the entry
 * point, and it builds the observation text that both private steps reuse. An input can also send
 * a minimum-stock message on the queue when the configuration service's flag is on.
 */
using ComandaApp.Domain.Common.Extensions;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Domain.Services.Base.Interfaces;

namespace ComandaApp.Domain.Services.Orders.CreateAndUpdate.Helpers;

/// <summary>
/// Helper responsável por processar movimentações de estoque
/// </summary>
public class StockMovementHelper
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly IReadOnlyProductRepository _productRepository;
    private readonly IMessageQueueService _messageQueue;
    private readonly IConfigurationService _configurationService;

    public StockMovementHelper(
        IUnitOfWork unitOfWork,
        IReadOnlyProductRepository productRepository,
        IMessageQueueService messageQueue,
        IConfigurationService configurationService)
    {
        _unitOfWork = unitOfWork;
        _productRepository = productRepository;
        _messageQueue = messageQueue;
        _configurationService = configurationService;
    }

    /// <summary>
    /// Processa movimentação de estoque para um item
    /// </summary>
    public async Task ProcessStockMovementAsync(OrderItem item, int userId, DateTime registrationDate)
    {
        // Items without a product detail, or whose detail is not found, move no stock at all,
        // inputs included.
        if (!item.ProductDetailId.HasValue)
            return;

        var productDetail = await _productRepository.GetProductDetailsIdAsync(
            item.ProductDetailId.Value);

        if (productDetail == null)
            return;

        // Example: a complement named Bacon on order 42 gives 'Venda de complemento Bacon do
        // pedido 42'.
        var complementText = item.OrderItemTypeId == (int)OrderItemTypes.Complement ? "complemento " : "";
        var observation = $"Venda de {complementText}{item.ProductName} do pedido {item.OrderId}";

        // Atualizar o estoque do item (se estoque controlado)
        if (productDetail.StockControlled)
        {
            // Only this step depends on StockControlled; the product sheet step below runs either
            // way.
            await CreateStockMovementAsync(item, productDetail, observation, userId, registrationDate);
        }

        // Processar fichas técnicas (insumos)
        await ProcessProductSheetStockAsync(item, observation, userId, registrationDate);
    }

    /// <summary>
    /// Cria movimentação de estoque do produto principal
    /// </summary>
    private async Task CreateStockMovementAsync(
        OrderItem item,
        ProductDetail productDetail,
        string observation,
        int userId,
        DateTime registrationDate)
    {
        // The sign of the item quantity is dropped, so -2 and 2 both take out 2 units, and a null
        // or zero quantity records nothing.
        var quantity = Math.Abs(item.Quantity.GetValueOrDefault());
        if (quantity <= 0)
            return;

        // A null current stock counts as 0 and the final quantity may go negative: stock 10 and
        // quantity 3 give a movement of -3 and a final 7, while stock 0 gives a final -3.
        var currentStock = productDetail.CurrentStock.GetValueOrDefault();

        var stockMovement = new StockMovement
        {
            ProductDetailId = productDetail.Id,
            UserId = userId,
            OrderItemId = item.Id,
            Observation = observation.Truncate(255),
            Type = "S",
            InitialQuantity = currentStock,
            Quantity = -Math.Abs(quantity),
            FinalQuantity = currentStock - Math.Abs(quantity),
            InsertDate = registrationDate
        };

        await _unitOfWork.AddWithoutCommitAsync(stockMovement);
        await _unitOfWork.SaveChangesAsync();

        // The new stock comes from the value loaded with the product detail, not from a fresh
        // read, and is written only after the movement has been saved.
        var newStock = currentStock - Math.Abs(quantity);
        await _productRepository.UpdateCurrentStockAsync(productDetail.Id, newStock);
    }

    /// <summary>
    /// Processa movimentações de estoque das fichas técnicas (insumos)
    /// </summary>
    private async Task ProcessProductSheetStockAsync(
        OrderItem item,
        string observation,
        int userId,
        DateTime registrationDate)
    {
        if (!item.ProductDetailId.HasValue)
            return;

        var productSheets = await _productRepository.ListProductSheet(
            item.ProductDetailId.Value,
            ProductTypes.Inputs);

        if (productSheets.Count == 0)
            return;

        // The notification flag is read once and applies to every input of this item.
        var notifyMinStock = await _configurationService.NotificaEstoqueMinimoAsync();

        foreach (var sheet in productSheets)
        {
            var allowStockExit = true;

            // Verificar se ingrediente foi removido
            var orderItemSheet = await _productRepository.GetRemovedOrderItemSheet(
                item.Id,
                sheet.ProductDetailItemCode);

            // A removed-ingredient record stops the exit only while its UpdateDate is empty; it is
            // stamped here, so a later pass for the same item and ingredient finds it dated and
            // deducts the input.
            if (orderItemSheet != null)
            {
                if (!orderItemSheet.UpdateDate.HasValue)
                {
                    orderItemSheet.UpdateDate = DateTime.Now;
                    await _unitOfWork.UpdateAsync(orderItemSheet);
                    allowStockExit = false;
                }
            }

            if (!allowStockExit)
                continue;

            var inputProduct = await _productRepository.GetProductDetailsIdAsync(
                sheet.ProductDetailItemCode);

            // Inputs that are missing or not stock controlled are skipped without a movement.
            if (inputProduct?.StockControlled != true)
                continue;

            // Example: item quantity 2 and sheet quantity 3 require 6, so stock 20 gives a
            // movement of -6 and a final 14; unlike the main product, the item quantity keeps its
            // sign, and nulls count as 0.
            var requiredQuantity = (item.Quantity ?? 0) * (sheet.Quantity ?? 0);
            var currentStock = inputProduct.CurrentStock ?? 0;

            var stockMovement = new StockMovement
            {
                ProductDetailId = sheet.ProductDetailItemCode,
                UserId = userId,
                OrderItemId = item.Id,
                Observation = observation.Truncate(255),
                Type = "S",
                InitialQuantity = currentStock,
                Quantity = -requiredQuantity,
                FinalQuantity = currentStock - requiredQuantity,
                InsertDate = registrationDate
            };

            await _unitOfWork.AddWithoutCommitAsync(stockMovement);
            await _unitOfWork.SaveChangesAsync();

            var newStock = currentStock - requiredQuantity;

            // Notificar se estoque mínimo atingido
            if (newStock <= inputProduct.MinimumStock && 
                inputProduct.MinimumStock.HasValue &&
                notifyMinStock)
            {
                // Example: MinimumStock 5 and a new stock of 4 send the product name with 4, while
                // a null MinimumStock or a disabled flag sends nothing.
                await _messageQueue.StockMinimum(inputProduct.Product.Name, newStock);
            }

            // The stock write follows the message, so the message carries the value about to be
            // stored.
            await _productRepository.UpdateCurrentStockAsync(sheet.ProductDetailItemCode, newStock);
        }
    }
}
