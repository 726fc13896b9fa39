/*
 * Maps a JSON object holding a numeric "code" and a "message" text.
 */
using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.Keeta.Services;

public class CodeMessage
{
    [JsonPropertyName("code")]
    public int Code { get; set; }

    [JsonPropertyName("message")]
    public string Message { get; set; }
}
