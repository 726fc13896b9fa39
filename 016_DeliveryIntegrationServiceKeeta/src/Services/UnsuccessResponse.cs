/*
 * Maps an error JSON body with a "title" text and a numeric "status".
 */
using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.Keeta.Services;

public class UnsuccessResponse
{
    [JsonPropertyName("title")]
    public string Title { get; set; }

    [JsonPropertyName("status")]
    public int Status { get; set; }
}
