/*
 * Complement attached directly to an order item; unlike ComplementCommonRequest, its quantity is a
 * whole number defaulting to one.
 */
namespace ComandaApp.Contracts.Requests.Orders;

public class ComplementRequest
{
    public int ProductId { get; set; }
    public int ProductDetailId { get; set; }
    /// <summary>
    /// Quantidade do complemento.
    /// </summary>
    public int Quantity { get; set; } = 1;
    public int QuestionId { get; set; }
    public int OptionId { get; set; }
}
