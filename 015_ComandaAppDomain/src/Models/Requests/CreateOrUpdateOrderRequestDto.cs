/*
 * Describes an order to create or update as a tree: a header, a list of items, and under each item
 * its complements and child items. Child items require a question and option id, while complements
 * may leave both null. The defaults allow a sparse request: one person, a MobileCommand origin,
 * the TableAndCommands type and SearchByService set to true.
 */
using ComandaApp.Domain.Enums;

namespace ComandaApp.Domain.Models.Requests;

public class CreateOrUpdateOrderRequestDto
{
    public bool SearchByService { get; set; } = true;
    public int OrderId { get; set; }
    public int NumberTable { get; set; }
    public int? ClientContactId { get; set; }
    public int CreatorUserId { get; set; }
    public int CollaboratorContactId { get; set; }
    /// <summary>
    /// Starts as null! rather than empty, so it is null unless the caller sets it.
    /// </summary>
    public string Observation { get; set; } = null!;
    public string Tag { get; set; } = "M-NV";
    public int PeopleQuantity { get; set; } = 1;
    public decimal? ServicePercentage { get; set; }
    public int? Password { get; set; }
    public OrderOrigin OriginType { get; set; } = OrderOrigin.MobileCommand;
    public OrderTypes OrderType { get; set; } = OrderTypes.TableAndCommands;
    public DateTime OpeningDate { get; set; }
    public string MachineId { get; set; } = string.Empty;

    public List<CreateOrUpdateOrderItemDto> Items { get; set; } = new();
}

public class CreateOrUpdateOrderItemDto
{
    public int ProductId { get; set; }
    public int ProductDetailId { get; set; }
    public string ProductName { get; set; } = string.Empty;
    /// <summary>
    /// Items default to a quantity of 1, while complements and child items default to 0.
    /// </summary>
    public int Quantity { get; set; } = 1;
    public string? FreeObservation { get; set; }

    public bool IsPromotionItem { get; set; }
    public decimal? PromotionPrice { get; set; }
    public int? PromotionId { get; set; }

    public List<OrderComplementDto> Complements { get; set; } = new();
    public List<OrderChildItemDto> ChildItems { get; set; } = new();
}

public class OrderComplementDto
{
    public int ProductId { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public int Quantity { get; set; }

    public int? QuestionId { get; set; }
    public int? OptionId { get; set; }
    public int ProductDetailId { get; set; }
}

public class OrderChildItemDto
{
    public int ProductId { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public int QuestionId { get; set; }
    public int OptionId { get; set; }
    public int ProductDetailId { get; set; }
    public int Quantity { get; set; }
}
