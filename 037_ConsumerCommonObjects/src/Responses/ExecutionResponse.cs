using System;
using System.Collections.Generic;

namespace Consumer.CommonObjects.Responses
{
    /// <summary>
    /// Resposta sem dado. Criada vazia é sucesso; criada com uma exceção é falha, com a mensagem da
    /// exceção mais interna (a que diz a causa).
    /// </summary>
    public partial class ExecutionResponse : IExecutionResponse
    {
        private List<string> errorMessages;

        public bool Success { get; set; }
        public string Message { get; set; }

        public string ErrorMessage
        {
            get => Message;
            set => Message = value;
        }

        public Exception Exception { get; set; }

        public List<string> ErrorMessages
        {
            get => errorMessages ?? (errorMessages = new List<string>());
            set => errorMessages = value;
        }

        /// <summary>Sucesso, sem mensagem.</summary>
        public ExecutionResponse()
        {
            Success = true;
        }

        public ExecutionResponse(bool success, string message)
        {
            Success = success;
            Message = message;
        }

        /// <summary>
        /// Falha causada pela exceção, com a mensagem informada ou, sem ela, a da exceção: de uma
        /// <see cref="ResponseException"/> vale a mensagem dela e as validações da resposta que
        /// ela leva; das demais, a da exceção mais interna.
        /// </summary>
        public ExecutionResponse(Exception exception, string message = null)
        {
            Success = false;
            Exception = exception;
            if (exception is ResponseException rex)
            {
                Message = message ?? rex.Message;
                if (rex.Response != null && rex.Response.ErrorMessages.Count > 0)
                    ErrorMessages = new List<string>(rex.Response.ErrorMessages);
            }
            else
            {
                Message = message ?? InnerMostMessage(exception);
            }
        }

        /// <summary>Mensagem da exceção mais interna, a que explica a causa.</summary>
        internal static string InnerMostMessage(Exception exception)
        {
            var inner = exception;
            while (inner?.InnerException != null)
                inner = inner.InnerException;
            var message = inner?.Message;
            return string.IsNullOrWhiteSpace(message) ? ResponseErrorMessages.ErroNaoInformado : message;
        }
    }
}
