/*
 * Validates a property, field or parameter as text whose presence depends on a flag and whose
 * length must fall in a closed range. A null value, or an empty string, passes when the field is
 * not required and fails otherwise. Any other value is converted with ToString and its length is
 * checked against both bounds, with an optional group label added to every failure message.
 */
using System.ComponentModel.DataAnnotations;

namespace CALVONO.Common.Attributes
{
    /// <summary>
    /// Realiza a validação de campo requirido opcional.
    /// Exemplo: RG ou CPF.
    /// </summary>
    [System.AttributeUsage(
        System.AttributeTargets.Property
        | System.AttributeTargets.Field
        | System.AttributeTargets.Parameter,
        AllowMultiple = false)
    ]
    public class OptionalRequiredAttribute : ValidationAttribute
    {
        private readonly bool required;
        private readonly string group;
        private readonly int minimunLength;
        private readonly int maximumLength;

        public OptionalRequiredAttribute(bool required, int minLength, int maxLength, string group)
        {
            this.required = required;
            this.group = group;
            this.minimunLength = minLength;
            this.maximumLength = maxLength;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            string s = null;
            string grupoMensagem = null;

            // When group is null or empty the suffix stays null, which string concatenation treats
            // as empty, so messages carry no group text.
            if (!string.IsNullOrEmpty(group))
            {
                grupoMensagem = " (Grupo: " + group + ")";
            }

            // Only strings count as empty here; a non-string value whose ToString yields "" skips
            // this branch and fails the length check whenever minLength is above zero.
            if (value == null || (value is string && string.IsNullOrEmpty(value.ToString())))
            {
                if (!required)
                {
                    return ValidationResult.Success;
                }
                else
                {
                    return new ValidationResult("O campo " + validationContext.DisplayName + " é obrigatório" + grupoMensagem + ".");
                }
            }

            try
            {
                s = value.ToString();
            }
            catch (System.Exception)
            {
                return new ValidationResult("Ocorreu um erro ao analisar o valor do campo " + validationContext.DisplayName + grupoMensagem + ".");
            }

            // Both bounds are inclusive: with min 11 and max 14, a 14-character value passes and a
            // 15-character one fails.
            if (s.Length >= minimunLength && s.Length <= maximumLength)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(string.Format("O tamanho campo {0} ({1}) deve estar entre {2} e {3}{4}.", validationContext.DisplayName, s.Length, minimunLength, maximumLength, grupoMensagem));
        }
    }
}
