/*
 * Maps enum members to and from the text of their DescriptionAttribute through reflection, and
 * converts loosely typed values, such as database fields, into nullable enums. Description text is
 * compared case-insensitively, and FromDescription returns the enum's default when nothing matches
 * instead of throwing.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace CALVONO.Common.Extensions
{
    public static class EnumExtensions
    {
        public static string ToDescription<TEnum>(this TEnum enumerator)
            where TEnum : Enum, IConvertible
        {
            // A value that is not a single named member, such as a flag combination, has no field
            // of that name, and the chained call then throws.
            var attributes = enumerator.GetType().GetField(enumerator.ToString()).GetCustomAttributes(false);

            // Members without a Description give an empty string.
            return (from attr in attributes where attr.GetType() == typeof(DescriptionAttribute) select attr as DescriptionAttribute).SingleOrDefault()?.Description ?? string.Empty;
        }

        public static bool HasFromDescription<TEnum>(this string description)
            where TEnum : Enum, IConvertible
        {
            // Scans the enum's public fields, lowering both texts in the current culture; a null
            // description argument throws.
            return typeof(TEnum)
                .GetFields()
                .Select(f => new { Field = f, Attribute = Attribute.GetCustomAttribute(f, typeof(DescriptionAttribute)) as DescriptionAttribute })
                .Any(x => x.Attribute?.Description.ToLower() == description.ToLower());
        }

        public static TEnum FromDescription<TEnum>(this string description)
            where TEnum : Enum, IConvertible
        {
            // An unknown description returns default(TEnum), the value 0, which looks the same as
            // a member with value 0.
            if (!HasFromDescription<TEnum>(description))
            {
                return default;
            }

            // If several members share a description, the first field returned by GetFields wins.
            return (TEnum)(from x in typeof(TEnum).GetFields()
                    select new { Field = x, Attribute = Attribute.GetCustomAttribute(x, typeof(DescriptionAttribute)) as DescriptionAttribute } into x
                    where x.Attribute?.Description.ToLower() == description.ToLower()
                    select x).FirstOrDefault().Field.GetValue(null);
        }

        public static TEnum? ToEnumOrNull<TEnum>(this object value) where TEnum : struct, Enum
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }

            if (value is TEnum)
            {
                return (TEnum)value;
            }

            try
            {
                // Numeric text is only accepted if it names a defined member; the short value is
                // converted to the enum before the lookup.
                if (short.TryParse(value.ToString(), out var valShort) && Enum.IsDefined(typeof(TEnum), Enum.ToObject(typeof(TEnum), valShort)))
                {
                    return (TEnum)Enum.ToObject(typeof(TEnum), valShort);
                }

                // Falls back to name parsing ignoring case; Enum.TryParse also accepts numeric
                // text, so numbers outside the defined members still convert here.
                if (Enum.TryParse(value.ToString(), true, out TEnum valEnum))
                {
                    return valEnum;
                }
            }
            catch
            {
                // An exception here returns default(TEnum) rather than null.
                return default;
            }

            // Only text that is neither numeric nor a member name, such as "abc", reaches null.
            return null;
        }
    }
}
