using System;
using System.Linq;
using System.Reflection;

namespace CALVONO.Common.Extensions
{
    public static class GeneralExtensions
    {
        /// <summary>The value's text; null and DBNull give "".</summary>
        public static string ToStringOrEmptyString(this object self)
        {
            return Helper.ToStringOrEmptyString(self);
        }

        /// <summary>
        /// New <typeparamref name="TDest"/> with each public property copied from the source property
        /// of the same name, ignoring case (so entity CODIGO fills model Codigo). Values are carried
        /// over when the types fit, also between T and T? and between numeric types; other
        /// properties are left at their defaults. A null source gives null.
        /// </summary>
        public static TDest MapObject<TDest>(this object source) where TDest : new()
        {
            if (source == null)
                return default(TDest);

            var dest = new TDest();
            source.CopyPropertiesTo(dest);
            return dest;
        }
    }
}
