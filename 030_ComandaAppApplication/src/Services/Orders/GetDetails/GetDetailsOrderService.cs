/*
 * Builds the detail view of one order for a given user, with the order found either by id or by
 * number. Both public entry points load the order, return null when it is missing, read the
 * table-or-command setting (falling back to "M") and pass on to GetOrderDetails. That method loads
 * the items. With no items it returns a bare response. Otherwise it matches each item's
 * comma-separated details against the catalog observations of the item's category, loads
 * permissions and payment figures, and hands everything to OrderDetailsResponseMapper. Every
 * repository call in the file is awaited one after another.
 */
using ComandaApp.Application.Mapper.Responses;
using ComandaApp.Contracts.Responses.Orders;
using ComandaApp.Contracts.Responses.Orders.Items;
using OrderDetailsResponse = ComandaApp.Contracts.Responses.Orders.Items.OrderDetailsResponse;
using ItemObservationResponse = ComandaApp.Contracts.Responses.Orders.Items.ItemObservationResponse;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Repositories.Payments;
using ComandaApp.Domain.Security.Permission;

namespace ComandaApp.Application.Services.Orders.GetDetails;

/// <summary>
/// Holds only injected read-side dependencies and keeps no state between calls, so one instance can
/// serve repeated requests.
/// </summary>
public class GetDetailsOrderService : IGetDetailsOrderService
{
    private readonly IReadOnlyOrderRepository _orderRepository;
    private readonly IReadOnlyOrderItemRepository _orderItemRepository;
    private readonly IReadOnlyPaymentRepository _paymentRepository;
    private readonly IReadOnlyProductRepository _productRepository;
    private readonly IReadOnlyObservationRepository _observationRepository;
    private readonly IPermissionService _permissionService;
    private readonly ISystemRepository _systemRepository;

    public GetDetailsOrderService(
        IReadOnlyOrderRepository orderRepository,
        IReadOnlyOrderItemRepository orderItemRepository,
        IReadOnlyPaymentRepository paymentRepository,
        IReadOnlyProductRepository productRepository,
        IReadOnlyObservationRepository observationRepository,
        IPermissionService permissionService,
        ISystemRepository systemRepository)
    {
        _orderRepository = orderRepository;
        _orderItemRepository = orderItemRepository;
        _paymentRepository = paymentRepository;
        _productRepository = productRepository;
        _observationRepository = observationRepository;
        _permissionService = permissionService;
        _systemRepository = systemRepository;
    }

    /// <summary>
    /// Looks the order up by id with includes enabled and returns null rather than throwing when no
    /// order has that id.
    /// </summary>
    public async Task<OrderDetailsResponse?> GetDetailsOrder(User user, int orderId)
    {
        var order = await _orderRepository.GetOrderByIdAsync(orderId, includes: true);
        if (order is null)
        {
            return null;
        }

        // A null setting is replaced by "M", so the response always carries a non-null
        // TableOrCommand.
        var tableOrCommand = await _systemRepository.GetTableOrCommand() ?? "M";
        return await GetOrderDetails(user, order, tableOrCommand);
    }

    /// <summary>
    /// Same flow as GetDetailsOrder, but resolves the order through GetOrderByNumberAsync using the
    /// given table number.
    /// </summary>
    public async Task<OrderDetailsResponse?> GetDetailsOrderByTableNumber(User user, int tableNumber)
    {
        var order = await _orderRepository.GetOrderByNumberAsync(tableNumber);
        if (order is null)
        {
            return null;
        }

        var tableOrCommand = await _systemRepository.GetTableOrCommand() ?? "M";
        return await GetOrderDetails(user, order, tableOrCommand);
    }

    /// <summary>
    /// Always returns a response for an existing order. Callers only see null when the order lookup
    /// itself fails.
    /// </summary>
    private async Task<OrderDetailsResponse> GetOrderDetails(User user, Order order, string tableOrCommand)
    {
        var orderItems = await _orderItemRepository.GetOrderItemsByOrderIdAsync(order.Id);
        if (orderItems is null || orderItems.Count == 0)
        {
            // Returns early, so an order without items skips the observation, permission and
            // payment queries. Its permission flags stay at their defaults.
            return CreateEmptyOrderResponse(order, tableOrCommand);
        }

        // Processar observações em lote
        var observationResults = await ProcessObservationsBatch(orderItems);

        // Carregar permissões, pagamentos e valor restante
        var (orderPermissions, payments, remainingValue) = await LoadOrderDataParallel(user, order.Id);

        // Mapear response final com colunas calculadas
        var response = OrderDetailsResponseMapper.ToDto(
            order,
            orderItems,
            remainingValue,
            payments,
            orderPermissions.CanCloseOrder,
            orderPermissions.CanAddPayment,
            user,
            observationResults);

        // Set after mapping because the mapper does not receive this value.
        response.TableOrCommand = tableOrCommand;

        return response;
    }

