/*
 * Builds an order-details response for an order found either by id or by table number. Both public
 * methods load the order and pass it to a shared private step. That step loads the order's items
 * and turns each item's free-text details into observation models keyed by item id. It then reads
 * the caller's permissions and the payment totals, and maps everything through the order's ToDto
 * extension. Observations are looked up within the category of the item's product detail: matches
 * become keyed entries, and the rest are kept as free text.
 */
using ComandaApp.Domain.Common.Mapper;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Responses;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Repositories.Payments;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Services.Orders.Interfaces;
using ComandaApp.Domain.Services.Authentication.Interfaces;


namespace ComandaApp.Domain.Services.Orders;

public class GetDetailsOrderService : IGetDetailsOrderService
{
    private readonly IReadOnlyOrderRepository _orderRepository;
    private readonly IReadOnlyOrderItemRepository _orderItemRepository;
    private readonly IReadOnlyPaymentRepository _paymentRepository;
    private readonly IReadOnlyProductRepository _productRepository;
    private readonly IReadOnlyObservationRepository _observationRepository;
    private readonly IPermissionService _permissionService;

    public GetDetailsOrderService(
        IReadOnlyOrderRepository orderRepository,
        IReadOnlyOrderItemRepository orderItemRepository,
        IReadOnlyPaymentRepository paymentRepository,
        IReadOnlyProductRepository productRepository,
        IReadOnlyObservationRepository observationRepository,
        IPermissionService permissionService)
    {
        _orderRepository = orderRepository;
        _orderItemRepository = orderItemRepository;
        _paymentRepository = paymentRepository;
        _productRepository = productRepository;
        _observationRepository = observationRepository;
        _permissionService = permissionService;
    }

    public async Task<OrderDetailsResponseDto> GetDetailsOrder(User user, int orderId)
    {
        // The id lookup asks for related data to be included; the table-number lookup below passes
        // no such flag, and the navigation properties read later are accessed with
        // null-conditional operators.
        var order = await _orderRepository.GetOrderByIdAsync(orderId, includes: true);
        // A missing order yields null rather than an exception, so callers must check the result.
        if (order == null) return null;

        return await GetOrderDetails(user, order);
    }

    public async Task<OrderDetailsResponseDto?> GetDetailsOrderByTableNumber(User user, int tableNumber)
    {
        var order = await _orderRepository.GetOrderByNumberAsync(tableNumber);
        if (order == null) return null;

        return await GetOrderDetails(user, order);
    }

