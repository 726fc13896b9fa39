/*
 * Carries the per-item errors for one order, and its status depends on the success flag. GetErrors
 * returns the item error list rather than the status message.
 */
namespace ComandaApp.Exception.BaseException;
public class OrderItemException(int orderId, string statusMessage, List<string> itemErrors, bool success) : ConsumerException(statusMessage)
{
    public int OrderId { get; } = orderId;
    public string StatusMessage { get; } = statusMessage;
    public bool IsPartialSuccess { get; } = success;
    public List<string> ItemErrors { get; } = itemErrors;

    /// <summary>
    /// For example, success true gives 207 and success false gives 400.
    /// </summary>
    public override int StatusCode => IsPartialSuccess ? 207 : 400;

    public override List<string> GetErrors() => ItemErrors;
}
