/*
 * Turns arrays of string key/value pairs into "key=value" text, either joined one per line or
 * passed to FormatacaoHelper.FormatarQueryString, and adds null-tolerant emptiness checks for any
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALVONO.Common.Extensions
{
    public static class CollectionExtensions
    {
        public static IEnumerable<String> ToEnumerable(this KeyValuePair<String, String>[] self)
        {
            // Pairs are formatted lazily in array order; a null Key or Value prints as empty text,
            // and duplicate keys stay as separate entries.
            return self.Select(r => String.Format("{0}={1}", r.Key, r.Value));
        }

        public static String ToStringNewLines(this KeyValuePair<String, String>[] self)
        {
            var enumerable = self.ToEnumerable();

            return String.Join(Environment.NewLine, enumerable);
        }

        public static String GetQueryString(this KeyValuePair<String, String>[] self)
        {
            return FormatacaoHelper.FormatarQueryString(self.ToEnumerable().ToArray<string>());
        }

        public static bool IsColletionNullOrEmpty<T>(this IEnumerable<T> list)
        {
            // A null list counts as empty; Any() stops after the first element.
            return list == null || !list.Any();
        }

        public static bool IsNotNullAndAny<T>(this IEnumerable<T> list)
        {
            return list != null && list.Any();
        }

        public static bool IsNotNullAndAny<T>(this IEnumerable<T> list, Func<T, bool> predicate)
        {
            return list != null && list.Any(predicate);
        }
    }
}
