/*
 * Finds enum members by their DescriptionAttribute text using reflection over the enum type's
 * public fields. HasFromDescription only reports whether a match exists. FromDescription first
 * calls it as a guard, which returns default when nothing matches. It then repeats the scan and
 * reads the matching field's static value.
 */
using System;
using System.Linq;

namespace Consumer.Core.Json
{
    internal static class JsonEnumExtensions
    {
        /// <summary>
        /// Enum to string by description value.
        /// </summary>
        internal static bool HasFromDescription<TEnum>(
            this string description,
            StringComparison stringComparison = StringComparison.CurrentCultureIgnoreCase)
            where TEnum : Enum, IConvertible
        {
            // Public fields without a DescriptionAttribute are skipped. By default the comparison
            // ignores case under the current culture, so "Active" matches "active".
            var any = typeof(TEnum).GetFields().Select(f => new { Field = f,
                    Attribute = System.Attribute.GetCustomAttribute(f, typeof(System.ComponentModel.DescriptionAttribute))
                    as System.ComponentModel.DescriptionAttribute })
                .Any(x => x.Attribute != null && x.Attribute.Description.Equals(description, stringComparison));
            return any;
        }
        /// <summary>
        /// Enum to string by description value.
        /// </summary>
        internal static TEnum FromDescription<TEnum>(
            this string description,
            StringComparison stringComparison = StringComparison.CurrentCultureIgnoreCase)
            where TEnum : Enum, IConvertible
        {
            // The guard is called without stringComparison, so it always uses the default
            // comparison.
            if (!HasFromDescription<TEnum>(description))
                return default;
            var value = typeof(TEnum).GetFields().Select(f => new { Field = f,
                    Attribute = System.Attribute.GetCustomAttribute(f, typeof(System.ComponentModel.DescriptionAttribute))
                    as System.ComponentModel.DescriptionAttribute })
                .FirstOrDefault(x =>
                    x.Attribute != null && x.Attribute.Description.Equals(description, stringComparison))
                .Field.GetValue(null);
            return (TEnum)value;
        }
    }
}
