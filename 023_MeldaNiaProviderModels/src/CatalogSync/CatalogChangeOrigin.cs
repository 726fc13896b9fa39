/*
 * Names where a catalog change came from. It is written to JSON by member name, so renaming a
 * member changes the output.
 */
using System.Text.Json.Serialization;

namespace MeldaNia.Provider.Models.CatalogSync
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum CatalogChangeOrigin
    {
        Web = 1,
        Pdv = 2,
        System = 3
    }
}
