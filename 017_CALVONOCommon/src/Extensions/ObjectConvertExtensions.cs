using System;
using System.Linq;

namespace CALVONO.Common.Extensions
{
    /// <summary>
    /// Extension forms of the Helper conversions: null, DBNull and text that does not convert
    /// give the type's default.
    /// </summary>
    public static class ObjectConvertExtensions
    {
        public static decimal ToDecimal(this object self) => Helper.ToDecimal(self);

        public static double ToDouble(this object self) => Helper.ToDoubleOrNull(self) ?? 0d;

        public static short ToInt16(this object self) => Helper.ToInt16(self);

        public static int ToInt32(this object self) => Helper.ToInt32(self);

        public static bool ToBoolean(this object self) => Helper.ToBoolean(self);

        public static DateTime ToDateTime(this object self) => Helper.ToDateTime(self);

        public static string RetornaNumerosApenas(this string self) => Helper.RetornaNumerosApenas(self);

        /// <summary>True when the text equals one of the values (ordinal).</summary>
        public static bool In(this string self, params string[] lista) => lista.Contains(self);
    }
}
