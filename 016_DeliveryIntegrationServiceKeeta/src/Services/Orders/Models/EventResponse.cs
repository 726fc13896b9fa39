/*
 * Event record whose property names are already camel case, needing no name attributes; metadata
 * stays a plain string.
 */
using System;

namespace DeliveryIntegration.Service.Keeta.Services.Orders.Models;

public class EventResponse
{
    public string eventId { get; set; }
    public string eventType { get; set; }
    public string orderId { get; set; }
    public DateTime createdAt { get; set; }
    public string sourceAppId { get; set; }
    public string metadata { get; set; }
}
