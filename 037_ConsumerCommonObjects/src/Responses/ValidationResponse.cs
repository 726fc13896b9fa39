using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Consumer.CommonObjects.Responses
{
    /// <summary>
    /// Resposta com dado que também traz as regras de validação não atendidas.
    /// </summary>
    public class ValidationResponse<T> : SingleResponse<T>
    {
        private List<ValidationResult> validations;

        public List<ValidationResult> Validations
        {
            get => validations ?? (validations = new List<ValidationResult>());
            set => validations = value;
        }

        public ValidationResponse()
        {
        }

        public ValidationResponse(bool success, string message) : base(success, message)
        {
        }
    }
}
