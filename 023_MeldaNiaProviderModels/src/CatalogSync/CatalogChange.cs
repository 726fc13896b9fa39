/*
 * Represents one record of the catalog change feed, with its changed values kept as raw JSON text
 * in Fields.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace MeldaNia.Provider.Models.CatalogSync
{
    public class CatalogChange
    {
        public long Sequence { get; set; }

        public string EntityType { get; set; }

        public Guid EntityId { get; set; }

        public CatalogChangeOperation Operation { get; set; }

        public CatalogChangeOrigin Origin { get; set; }

        public Guid ChangeId { get; set; }

        public string Fields { get; set; }

        public DateTime ChangedAt { get; set; }

        /// <summary>
        /// Parses Fields on every call into a new dictionary. Blank text, the JSON literal null,
        /// and text that is not a JSON object (such as "[1]" or malformed input) all yield an empty
        /// dictionary rather than an exception.
        /// </summary>
        public IReadOnlyDictionary<string, JsonElement> GetFields()
        {
            if (string.IsNullOrWhiteSpace(this.Fields))
                return new Dictionary<string, JsonElement>();

            try
            {
                // Deserialize returns null for the literal null, hence this fallback.
                return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(this.Fields)
                       ?? new Dictionary<string, JsonElement>();
            }
            catch (JsonException)
            {
                return new Dictionary<string, JsonElement>();
            }
        }
    }
}
