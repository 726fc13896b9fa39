/*
 * Tracks the processing state of an item image. The converter writes members by name, so renaming
 * a member changes the JSON.
 */
using System.Text.Json.Serialization;

namespace MeldaNia.Provider.Models.Catalog
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ItemImageProcessingStatus
    {
        Pending = 1,
        Completed = 2,
        Failed = 3
    }
}