    /// <summary>
    /// Processa observações em lote agrupando por categoria
    /// </summary>
    private async Task<Dictionary<int, ItemObservationResponse>> ProcessObservationsBatch(List<OrderItem> orderItems)
    {
        // Keyed by OrderItem.Id. Items whose Details is null or empty get no entry, so the mapper
        // must tolerate missing keys.
        var result = new Dictionary<int, ItemObservationResponse>();

        // Filtrar itens com observações
        var itemsWithObservations = orderItems.Where(i => !string.IsNullOrEmpty(i.Details)).ToList();

        if (itemsWithObservations.Count == 0)
        {
            return result;
        }

        // Buscar categorias dos ProductDetails usando repositório, uma por uma
        var productDetailIds = itemsWithObservations.Select(i => i.ProductDetailId ?? 0).Distinct().ToList();
        var categoriesByProductDetail = new Dictionary<int, int>();

        foreach (var pdId in productDetailIds)
        {
            var categoryId = await _productRepository.SelectCategory(pdId);
            // Every id in productDetailIds gets an entry here, so the GetValueOrDefault fallback
            // of 0 below only guards the lookup.
            categoriesByProductDetail[pdId] = categoryId;
        }

        // Agrupar por categoria para buscar observações em lote
        var itemsByCategory = itemsWithObservations
            .GroupBy(i => categoriesByProductDetail.GetValueOrDefault(i.ProductDetailId ?? 0, 0))
            .ToList();

        // Buscar observações por categoria em UMA query (não N queries)
        foreach (var group in itemsByCategory)
        {
            // All items whose product details share a category form one group. The group then
            // costs at most one observation query, whatever its size.
            var categoryId = group.Key;

            // Coletar todas observations únicas desta categoria
            var uniqueObservations = group
                .SelectMany(item =>
                    (item.Details ?? string.Empty)
                    .Split(',', StringSplitOptions.RemoveEmptyEntries)
                    .Select(d => d.Trim()))
                .Distinct()
                .ToArray();

            // Buscar UMA VEZ para todas as observations desta categoria
            var observations = uniqueObservations.Length != 0
                ? await _observationRepository.GetObservationsByCategoryAsync(categoryId, uniqueObservations)
                : [];

            // Processar cada item desta categoria
            foreach (var item in group)
            {
                // Reuses the category's observation list for every item. With no non-empty parts
                // the list is empty, so every part falls into Free.
                var itemResult = ProcessItemObservation(item.Details ?? string.Empty, observations);
                // A repeated item id would overwrite the earlier entry, leaving only the last
                // item's result.
                result[item.Id] = itemResult;
            }
        }

        return result;
    }

    /// <summary>
    /// Splits one item's free text into catalog matches (List) and leftover text (Free). Matching
    /// trims each part and ignores case, and List takes the catalog's spelling. Example: "No Onion,
    /// extra sauce" with a catalog entry "no onion" gives List ["no onion"] and Free "extra sauce".
    /// </summary>
    private static ItemObservationResponse ProcessItemObservation(string description, List<Observation> existingObservations)
    {
        if (string.IsNullOrEmpty(description))
        {
            return new ItemObservationResponse();
        }

        // Se não tem vírgula, trata como observação única
        if (!description.Contains(','))
        {
            // With no comma the whole trimmed description is compared against each catalog
            // description.
            var observation = existingObservations.FirstOrDefault(o =>
                o.Description.Equals(description.Trim(), StringComparison.OrdinalIgnoreCase));

            if (observation is null)
            {
                // Free keeps the untrimmed original text, unlike the comma path, which stores
                // trimmed parts.
                return new ItemObservationResponse { Free = description };
            }

            return new ItemObservationResponse { List = [observation.Description] };
        }

        // Trata como lista de observações separadas por vírgula
        var parts = description.Split(',', StringSplitOptions.RemoveEmptyEntries)
            .Select(s => s.Trim())
            .ToArray();

        var matchedObservations = new List<string>();
        var unmatchedParts = new List<string>();

        foreach (var part in parts)
        {
            // The first matching catalog entry wins, so a part that appears twice in the text is
            // added to List twice.
            var observation = existingObservations.FirstOrDefault(o =>
                o.Description.Equals(part, StringComparison.OrdinalIgnoreCase));

            if (observation is not null)
            {
                matchedObservations.Add(observation.Description);
            }
            else
            {
                unmatchedParts.Add(part);
            }
        }

        // A description made only of commas, such as ",,", gives an empty List and an empty Free.
        return new ItemObservationResponse
        {
            List = matchedObservations,
            Free = unmatchedParts.Count > 0 ? string.Join(", ", unmatchedParts) : string.Empty
        };
    }

