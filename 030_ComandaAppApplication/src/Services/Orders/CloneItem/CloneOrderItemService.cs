/*
 * Rebuilds a CreateOrderRequest from one item already stored on an order, reproducing the item's
 * tree of complements, child items, flavors and combo parts. CloneOrderItemAsync checks that the
 * item belongs to the order, then fills the request from the order header and a single item whose
 * shape depends on the stored item type. Child rows are fetched level by level from the order item
 * repository, one query per parent. Ids that cannot be resolved become 0. Nothing is written; the
 * caller only receives a request object.
 */
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Exception;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.Services.Orders.CloneItem
{
    public class CloneOrderItemService : ICloneOrderItemService
    {
        private readonly IReadOnlyOrderItemRepository _orderItemRepository;

        public CloneOrderItemService(IReadOnlyOrderItemRepository orderItemRepository)
        {
            _orderItemRepository = orderItemRepository;
        }

        /// <summary>
        /// Throws not found when the item does not exist, and bad request when it belongs to
        /// another order, so an item id cannot be cloned through a different order id.
        /// </summary>
        public async Task<CreateOrderRequest> CloneOrderItemAsync(int orderId, int orderItemId)
        {
            var originalItem = await _orderItemRepository.GetOrderItemWithAllRelationsAsync(orderItemId)
                ?? throw ConsumerException.NotFound($"Item {orderItemId} não encontrado");

            if (originalItem.OrderId != orderId)
                throw ConsumerException.BadRequest($"Item {orderItemId} não pertence ao pedido {orderId}");

            return await ReconstructCreateOrderJsonAsync(originalItem);
        }

        /// <summary>
        /// Header fields come from the order, and a missing order id or table number becomes 0.
        /// Observation is filled from the order's Name, or empty when that is null. Items always
        /// holds exactly one entry.
        /// </summary>
        private async Task<CreateOrderRequest> ReconstructCreateOrderJsonAsync(Domain.Entities.OrderItem originalItem)
        {
            var order = originalItem.Order;

            var request = new CreateOrderRequest
            {
                OrderId = originalItem.OrderId ?? 0,
                NumberTable = order.Number ?? 0,
                PeopleQuantity = order.PeopleQuantity,
                ClientContactId = order.ClientContactId,
                Observation = order.Name ?? string.Empty,
                Items = new List<OrderItemRequest>()
            };

            var itemRequest = await ReconstructOrderItemJsonAsync(originalItem);
            request.Items.Add(itemRequest);

            return request;
        }

        /// <summary>
        /// Customized product sizes and combos each have their own rebuild; every other type,
        /// including unlisted ones, is treated as a standard product.
        /// </summary>
        private async Task<OrderItemRequest> ReconstructOrderItemJsonAsync(Domain.Entities.OrderItem originalItem)
        {
            var isCustomized = originalItem.OrderItemTypeId == (int)OrderItemTypes.CustomizedProductSize;
            var isCombo = originalItem.OrderItemTypeId == (int)OrderItemTypes.Combo;

            if (isCustomized)
            {
                return await ReconstructCustomizedProductAsync(originalItem);
            }
            else if (isCombo)
            {
                return await ReconstructComboAsync(originalItem);
            }
            else
            {
                return await ReconstructStandardProductAsync(originalItem);
            }
        }

        /// <summary>
        /// Quantity is always 1 whatever the stored quantity is, and unlike the standard path,
        /// ProductId is not set here. Children are split three ways: FractionedProduct rows become
        /// flavors, Complement rows become complements, and everything else becomes a child item.
        /// </summary>
        private async Task<OrderItemRequest> ReconstructCustomizedProductAsync(Domain.Entities.OrderItem agrupador)
        {
            var item = new OrderItemRequest
            {
                ProductDetailId = agrupador.ProductDetailId ?? 0,
                Quantity = 1,
                ProductTypeId = agrupador.ProductDetail?.Product?.ProductTypeId ?? 0,
                FreeObservation = agrupador.Details,
                Complements = new List<ComplementRequest>(),
                ChildItems = new List<ChildItemRequest>(),
                CustomFlavors = new List<FlavorRequest>()
            };

            // Children are fetched by parent id from the repository rather than read from
            // navigation properties on the item.
            var childItems = await _orderItemRepository.GetChildItemsByParentIdAsync(agrupador.Id);

            foreach (var child in childItems)
            {
                if (child.OrderItemTypeId == (int)OrderItemTypes.FractionedProduct)
                {
                    var flavor = await ReconstructFlavorAsync(child);
                    item.CustomFlavors.Add(flavor);
                }
                else if (child.OrderItemTypeId == (int)OrderItemTypes.Complement)
                {
                    var complement = await ReconstructComplementAsync(child);
                    item.Complements.Add(complement);
                }
                else
                {
                    var childItem = await ReconstructChildItemAsync(child);
                    item.ChildItems.Add(childItem);
                }
            }

            return item;
        }

        /// <summary>
        /// Standard products sort children into only two groups, complements and child items, so a
        /// FractionedProduct child would land in ChildItems here. Quantity is fixed at 1.
        /// </summary>
        private async Task<OrderItemRequest> ReconstructStandardProductAsync(Domain.Entities.OrderItem originalItem)
        {
            var item = new OrderItemRequest
            {
                ProductId = originalItem.ProductDetail?.Product?.Id ?? 0,
                ProductDetailId = originalItem.ProductDetailId ?? 0,
                Quantity = 1,
                ProductTypeId = originalItem.ProductDetail?.Product?.ProductTypeId ?? 0,
                FreeObservation = originalItem.Details,
                Complements = new List<ComplementRequest>(),
                ChildItems = new List<ChildItemRequest>(),
                CustomFlavors = new List<FlavorRequest>()
            };

            var childItems = await _orderItemRepository.GetChildItemsByParentIdAsync(originalItem.Id);

            foreach (var child in childItems)
            {
                if (child.OrderItemTypeId == (int)OrderItemTypes.Complement)
                {
                    var complement = await ReconstructComplementAsync(child);
                    item.Complements.Add(complement);
                }
                else
                {
                    var childItem = await ReconstructChildItemAsync(child);
                    item.ChildItems.Add(childItem);
                }
            }

            return item;
        }

        /// <summary>
        /// The combo header gets ProductId 0 and the combo product type. Only ComboItem children
        /// are rebuilt; any other child type under the combo is skipped.
        /// </summary>
        private async Task<OrderItemRequest> ReconstructComboAsync(Domain.Entities.OrderItem agrupador)
        {
            var item = new OrderItemRequest
            {
                ProductId = 0,
                ProductDetailId = agrupador.ProductDetailId ?? 0,
                Quantity = 1,
                ProductTypeId = (int)ProductTypes.Combo,
                FreeObservation = agrupador.Details,
                Complements = new List<ComplementRequest>(),
                ChildItems = new List<ChildItemRequest>(),
                CustomFlavors = new List<FlavorRequest>(),
                ComboItems = new List<ComboItemRequest>()
            };

            var childItems = await _orderItemRepository.GetChildItemsByParentIdAsync(agrupador.Id);

            foreach (var child in childItems)
            {
                if (child.OrderItemTypeId != (int)OrderItemTypes.ComboItem)
                    continue;

                // The combo header row is passed along so the slot id can be inferred from the
                // combo's own definition.
                var comboItem = await ReconstructComboItemAsync(agrupador, child);
                item.ComboItems.Add(comboItem);
            }

            return item;
        }

        /// <summary>
        /// Only Complement rows one level below a combo part are kept; other sub-children are
        /// ignored. A missing quantity counts as 1, and the int cast drops any fractional part.
        /// </summary>
        private async Task<ComboItemRequest> ReconstructComboItemAsync(
            Domain.Entities.OrderItem agrupador, 
            Domain.Entities.OrderItem comboItemOrderItem)
        {
            var productId = comboItemOrderItem.ProductDetail?.Product?.Id ?? 0;
            var comboItemId = await InferComboItemIdAsync(agrupador, comboItemOrderItem);

            var comboItem = new ComboItemRequest
            {
                ComboItemId = comboItemId,
                ProductId = productId,
                ProductDetailId = comboItemOrderItem.ProductDetailId ?? 0,
                Quantity = (int)(comboItemOrderItem.Quantity ?? 1),
                FreeObservation = comboItemOrderItem.Details,
                Complements = new List<ComplementCommonRequest>()
            };

            var subChildren = await _orderItemRepository.GetChildItemsByParentIdAsync(comboItemOrderItem.Id);

            foreach (var subChild in subChildren)
            {
                var subProductId = subChild.ProductDetail?.Product?.Id ?? 0;

                if (subChild.OrderItemTypeId == (int)OrderItemTypes.Complement)
                {
                    comboItem.Complements.Add(new ComplementCommonRequest
                    {
                        ProductId = subProductId,
                        ProductDetailId = subChild.ProductDetailId ?? 0,
                        Quantity = (int)(subChild.Quantity ?? 1)
                    });
                }
            }

            return comboItem;
        }

        /// <summary>
        /// Finds which combo slot this part was chosen for. It returns 0 when either detail id is
        /// missing, the combo detail has no combo items, or no slot matches. The combo's detail
        /// comes from the loaded navigation if present, otherwise from the repository. Both passes
        /// below skip deleted slots and deleted options, and the first slot in list order that
        /// matches wins.
        /// </summary>
        private async Task<int> InferComboItemIdAsync(
            Domain.Entities.OrderItem agrupador,
            Domain.Entities.OrderItem comboItemOrderItem)
        {
            if (!agrupador.ProductDetailId.HasValue || !comboItemOrderItem.ProductDetailId.HasValue)
            {
                return 0;
            }

            var productDetail = agrupador.ProductDetail 
                ?? await _orderItemRepository.GetProductDetailWithComboItemsAsync(agrupador.ProductDetailId.Value);

            if (productDetail?.ComboItems == null || !productDetail.ComboItems.Any())
            {
                return 0;
            }

            // A missing unit value is compared as 0. Example: slot A offers detail 7 at price 5
            // and slot B offers detail 7 at price 0. A part with detail 7 and unit 0 matches B in
            // the first pass. With unit 3 no price matches, so the second pass returns A, the
            // first slot listed.
            var unitPrice = comboItemOrderItem.UnitValue ?? 0;

            // Primeiro: Match exato por ProductDetailId + UnitValue (MAIS PRECISO)
            foreach (var comboItem in productDetail.ComboItems.Where(ci => !ci.DeleteDate.HasValue))
            {
                var matchingOption = comboItem.ComboItemOptions.FirstOrDefault(cio => 
                    cio.ProductDetailId == comboItemOrderItem.ProductDetailId.Value && 
                    cio.PriceInCombo == unitPrice &&
                    !cio.DeleteDate.HasValue);

                if (matchingOption != null)
                    return comboItem.Id;
            }

            // Segundo: Match apenas por ProductDetailId (se valor for diferente)
            foreach (var comboItem in productDetail.ComboItems.Where(ci => !ci.DeleteDate.HasValue))
            {
                var matchingOption = comboItem.ComboItemOptions.FirstOrDefault(cio => 
                    cio.ProductDetailId == comboItemOrderItem.ProductDetailId.Value && 
                    !cio.DeleteDate.HasValue);

                if (matchingOption != null)
                    return comboItem.Id;
            }

            return 0;
        }

        /// <summary>
        /// The flavor quantity is copied without the int cast used elsewhere and requires a stored
        /// value, since Value throws InvalidOperationException when Quantity is null. Only
        /// Complement sub-rows are kept, and one without its own quantity takes the flavor's
        /// quantity.
        /// </summary>
        private async Task<FlavorRequest> ReconstructFlavorAsync(Domain.Entities.OrderItem flavorItem)
        {
            var flavor = new FlavorRequest
            {
                ProductId = flavorItem.ProductDetail?.Product?.Id ?? 0,
                ProductDetailId = flavorItem.ProductDetailId ?? 0,
                Quantity = flavorItem.Quantity.Value,
                FreeObservation = flavorItem.Details,
                ComplementFlavors = new List<ComplementCommonRequest>()
            };

            var subChildren = await _orderItemRepository.GetChildItemsByParentIdAsync(flavorItem.Id);

            foreach (var subChild in subChildren)
            {
                if (subChild.OrderItemTypeId == (int)OrderItemTypes.Complement)
                {
                    flavor.ComplementFlavors.Add(new ComplementCommonRequest
                    {
                        ProductId = subChild.ProductDetail?.Product?.Id ?? 0,
                        ProductDetailId = subChild.ProductDetailId ?? 0,
                        Quantity = subChild.Quantity ?? flavor.Quantity
                    });
                }
            }

            return flavor;
        }

        /// <summary>
        /// The wizard option recorded for the row supplies the question and option ids; when none
        /// is recorded, both are 0. A missing quantity counts as 1.
        /// </summary>
        private async Task<ComplementRequest> ReconstructComplementAsync(Domain.Entities.OrderItem complementItem)
        {
            var productId = complementItem.ProductDetail?.Product?.Id ?? 0;
            var wizardOption = await _orderItemRepository.GetWizardOptionByItemIdAsync(complementItem.Id);
            return new ComplementRequest
            {
                ProductId = productId,
                ProductDetailId = complementItem.ProductDetailId ?? 0,
                Quantity = (int)(complementItem.Quantity ?? 1),
                QuestionId = wizardOption?.WizardOption.WizardQuestionId ?? 0,
                OptionId = wizardOption?.WizardOptionId ?? 0
            };
        }

        /// <summary>
        /// Uses the same mapping as ReconstructComplementAsync, plus the row's free observation,
        /// which complements do not carry.
        /// </summary>
        private async Task<ChildItemRequest> ReconstructChildItemAsync(Domain.Entities.OrderItem childItem)
        {
            var productId = childItem.ProductDetail?.Product?.Id ?? 0;
            var wizardOption = await _orderItemRepository.GetWizardOptionByItemIdAsync(childItem.Id);

            return new ChildItemRequest
            {
                ProductId = productId,
                ProductDetailId = childItem.ProductDetailId ?? 0,
                Quantity = (int)(childItem.Quantity ?? 1),
                QuestionId = wizardOption?.WizardOption.WizardQuestionId ?? 0,
                OptionId = wizardOption?.WizardOptionId ?? 0,
                FreeObservation = childItem.Details
            };
        }
    }
}
