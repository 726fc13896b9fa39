using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Consumer.Providers.Application.Models
{
    /// <summary>
    /// Converte uma resposta cujo corpo é literalmente o array, sem envelope,
    /// em <see cref="ArrayItemsResponse{TItem}"/>.
    /// </summary>
    /// <typeparam name="TItem">Tipo de cada elemento do array.</typeparam>
    public class ArrayBodyJsonConverter<TResponse, TItem> : JsonConverter<TResponse>
        where TResponse : ArrayItemsResponse<TItem>, new()
    {
        /// <summary>
        /// The reader must be positioned on a JSON array. A null literal yields an empty Items list
        /// instead of null.
        /// </summary>
        public override TResponse Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            var items = JsonSerializer.Deserialize<List<TItem>>(ref reader, options) ?? new List<TItem>();
            var response = new TResponse { Items = items };
            return response;
        }

        public override void Write(Utf8JsonWriter writer, TResponse value, JsonSerializerOptions options)
        {
            // A null response or null Items is written as [], never as null.
            JsonSerializer.Serialize(writer, value?.Items ?? new List<TItem>(), options);
        }
    }
}
