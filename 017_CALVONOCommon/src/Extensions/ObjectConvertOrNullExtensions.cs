using System;

namespace CALVONO.Common.Extensions
{
    /// <summary>
    /// Extension forms of the Helper conversions that keep "no value": null, DBNull, empty text and
    /// text that does not convert give null.
    /// </summary>
    public static class ObjectConvertOrNullExtensions
    {
        public static short? ToInt16OrNull(this object self) => Helper.ToInt16OrNull(self);

        public static int? ToInt32OrNull(this object self) => Helper.ToInt32OrNull(self);

        public static long? ToInt64OrNull(this object self) => Helper.ToInt64OrNull(self);

        public static decimal? ToDecimalOrNull(this object self) => Helper.ToDecimalOrNull(self);
        public static bool? ToBooleanOrNull(this object self) => Helper.ToBooleanOrNull(self);

        public static double? ToDoubleOrNull(this object self) => Helper.ToDoubleOrNull(self);

        public static DateTime? ToDateTimeOrNull(this object self) => Helper.ToDateTimeOrNull(self);
    }
}
