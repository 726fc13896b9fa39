/*
 * Adds general helpers on top of Serialize and Deserialize: a parse check, cloning, and flattening
 * objects into query strings or key/value pairs. The flattening helpers serialize the object with
 * the lenient options and read it back as a dictionary of JsonElement. Each top-level property
 * then becomes one pair, and an array property becomes one pair per element. Nested objects are
 * not expanded further; their raw JSON text becomes the value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;

namespace Consumer.Core.Json
{
    public static class JsonExtensions
    {
        /// <summary>
        /// Determine whether a string is valid as JSON.
        /// </summary>
        public static bool IsJson<T>(this string value)
        {
            try
            {
                // Deserializes with the lenient default options. This returns false for valid JSON
                // whose shape does not fit T, and for a null string, since the resulting exception
                // is caught.
                T output = value.Deserialize<T>();
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Copy of the object: through its own public Clone() when the type has one, else a JSON round trip.
        /// </summary>
        public static T Clone<T>(this T obj)
        {
            if (obj == null)
                return default;
            // The lookup is on the runtime type and wants a public Clone with no parameters. Its
            // return type must be assignable to T, otherwise the JSON round trip is used.
            var metodo = obj.GetType().GetMethod("Clone", Type.EmptyTypes);
            if (metodo != null && typeof(T).IsAssignableFrom(metodo.ReturnType))
                return (T)metodo.Invoke(obj, null);
            // The round trip keeps only serializable public members and rebuilds the object as T,
            // not as its runtime type. Null properties are dropped, and ignored cycles come back
            // as null.
            return obj.Serialize().Deserialize<T>();
        }

        /// <summary>
        /// Serialize object to JSON.
        /// </summary>
        public static string ToJson(this object obj)
        {
            if (obj == null)
                return null;
            return obj.Serialize();
        }

        /// <summary>
        /// Parse object to querystring.
        /// </summary>
        public static string ToQueryString(this object obj, bool urlEncode = false, JsonSerializerOptions options = null)
        {
            if (obj == null)
                return string.Empty;
            // The options passed in shape only serialization, such as key naming. The read back
            // always uses the defaults.
            var dict = obj.ToDictionary(options);
            var s = dict?.Select(i => ToQueryString(i, urlEncode));
            // For example, new { Name = "a b", Tags = new[] { "x", "y" } } with urlEncode gives
            // "name=a+b&tags=x&tags=y". With the default options, null properties are left out
            // entirely.
            return string.Join("&", s);
        }

        /// <summary>
        /// Parse keyvaluepair to querystring.
        /// </summary>
        public static string ToQueryString(this KeyValuePair<string, JsonElement> keyValue, bool urlEncode = false)
        {
            var parts = new List<string>();
            // The whole key is lowercased before encoding, so "userId" becomes "userid".
            var key = urlEncode ? WebUtility.UrlEncode(keyValue.Key.ToLower()) : keyValue.Key.ToLower();
            if (keyValue.Value.ValueKind == JsonValueKind.Array)
            {
                var options = keyValue.Value.EnumerateArray();
                foreach (var jsonElement in options)
                {
                    // An array repeats the key once per element. An empty array adds nothing, so
                    // the key is omitted from the query string.
                    parts.Add(key + "=" + ToUrlEncode(jsonElement, urlEncode));
                }
            }
            else
            {
                parts.Add(key + "=" + ToUrlEncode(keyValue.Value, urlEncode));
            }

            return string.Join("&", parts);
        }

        /// <summary>
        /// Parse object to IDictionary.
        /// </summary>
        private static IDictionary<string, JsonElement> ToDictionary(this object obj, JsonSerializerOptions options = null)
        {
            if (obj == null)
                return new Dictionary<string, JsonElement>();
            var json = obj.Serialize(options);
            // Fails if the object does not serialize to a JSON object, for example a list or a
            // plain string.
            var dictionary = json.Deserialize<IDictionary<string, JsonElement>>();
            return dictionary;
        }

        /// <summary>
        /// Parse object to namevaluecollection.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> ToNameValueCollection(this object obj)
        {
            try
            {
                // A null object becomes an empty sequence through the catch below.
                if (obj == null)
                    throw new ArgumentNullException(nameof(obj));

                var dict = obj.ToDictionary();

                if (dict == null)
                    throw new ArgumentNullException(nameof(dict));

                // SelectMany is lazy, so the pairs are built when the result is enumerated. Unlike
                // ToQueryString, keys are neither lowercased nor encoded.
                var result = dict.SelectMany(kvp => kvp.ToNameValueCollection());
                return result;
            }
            catch (ArgumentNullException e)
            {
                return Enumerable.Empty<KeyValuePair<string, string>>();
            }
        }

        /// <summary>
        /// Parse KeyValuePair to NameValueCollection.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> ToNameValueCollection(
            this KeyValuePair<string, JsonElement> kvp)
        {
            var list = new List<KeyValuePair<string, string>>();
            if (kvp.Value.ValueKind == JsonValueKind.Array)
            {
                var options = kvp.Value.EnumerateArray();
                foreach (var jsonElement in options)
                {
                    // JsonElement.ToString gives a string's unquoted text, a number's raw text,
                    // and the raw JSON of nested objects.
                    list.Add(new KeyValuePair<string, string>(kvp.Key, jsonElement.ToString()));
                }
            }
            else
            {
                list.Add(new KeyValuePair<string, string>(kvp.Key, kvp.Value.ToString()));
            }

            return list;
        }

        private static string ToUrlEncode(this JsonElement value, bool urlEncode = false)
        {
            return urlEncode ? WebUtility.UrlEncode(value.ToString()) : value.ToString();
        }
    }
}
