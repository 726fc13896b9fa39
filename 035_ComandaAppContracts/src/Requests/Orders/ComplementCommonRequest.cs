/*
 * Complement entry shared by child items, combo items and flavors; its decimal quantity allows
 * fractional amounts.
 */
namespace ComandaApp.Contracts.Requests.Orders;

public class ComplementCommonRequest
{
    public int ProductId { get; set; }
    public int ProductDetailId { get; set; }
    public decimal Quantity { get; set; }
    public int QuestionId { get; set; }
    public int OptionId { get; set; }
}
