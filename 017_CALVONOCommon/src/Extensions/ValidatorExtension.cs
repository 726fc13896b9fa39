using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace CALVONO.Common.Extensions
{
    /// <summary>
    /// An validator helper extension for easy of uses.
    /// </summary>
    public static class ValidatorExtension
    {
        /// <summary>
        /// Try validate an object using validation based on the data annotations.
        /// </summary>
        /// <param name="validate">The object to be validated.</param>
        /// <returns>True when the object is valid or false otherwise.</returns>
        public static bool TryValidateObject(this object validate)
        {
            // A null object makes ValidationContext throw ArgumentNullException.
            var validationContext = new ValidationContext(validate, null, null);
            // Without validateAllProperties only [Required] is checked, so attributes like
            // EnumValidation or OptionalRequired are skipped here.
            return Validator.TryValidateObject(validate, validationContext, null);
        }

        /// <summary>
        /// Validates an object instance and returns a list of validations.
        /// </summary>
        /// <param name="self">The object to be validated.</param>
        /// <returns>A collection with the validation results.</returns>
        public static ICollection<ValidationResult> Validate(this object self)
        {
            // Passes true, so every property attribute is checked.
            return self.Validate(true);
        }

        /// <summary>
        /// Validates an object instance and returns a list of validations.
        /// </summary>
        /// <param name="validate">The object to be validated.</param>
        /// <param name="validateAll">true to validate all properties; if false only required attributes are validated.</param>
        /// <returns>A collection with the validation results.</returns>
        public static ICollection<ValidationResult> Validate(this object validate, bool validateAll)
        {
            // An empty list means valid. Nested objects are not validated recursively.
            var results = new List<ValidationResult>();
            var validationContext = new ValidationContext(validate, null, null);

            // Execute the validation and it's results into a collection of results.
            Validator.TryValidateObject(validate, validationContext, results, validateAll);

            return results;
        }
    }
}
