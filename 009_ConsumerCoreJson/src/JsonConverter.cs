/*
 * Supplies ready-made System.Text.Json option sets and the Serialize/Deserialize extension methods
 * the rest of the library builds on. When a caller passes no options, these methods fall back to
 * the lenient set from GetJsonSerializerOptions. That set reads loosely, writes camelCase names
 * and leaves out null properties. Each call to GetJsonSerializerOptions returns a new instance, so
 * callers can change it without affecting others.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Consumer.Core.Json
{
    /// <summary>
    /// https://docs.microsoft.com/en-us/dotnet/standard/serialization/system-text-json-migrate-from-newtonsoft-how-to
    /// </summary>
    public static class JsonConverter
    {
        /// <summary>
        /// https://docs.microsoft.com/en-us/dotnet/api/system.text.json.jsonserializeroptions?view=net-5.0
        /// </summary>        
        public static JsonSerializerOptions GetJsonSerializerOptionsForWeb() =>
            new JsonSerializerOptions(JsonSerializerDefaults.Web);

        /// <summary>
        /// https://docs.microsoft.com/en-us/dotnet/api/system.text.json.jsonserializeroptions?view=net-5.0
        /// </summary>        
        public static JsonSerializerOptions GetJsonSerializerOptions()
        {
            // Reading tolerates trailing commas, comments, numbers quoted as strings and property
            // names in any case. Writing produces camelCase names and omits null-valued
            // properties.
            var options = new JsonSerializerOptions
            {
                AllowTrailingCommas = true,
                ReadCommentHandling = JsonCommentHandling.Skip,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                PropertyNameCaseInsensitive = true,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                NumberHandling = JsonNumberHandling.AllowReadingFromString,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, // 特殊字符 Json 序列化后,不用转换成 Unicode 编码,中文乱入...,过掉特殊字符的校验
                ReferenceHandler = ReferenceHandler.IgnoreCycles // 会自动忽略循环引用
            };
            // The bool converter makes any malformed bool read as false instead of failing. The
            // string enum converter writes enum members by name.
            options.Converters.Add(new JsonBooleanConverter());
            options.Converters.Add(new JsonStringEnumConverter());
            return options;
        }


        /// <summary>
        /// 序列化
        /// </summary>
        public static string Serialize(this object obj, JsonSerializerOptions options = null)
        {
            // A null argument gets the lenient set, not the web defaults from
            // GetJsonSerializerOptionsForWeb.
            if (options == null)
                options = GetJsonSerializerOptions();
            return JsonSerializer.Serialize(obj, options);
        }


        /// <summary>
        /// 反序列化
        /// </summary>
        public static T Deserialize<T>(this string json, JsonSerializerOptions options = null)
        {
            // JsonSerializer throws ArgumentNullException for a null json string and JsonException
            // for malformed text.
            if (options == null)
                options = GetJsonSerializerOptions();
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }
}
