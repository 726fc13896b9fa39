/*
 * Carries the name, tag and message text that IMessageQueueService.InsertMessage accepts.
 */
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.Common.Aggregates;

public class NewMessageAggregates
{
    public string Name { get; set; } = string.Empty;
    public string Tag { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
}
