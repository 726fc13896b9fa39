/*
 * Reads enums by matching a JSON string against the members' DescriptionAttribute text through
 * FromDescription. Writes the member name instead, so a written value reads back only when the
 * name equals its description.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Consumer.Core.Json
{
    public class JsonEnumDescriptionConverter<T> : JsonConverter<T> where T : Enum, IConvertible
    {
        public override bool CanConvert(Type typeToConvert)
        {
            return typeof(T).IsAssignableFrom(typeToConvert);
        }

        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            try
            {
                var str = reader.GetString();
                // Null or empty text is thrown on purpose so that the catch below handles it.
                if (string.IsNullOrEmpty(str))
                    throw new ArgumentNullException();
                return str.FromDescription<T>();
            }
            catch (Exception)
            {
                // Non-string tokens, empty text and unmatched descriptions all yield default(T),
                // the member whose value is zero.
                return default;
            }
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value?.ToString());
        }
    }
}
