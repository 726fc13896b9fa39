/*
 * Maps enum members to and from the text of their DescriptionAttribute by reflecting over the
 * enum's fields. ToDescription reads the attribute from the one field named like the value.
 * FromDescription scans every field for matching text.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace Consumer.PaymentHub.Provider.Extensions
{
    public static class EnumExtensions
    {
        public static string ToDescription<TEnum>(this TEnum enumerator) where TEnum : Enum, IConvertible
        {
            var attribute = enumerator
                .GetType()
                .GetField(enumerator.ToString())
                .GetCustomAttributes(false)
                .SingleOrDefault(attr => attr.GetType() == typeof(DescriptionAttribute))
                as DescriptionAttribute;

            // A member without a description yields an empty string, so
            // LedgerAdjustmentType.Credit gives "".
            return attribute?.Description ?? string.Empty;
        }

        /// <summary>
        /// Matches the description exactly and with case. When no member carries it, an
        /// ArgumentException is thrown.
        /// </summary>
        public static TEnum FromDescription<TEnum>(this string description) where TEnum : Enum, IConvertible
        {
            // Fields are scanned in declared order and FirstOrDefault keeps the first match, so
            // when two members share a description the earlier one wins.
            var enumValue = typeof(TEnum).GetFields()
                .Select(f => new
                {
                    Field = f,
                    Attribute = Attribute.GetCustomAttribute(f, typeof(DescriptionAttribute)) as DescriptionAttribute
                })
                .FirstOrDefault(x => x.Attribute?.Description == description)?.Field.GetValue(null);

            if (enumValue == null)
                throw new ArgumentException($"No {typeof(TEnum).Name} member has the description '{description}'.", nameof(description));

            // Unboxes the field's value, so "application/json".FromDescription<ContentType>()
            // returns ContentType.Json.
            return (TEnum)enumValue;
        }
    }
}
