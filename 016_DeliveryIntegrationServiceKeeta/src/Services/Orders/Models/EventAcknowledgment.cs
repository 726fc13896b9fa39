/*
 * Maps the JSON fields id, orderId and eventType, and any of them may be null after
 * deserialization.
 */
using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.Keeta.Services.Orders.Models;

public class EventAcknowledgment
{
    [JsonPropertyName("id")]
    public string? Id { get; set; }

    [JsonPropertyName("orderId")]
    public string? OrderId { get; set; }

    [JsonPropertyName("eventType")]
    public string? EventType { get; set; }
}
