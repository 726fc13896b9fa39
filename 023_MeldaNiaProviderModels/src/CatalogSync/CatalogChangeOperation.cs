/*
 * Names the operation of a catalog change. The string converter writes Upsert or Delete by name.
 */
using System.Text.Json.Serialization;

namespace MeldaNia.Provider.Models.CatalogSync
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum CatalogChangeOperation
    {
        Upsert = 1,
        Delete = 2,
    }
}
