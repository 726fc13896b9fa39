using System;

namespace Consumer.CommonObjects
{
    /// <summary>
    /// Regra de negócio não atendida: a mensagem é dirigida ao usuário.
    /// </summary>
    public class RuleValidationException : Exception
    {
        public RuleValidationException(string message) : base(message)
        {
        }
    }
}
