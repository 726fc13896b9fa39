/*
 * Maps enum members to and from the text of their DescriptionAttribute by reflection over the
 * enum's fields. ToDescription gives an empty string when the member has no such attribute, while
 * FromDescription needs an exact match.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Consumer.Providers.Application.Extensions
{
    public static class EnumExtensions
    {
        public static string ToDescription<TEnum>(this TEnum enumerator)
             where TEnum : Enum, IConvertible
        {
            // The field is found by the member's name, and SingleOrDefault keeps only an attribute
            // whose type is exactly DescriptionAttribute.
            return enumerator.GetType().GetField(enumerator.ToString()).GetCustomAttributes(false)
                .SingleOrDefault(attr => attr.GetType() == typeof(DescriptionAttribute))
                is DescriptionAttribute attribute ? attribute.Description ?? string.Empty : string.Empty;
        }

        public static TEnum FromDescription<TEnum>(this string description)
            where TEnum : Enum, IConvertible
        {
            var items = typeof(TEnum).GetFields()
                .Select(f => new
                {
                    Field = f,
                    Attribute = Attribute.GetCustomAttribute(f, typeof(DescriptionAttribute)) as DescriptionAttribute
                });

            // Matching is case-sensitive and ordinal; if two members share a description, the
            // first in field order wins.
            var attr = items.FirstOrDefault(x => x.Attribute?.Description == description);

            // When no field matches, attr is null and an ArgumentException is thrown.
            if (attr == null)
                throw new ArgumentException($"No {typeof(TEnum).Name} member has the description '{description}'.", nameof(description));

            return (TEnum)(attr.Field.GetValue(null));
        }
    }
}
