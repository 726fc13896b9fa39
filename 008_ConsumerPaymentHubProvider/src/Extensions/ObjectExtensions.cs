using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json;
using Consumer.Core.Json;

namespace Consumer.PaymentHub.Provider.Extensions
{
    public static class ObjectExtensions
    {
		public static IDictionary<string, object> ToDictionary(this object obj)
		{
			if (obj == null)
				return new Dictionary<string, object>();

			// Round-tripping through JSON turns a public object's properties into a flat
			// dictionary, so nested objects stay as JSON values, not strings.
			var json = JsonConverter.Serialize(obj);
			return JsonConverter.Deserialize<IDictionary<string, object>>(json);
		}

		/// <summary>
		/// A null value in the dictionary becomes a null string here; the query string overloads
		/// drop nulls instead.
		/// </summary>
		public static IEnumerable<KeyValuePair<string, string>> ToKeyValuePairList(this object obj)
        {
           var list = obj.ToDictionary().Select(v => new KeyValuePair<string, string>(v.Key, v.Value?.ToString()));

            return list;
		}

		public static IDictionary<string, object> ToDictionary(this NameValueCollection collection)
		{
			var dict = new Dictionary<string, object>();
			// Keys are taken from the collection; a second value under one key comes back
			// comma-joined from the indexer, so no duplicate key reaches Add.
			foreach (var key in collection.Keys)
			{
				dict.Add(key.ToString(), collection[key.ToString()]);
			}
			return dict;
		}

		public static string ToQueryString(this NameValueCollection collection)
		{
			if (collection == null) return string.Empty;

			var dict = collection.ToDictionary();

			// Keys are lowercased and nothing is URL-escaped, so values containing
			// '&' or '=' change meaning.
			var strs = dict.Where(x => x.Value != null).Select(x => x.Key.ToLower() + "=" + x.Value.ToString());
			return string.Join("&", strs);
		}


		public static string ToQueryString(this object obj)
		{
			if (obj == null) return string.Empty;

			var dict = obj.ToDictionary();

			// Same rule as the collection overload: null values are dropped, keys are
			// lowercased and nothing is escaped; text keeps its case, other values (true/false)
			// are lowercased.
			var strs = dict.Where(x => x.Value != null).Select(x => x.Key.ToLower() + "=" + (x.Value is JsonElement v && v.ValueKind == JsonValueKind.String ? v.GetString() : x.Value.ToString().ToLower()));
			return string.Join("&", strs);
		}
	}
}
