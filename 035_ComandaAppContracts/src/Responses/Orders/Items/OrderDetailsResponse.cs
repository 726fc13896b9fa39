/*
 * Describes one open order for display. It holds the header number, table or command mode and
 * people count, plus dates and status. It also carries attendant and client data, the item tree,
 * the payment summary and action permissions. Items nest as a tree: each top item has primary
 * children, and each child can hold further children of the same type. Nested objects start as new
 * instances, so only Client and TableNumber can be null.
 */
using ComandaApp.Contracts.Responses.Orders;

namespace ComandaApp.Contracts.Responses.Orders.Items;

public class AttendantDataResponse
{
    /// <summary>
    /// Creator and Current are two attendant names held as plain strings.
    /// </summary>
    public string Creator { get; set; } = string.Empty;
    public string Current { get; set; } = string.Empty;
}

public class ItemObservationResponse
{
    public string Free { get; set; } = string.Empty;
    /// <summary>
    /// Observations split into free text and a list of picked entries.
    /// </summary>
    public List<string> List { get; set; } = [];
}

public class OrderDetailsResponse
{
    public int OrderId { get; set; }
    public int Number { get; set; }
    /// <summary>
    /// Defaults to "M" when not set; the field is a plain string with no fixed set of values
    /// enforced here.
    /// </summary>
    public string TableOrCommand { get; set; } = "M";
    /// <summary>
    /// Nullable, so an order can have no table number.
    /// </summary>
    public int? TableNumber { get; set; }
    public int PeopleQuantity { get; set; }
    public string Observation { get; set; } = string.Empty;
    public OrderInformationsResponse Informations { get; set; } = new();
    public AttendantDataResponse Attendant { get; set; } = new();
    public ClientDataResponse? Client { get; set; }
    public List<OrderItemResponse> Items { get; set; } = [];
    public OrderSummaryResponse Summary { get; set; } = new();
    public OrderPermissionsResponse Permissions { get; set; } = new();
}

public class OrderInformationsResponse
{
    public DateTime OpeningDate { get; set; }
    public DateTime? CloseDate { get; set; }
    public bool InClosing { get; set; }
    public bool Closed { get; set; }
    public string Status { get; set; } = string.Empty;
}

public class OrderItemChildResponse
{
    public int OrderItemId { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public decimal Quantity { get; set; }
    public decimal UnitPrice { get; set; }
    public decimal TotalPrice { get; set; }
    public ItemObservationResponse Observation { get; set; } = new();
    public List<OrderItemComplementResponse> Complements { get; set; } = [];
    /// <summary>
    /// Self-referencing list: children can nest to any depth, and code walking it has to recurse.
    /// </summary>
    public List<OrderItemChildResponse> SecondaryChildItems { get; set; } = [];
}

public class OrderItemResponse
{
    public int OrderItemId { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public decimal Quantity { get; set; }
    public decimal UnitPrice { get; set; }
    public decimal TotalPrice { get; set; }
    public AttendantDataResponse Attendant { get; set; } = new();
    public ItemObservationResponse Observation { get; set; } = new();
    public List<OrderItemComplementResponse> Complements { get; set; } = [];
    /// <summary>
    /// The first level of children under a top item; deeper levels sit in each child's
    /// SecondaryChildItems.
    /// </summary>
    public List<OrderItemChildResponse> PrimaryChildItems { get; set; } = [];
}

public class OrderPermissionsResponse
{
    public bool CanCloseOrder { get; set; }
    public bool CanAddPayment { get; set; }
}
