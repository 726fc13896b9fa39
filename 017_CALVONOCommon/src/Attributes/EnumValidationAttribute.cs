/*
 * Validates that a value belongs to the enum type in EnumType. Null values always pass, and so
 * does everything when AllowUnknown is true. Strings are checked as member names; any other value
 * is checked as a numeric member value.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace CALVONO.Common.Attributes
{
    /// <summary>
    /// Atributo de validação para verificar se um dado valor existe na Enum.
    /// </summary>
    public class EnumValidationAttribute : ValidationAttribute
    {
        /// <summary>
        /// Indica se o valor pode ser desconhecido.
        /// </summary>
        public bool AllowUnknown { get; set; }

        /// <summary>
        /// Tipo da Enum para validação do valor.
        /// </summary>
        public Type EnumType { get; set; }

        public override bool IsValid(object value)
        {
            bool valid = true;

            if (value != null && !AllowUnknown)
            {
                // Enum.IsDefined matches a string only against exact, case-sensitive member names.
                // Other values go through Enum.ToObject so that an int or byte is checked against
                // the underlying member values.
                object enumValue = value is string ? value : Enum.ToObject(this.EnumType, value);
                valid = Enum.IsDefined(this.EnumType, enumValue);
            }

            return valid;
        }
    }
}