    private async Task<OrderDetailsResponseDto?> GetOrderDetails(User user, Order order)
    {
        // The list holds both parent items and child items, where a child is any item with a
        // ParentId.
        var orderItems = await _orderItemRepository.GetOrderItemsByOrderIdAsync(order.Id);

        // Filtra apenas itens pai (sem ParentId) para calcular o total
        var parentItems = orderItems.Where(i => !i.ParentId.HasValue).ToList();

        // Maps an order item id to its resolved observations, for both parents and their direct
        // children, and is handed to ToDto.
        var observationResults = new Dictionary<int, ItemObservationDto>();

        foreach (var item in parentItems)
        {
            // A missing product detail id is passed on as 0 to the category lookup.
            var itemObservation = await CreateModelObservation(item.ProductDetailId ?? 0, item.Details);
            observationResults[item.Id] = itemObservation;

            // Processa observações dos filhos deste item pai
            var childItems = orderItems.Where(i => i.ParentId == item.Id).ToList();
            // Only direct children of a parent are visited: with items 1 (no parent), 2 (ParentId
            // 1) and 3 (ParentId 2), entries exist for 1 and 2 but not 3.
            foreach (var childItem in childItems)
            {
                var childObservation = await CreateModelObservation(childItem.ProductDetailId ?? 0, childItem.Details);
                observationResults[childItem.Id] = childObservation;
            }
        }

        // This check runs after the loops, which do nothing on an empty list; in that case the
        // permission and payment lookups are skipped and only header fields are returned.
        if (orderItems == null || orderItems.Count == 0)
        {
            // Retorna um DTO vazio se não houver itens, mas com os dados básicos da ordem
            return new OrderDetailsResponseDto
            {
                OrderId = order.Id,
                Number = order.Number,
                OpeningDate = order.OpeningDate,
                Observation = order.Name,
                Tag = order.Tag,
                InClosing = order.RequestedAccount == 'S',
                Close = order.CloseDate.HasValue,
                PeopleQuantity = order.PeopleQuantity,
                ClientName = order.ClientContact?.Name,
                ClientId = order.ClientContact?.Id,
                CreatorOrderUserName = order.CreatorUser?.Contact?.Name ?? string.Empty,
                CollaboratorName = order.Collaborator?.Name ?? string.Empty
            };
        }

        var userPermissions = await _permissionService.GetUserPermissions(user.Username);
        // These two permission flags decide whether the response enables payment entry and order
        // closure.
        bool enablePayment = userPermissions.Contains(Permissions.ComandaMobileLancarPagamento);
        bool enableOrderClosure = userPermissions.Contains(Permissions.ComandaMobileFinalizarPedido);

        // Calcula o total de pagamentos efetuados
        var payments = await _paymentRepository.GetPaymentMethod(order.Id);
        var paymentsValue = await _paymentRepository.GetTotalPaymentsByOrderIdAsync(order.Id);
        var value = await _paymentRepository.GetTotalByOrderIdAsync(order.Id);
        // The paid amount sums two separate repository totals, e.g. 30 from one and 20 from the
        // other gives 50.
        var totalPayment = paymentsValue + value;

        return order.ToDto(orderItems, totalPayment, payments, enableOrderClosure, enablePayment, observationResults);
    }

    private async Task<ItemObservationDto> CreateModelObservation(int productDetailId, string description)
    {
        var itemObservation = new ItemObservationDto();

        // Null or empty details return an empty model without touching any repository.
        if (string.IsNullOrEmpty(description)) return itemObservation;

        var categoryId = await _productRepository.SelectCategory(productDetailId);

        // With no comma, the whole trimmed text is looked up as one observation; if none matches,
        // the untrimmed description becomes the free text.
        if (!description.Contains(','))
        {
            var observation = await _observationRepository.GetObservationByIdAsync(categoryId, description.Trim());
            if (observation != null)
            {
                return new ItemObservationDto
                {
                    List = new List<ItemObservationItemDto> {
                        new ItemObservationItemDto {
                            Key = observation.Id,
                            Description = observation.Description
                        }
                    }
                };
            }
            return new ItemObservationDto { Free = description };
        }
        
        // Splits on commas and trims each piece, so "no onion, extra ice" becomes two entries.
        var stringObservations = description.Split(',', StringSplitOptions.RemoveEmptyEntries)
                                            .Select(obs => obs.Trim())
                                            .ToArray();
                                            
        var observationList = new List<ItemObservationItemDto>(stringObservations.Length);
        
        var existingObservations = await _observationRepository.GetObservationsByCategoryAsync(categoryId, stringObservations);

        foreach (var eo in existingObservations)
        {
            observationList.Add(new ItemObservationItemDto { Key = eo.Id, Description = eo.Description });
        }

        itemObservation = new ItemObservationDto();
        var freeObservationList = new List<string>();
        foreach (var descriptionObs in stringObservations)
        {
            // Matching here ignores case, so a stored "No Onion" covers the entry "no onion"; any
            // entry with no match counts as free text.
            var exists = existingObservations.Any(eo => eo.Description.Equals(descriptionObs, StringComparison.OrdinalIgnoreCase));

            if (!exists)
            {
                freeObservationList.Add(descriptionObs);
            }
        }

        if (freeObservationList.Count != 0)
        {
            // Free is set only when at least one entry is unmatched; unmatched entries are
            // rejoined with ", ", e.g. "extra ice, warm".
            itemObservation.Free = string.Join(", ", freeObservationList);
        }

        itemObservation.List = observationList;
        return itemObservation;
    }
}
