using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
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
		/// A null value in the dictionary makes ToString throw here; the query string overloads
		/// filter nulls first.
		/// </summary>
		public static IEnumerable<KeyValuePair<string, string>> ToKeyValuePairList(this object obj)
        {
           var list = obj.ToDictionary().Select(v => new KeyValuePair<string, string>(v.Key, v.Value.ToString()));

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

			// Both keys and values are lowercased and nothing is URL-escaped, so values containing
			// '&', '=' or case-sensitive ids change meaning.
			var strs = dict.Where(x => x.Value != null).Select(x => x.Key.ToLower() + "=" + x.Value.ToString().ToLower());
			return string.Join("&", strs);
		}


		public static string ToQueryString(this object obj)
		{
			if (obj == null) return string.Empty;

			var dict = obj.ToDictionary();

			// Same rule as the collection overload: null values are dropped, and the rest are
			// lowercased without escaping.
			var strs = dict.Where(x => x.Value != null).Select(x => x.Key.ToLower() + "=" + x.Value.ToString().ToLower());
			return string.Join("&", strs);
		}
	}
}
