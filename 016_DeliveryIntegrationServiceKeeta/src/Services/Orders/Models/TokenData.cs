/*
 * Models a batch decryption reply. BatchDecryptResult holds the plainInfos list, and each
 * DecryptionItem pairs an error code and message with plain and cipher text. DecryptedData groups
 * phone and address fields. A field missing from the JSON keeps its empty default instead of null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.Keeta.Services.Orders.Models;

public class BatchDecryptResult
{
    [JsonPropertyName("plainInfos")]
    public List<DecryptionItem> PlainInfos { get; set; } = new List<DecryptionItem>();
}

public class DecryptionItem
{
    [JsonPropertyName("errorCode")]
    public int ErrorCode { get; set; }

    [JsonPropertyName("errorMsg")]
    public string ErrorMsg { get; set; } = string.Empty;

    [JsonPropertyName("plainText")]
    public string PlainText { get; set; } = string.Empty;

    [JsonPropertyName("cipherText")]
    public string CipherText { get; set; } = string.Empty;
}

public class DecryptedData
{
    public string? Phone { get; set; }
    public string? Street { get; set; }
    public string? Number { get; set; }
    public string? Complement { get; set; }
    public string? District { get; set; }
    public string? City { get; set; }
    public string? State { get; set; }
}
