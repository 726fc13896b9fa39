using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.Keeta.Services;

/// <summary>
/// Paging metadata from a JSON response.
/// </summary>
public class PageInfo
{
    [JsonPropertyName("pageNum")]
    public int PageNum { get; set; }  // Current page number

    [JsonPropertyName("pageSize")]
    public int PageSize { get; set; }  // Page size

    [JsonPropertyName("totalPage")]
    public int TotalPage { get; set; }  // Total number of pages

    [JsonPropertyName("totalCount")]
    public int TotalCount { get; set; }  // Total count of items
}
