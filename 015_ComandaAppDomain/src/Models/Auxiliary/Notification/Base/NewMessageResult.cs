/*
 * Carries a message's name, tag and text, each defaulting to an empty string.
 */
namespace ComandaApp.Domain.Models.Auxiliary.Notification.Base;

public class NewMessageResult
{
    public string Name { get; set; } = string.Empty;
    public string Tag { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
}
