/*
 * Writes DateTime as a yyyy-MM-dd string, dropping the time part, and reads strings back with
 * DateTime.Parse.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Consumer.Core.Json
{
    public class JsonDateOnlyConverter : JsonConverter<DateTime>
    {
        public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert,JsonSerializerOptions options)
        {
            var dateString = reader.GetString();
            // DateTime.Parse uses the current culture and throws on text it cannot parse.
            return DateTime.Parse(dateString);
        }
        
        public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString("yyyy-MM-dd"));
        }
    }
}
