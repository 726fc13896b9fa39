using System.Collections.Generic;
using System.Linq;

namespace CALVONO.Common.Extensions
{
    public static class EnumerableIgualdadeExtensions
    {
        /// <summary>
        /// True when every element equals the first one (an empty or one-element sequence gives true).
        /// </summary>
        public static bool AllEqual<T>(this IEnumerable<T> source)
        {
            var lista = source.ToList();
            return lista.Count == 0 || lista.All(e => EqualityComparer<T>.Default.Equals(e, lista[0]));
        }
    }
}