    /// <summary>
    /// Returns the permissions, the payment methods and a decimal built from two repository totals.
    /// The payment repository is queried three times in sequence.
    /// </summary>
    private async Task<(OrderPermissionsResponse permissions, List<Payment> payments, decimal remainingValue)> LoadOrderDataParallel(User user, int orderId)
    {
        // Executar queries sequencialmente para evitar DbContext concurrency
        // DbContext não é thread-safe - múltiplas queries simultâneas causam erros
        var permissions = await LoadPermissions(user);
        // Loaded after permissions and before the totals. The order only matters because each
        // query is awaited before the next one starts.
        var payments = await _paymentRepository.GetPaymentMethod(orderId);

        // Calcular valor restante
        // Primeiro pegar pagamentos já feitos, depois calcular o total da conta
        var paymentsValue = await _paymentRepository.GetTotalPaymentsByOrderIdAsync(orderId);
        var orderTotal = await _paymentRepository.GetTotalByOrderIdAsync(orderId);
        var remainingValue = paymentsValue + orderTotal;

        return (permissions, payments, remainingValue);
    }

    private async Task<OrderPermissionsResponse> LoadPermissions(User user)
    {
        // Permissions are fetched by username, and the flags below are plain membership tests on
        // the returned collection.
        var permissions = await _permissionService.GetUserPermissions(user.Username);
        return new OrderPermissionsResponse
        {
            CanAddPayment = permissions.Contains(Domain.Enums.Permissions.ComandaMobileLancarPagamento),
            CanCloseOrder = permissions.Contains(Domain.Enums.Permissions.ComandaMobileFinalizarPedido)
        };
    }

    /// <summary>
    /// Mirrors the header fields of a full response but sets Items to empty, with default Summary
    /// and Permissions, because no item data was loaded.
    /// </summary>
    private OrderDetailsResponse CreateEmptyOrderResponse(Order order, string tableOrCommand)
    {
        return new OrderDetailsResponse
        {
            TableOrCommand = tableOrCommand,
            OrderId = order.Id,
            Number = order.Number ?? 0,
            TableNumber = order.TableNumber.HasValue ? (int?)order.TableNumber.Value : null,
            Observation = order.Name ?? string.Empty,
            PeopleQuantity = order.PeopleQuantity,
            Informations = MapInformations(order),
            Client = MapClientData(order),
            Attendant = MapAttendantData(order),
            Items = [],
            Summary = new OrderSummaryResponse(),
            Permissions = new OrderPermissionsResponse()
        };
    }

    /// <summary>
    /// Derives the status text with closing taking precedence: any CloseDate gives "Fechado", even
    /// when RequestedAccount is 'S'. Otherwise 'S' gives "Solicitou Conta", and any other value
    /// gives "Aberto".
    /// </summary>
    private static OrderInformationsResponse MapInformations(Order order)
    {
        var inCloing = order.RequestedAccount == 'S';
        var isClosed = order.CloseDate.HasValue;

        return new OrderInformationsResponse
        {
            OpeningDate = order.OpeningDate,
            CloseDate = order.CloseDate,
            InClosing = inCloing,
            Closed = isClosed,
            Status = isClosed ? "Fechado" : (inCloing ? "Solicitou Conta" : "Aberto")
        };
    }

    /// <summary>
    /// Returns null only when the order has neither a client contact id nor a loaded contact.
    /// </summary>
    private static ClientDataResponse? MapClientData(Order order)
    {
        if (order.ClientContactId is null && order.ClientContact is null)
        {
            return null;
        }

        var client = order.ClientContact;
        // Values on the order win over the contact's. The id comes from the foreign key, then the
        // contact, then 0. The document number and type likewise prefer the order's recipient
        // fields over the contact's tax id and document type.
        return new ClientDataResponse
        {
            Id = order.ClientContactId ?? client?.Id ?? 0,
            Name = client?.Name ?? string.Empty,
            Phone = client?.MainPhone,
            DocumentNumber = order.RecipientDocumentNumber ?? client?.TaxId,
            DocumentType = MapDocumentType(order.RecipientDocumentTypeId ?? client?.RecipientDocumentTypeId)
        };
    }

    /// <summary>
    /// Always returns an object. A missing creator contact or collaborator becomes an empty name,
    /// not a null attendant.
    /// </summary>
    private static AttendantDataResponse? MapAttendantData(Order order)
    {
        return new AttendantDataResponse
        {
            Creator = order.CreatorUser?.Contact?.Name ?? string.Empty,
            Current = order.Collaborator?.Name ?? string.Empty
        };
    }

    /// <summary>
    /// Codes 0 to 3 map to fixed labels. Null or any other code yields null, which leaves
    /// DocumentType empty in the client data.
    /// </summary>
    private static string? MapDocumentType(short? documentTypeId)
    {
        return documentTypeId switch
        {
            1 => "CPF",
            2 => "CNPJ",
            3 => "Estrangeiro",
            0 => "Nenhum",
            _ => null
        };
    }
}
