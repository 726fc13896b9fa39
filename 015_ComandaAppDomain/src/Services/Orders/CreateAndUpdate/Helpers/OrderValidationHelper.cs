/*
 * Holds the checks that run before an order or its items are written: table availability and item
 * count on creation, order state before new items, product lookup, and whether a product can be
 * sold with enough stock. Each check throws a ConsumerException (BadRequest or NotFound) at the
 * first failing condition, so the order of the checks decides which message the caller gets. The
 * stock checks read two configuration flags, one allowing negative stock for inputs and one for
 * products, and also cover the inputs listed in the product's technical sheet.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Services.Base.Interfaces;
using ComandaApp.Exception;
using System;
using System.Threading.Tasks;

namespace ComandaApp.Domain.Services.Orders.CreateAndUpdate.Helpers
{
    /// <summary>
    /// Helper especializado para validações de comanda e produtos
    /// </summary>
    public class OrderValidationHelper(
        IReadOnlyOrderRepository orderRepository,
        IReadOnlyProductRepository productRepository,
        IConfigurationService configurationService)
    {
        #region Fields

        private readonly IReadOnlyOrderRepository _orderRepository = orderRepository;
        private readonly IReadOnlyProductRepository _productRepository = productRepository;
        private readonly IConfigurationService _configurationService = configurationService;

        #endregion Fields

        #region Validate

        /// <summary>
        /// Valida dados básicos da criação da order
        /// </summary>
        public async Task ValidateOrderCreationAsync(CreateOrUpdateOrderRequestDto requestDto)
        {
            // Any count above zero means the table or command number is already in use; this is
            // checked before the item list, so an unavailable table is reported even when the
            // request also has no items.
            if (await _orderRepository.CheckAvailabilityTableOrCommandsAsync(requestDto.NumberTable) > 0)
            {
                throw ConsumerException.BadRequest(string.Format(ResourceErrorMessages.TABLE_COMMAND_UNAVAILABLE, requestDto.NumberTable));
            }

            // A null item list and an empty one are both rejected.
            if (requestDto.Items == null || requestDto.Items.Count == 0)
            {
                throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_MIN_ONE_ITEM);
            }
        }

        /// <summary>
        /// Valida se a order foi criada para poder ser criado
        /// </summary>
        public async Task ValidateOrderForNewItemsAsync(
            int orderId,
            int numberTable)
        {
            // Validar numberTable para garantir que seja o mesmo da order
            var order = await _orderRepository.GetOrderByIdAsync(orderId, false)
                ?? throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);

            // A numberTable of zero or less skips the match, so the caller may omit it; for
            // example, order Number 12 passes with numberTable 0 but fails with 5.
            if (order.Number != numberTable && numberTable > 0)
            {
                throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_NUMBER_TABLE_MISMATCH);
            }

            // The remaining state checks run in a fixed order: closed, then deleted, then account
            // requested, so an order that is both closed and deleted reports only the closed
            // error.
            if (order.CloseDate != null)
            {
                throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ALREADY_CLOSED);
            }

            if (order.DeleteDate != null)
            {
                throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_DELETED);
            }

            if (order.RequestedAccount == 'S')
            {
                throw ConsumerException.BadRequest(ResourceErrorMessages.ACCOUNT_REQUESTED_REOPEN_TO_MODIFY);
            }

            // Delivery status is only inspected when OriginOrderId is 0 and a delivery record is
            // loaded; status "S" or "F" blocks new items, and any other status lets them through.
            if (order.OriginOrderId == 0 && order.Delivery != null)
            {
                if (order.Delivery.Status == "S")
                {
                    throw ConsumerException.BadRequest(ResourceErrorMessages.DELIVERY_OUT_FOR_DELIVERY);
                }
                if (order.Delivery.Status == "F")
                {
                    throw ConsumerException.BadRequest(ResourceErrorMessages.DELIVERY_COMPLETED);
                }
            }
        }

        /// <summary>
        /// Returns the detail only when its Product is also loaded, so later checks such as
        /// ValidateProductAvailabilityAsync can read productDetail.Product.Name directly; a missing
        /// detail and a detail without a product give different NotFound messages.
        /// </summary>
        public async Task<ProductDetail> GetAndValidateProductDetailAsync(int productDetailId)
        {
            var productDetail = await _productRepository.GetProductDetailsIdAsync(productDetailId);
            if (productDetail == null)
            {
                throw ConsumerException.NotFound(string.Format(ResourceErrorMessages.PRODUCT_DETAIL_ID_NOT_FOUND, productDetailId));
            }
            if (productDetail.Product == null)
            {
                throw ConsumerException.NotFound(string.Format(ResourceErrorMessages.PRODUCT_DETAIL_ID_INCOMPLETE, productDetailId));
            }
            return productDetail;
        }

        /// <summary>
        /// Valida se o produto pode ser vendido
        /// </summary>
        public async Task ValidateProductAvailabilityAsync(ProductDetail productDetail, int quantity)
        {
            // The cheap flag checks (discontinued, paused, no sale price) run first, and the stock
            // queries only run once all of them pass.
            if (productDetail.Product.Discontinued == 'S')
            {
                throw ConsumerException.BadRequest(string.Format(ResourceErrorMessages.PRODUCT_DISCONTINUED, productDetail.Product.Name));
            }

            // Any PausedDate value counts as paused, whatever date it holds.
            if (productDetail.PausedDate.HasValue) // Product is paused, pausedDate is populated when user input
            {
                throw ConsumerException.BadRequest(string.Format(ResourceErrorMessages.PRODUCT_TEMPORARILY_UNAVAILABLE, productDetail.Product.Name));
            }

            // A sale price of exactly zero is treated the same as a negative one.
            if (productDetail.SalePrice <= 0)
            {
                throw ConsumerException.BadRequest(string.Format(ResourceErrorMessages.PRODUCT_NO_SALE_PRICE, productDetail.Product.Name));
            }

            await ValidateStockAsync(productDetail, quantity);
        }

        /// <summary>
        /// Valida estoque - diferencia entre permissão de produtos e insumos
        /// </summary>
        private async Task ValidateStockAsync(ProductDetail productDetail, int quantity)
        {
            // Both flags are read even when stock is enough, because the inputs flag is also
            // passed on to the technical-sheet check.
            var allowNegativeStockInputs = await _configurationService.PermiteEstoqueNegativoInsumosAsync();

            var allowNegativeStockProduct = await _configurationService.PermiteEstoqueNegativoProdutosAsync();

            // Only stock-controlled details are compared, and a missing CurrentStock counts as 0;
            // for example, stock 2 with quantity 3 fails unless the matching flag allows negative
            // stock.
            if (productDetail.StockControlled && productDetail.CurrentStock.GetValueOrDefault() < quantity)
            {
                // ProductTypeId 3 selects the inputs flag, and any other value, including a
                // missing type that defaults to 0, selects the products flag.
                bool isInput = productDetail.Product.ProductTypeId.GetValueOrDefault() == 3;
                bool allowsNegative = isInput ? allowNegativeStockInputs : allowNegativeStockProduct;
                if (!allowsNegative)
                {
                    var reason = isInput
                        ? ResourceErrorMessages.PRODUCT_TYPE_INPUT
                        : ResourceErrorMessages.PRODUCT_TYPE_PRODUCT;
                    throw ConsumerException.BadRequest(string.Format(ResourceErrorMessages.NEGATIVE_STOCK_NOT_ALLOWED, reason, productDetail.Product.Name));
                }
            }
            // Validar estoque da ficha técnica (se aplicável)
            await ValidateProductSheetStockAsync(productDetail.Id, quantity, allowNegativeStockInputs);
        }

        /// <summary>
        /// Valida estoque de insumos da ficha técnica
        /// </summary>
        private async Task ValidateProductSheetStockAsync(int productDetailId, int quantity, bool allowNegativeStockInputs)
        {
            // Only sheet lines of the inputs type are listed, and a product without such lines
            // needs no further checks.
            var productSheets = await _productRepository.ListProductSheet(productDetailId, ProductTypes.Inputs);

            if (productSheets.Count == 0)
                return;

            foreach (var sheet in productSheets)
            {
                // Every sheet line must resolve to an existing detail, otherwise NotFound is
                // thrown before any stock is compared.
                var inputProduct = await _productRepository.GetProductDetailsIdAsync(sheet.ProductDetailItemCode) ?? throw ConsumerException.NotFound(string.Format(ResourceErrorMessages.INPUT_WITH_ID_NOT_FOUND, sheet.ProductDetailItemCode));

                if (inputProduct.StockControlled)
                {
                    // The requirement scales with the ordered quantity; for example, 3 items with
                    // a sheet quantity of 2 need 6, which fails against a stock of 5 when negative
                    // input stock is off. A missing sheet quantity counts as 0 and never fails.
                    var requiredQuantity = quantity * sheet.Quantity.GetValueOrDefault();
                    if (inputProduct.CurrentStock.GetValueOrDefault() < requiredQuantity && !allowNegativeStockInputs)
                    {
                        throw ConsumerException.BadRequest(string.Format(ResourceErrorMessages.NEGATIVE_STOCK_NOT_ALLOWED, ResourceErrorMessages.PRODUCT_TYPE_INPUT, inputProduct.Product.Name));
                    }
                }
            }
        }

        #endregion
    }
}
