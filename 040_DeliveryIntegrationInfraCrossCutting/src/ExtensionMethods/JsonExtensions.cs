using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DeliveryIntegration.Infra.CrossCutting.ExtensionMethods
{
    /// <summary>
    /// JSON das integrações (System.Text.Json): nomes lidos sem diferenciar maiúsculas, enums aceitos
    /// também como texto.
    /// </summary>
    public static class JsonExtensions
    {
        private static readonly JsonSerializerOptions Leitura = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            Converters = { new JsonStringEnumConverter() }
        };

        private static readonly JsonSerializerOptions Escrita = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        private static readonly JsonSerializerOptions EscritaSemNulos = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

        /// <summary>
        /// Lê o JSON como T. Texto vazio dá o valor padrão; JSON inválido também, a menos que
        /// throwOnError peça a exceção.
        /// </summary>
        public static T DeserializeToObject<T>(this string json, bool throwOnError = false)
        {
            if (string.IsNullOrWhiteSpace(json))
                return default;
            try
            {
                return JsonSerializer.Deserialize<T>(json, Leitura);
            }
            catch (JsonException) when (!throwOnError)
            {
                return default;
            }
        }

        /// <summary>Escreve o objeto como JSON; com ignoreNulls, propriedades nulas ficam de fora.</summary>
        public static string SerializeToString(this object obj, bool ignoreNulls = false)
        {
            if (obj == null)
                return null;
            return JsonSerializer.Serialize(obj, obj.GetType(), ignoreNulls ? EscritaSemNulos : Escrita);
        }
    }
}
