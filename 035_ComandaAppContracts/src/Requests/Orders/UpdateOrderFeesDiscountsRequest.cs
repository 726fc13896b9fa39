/*
 * Amount is read according to Field; both enums start at 1, so an unset one holds 0, which names
 * no member.
 */
namespace ComandaApp.Contracts.Requests.Orders;

public class UpdateOrderFeesDiscountsRequest
{
    public FeesDiscountsOption Option { get; set; }
    public FeesDiscountsField Field { get; set; }
    public decimal Amount { get; set; }
}
