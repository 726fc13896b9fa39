using System;

namespace Consumer.CommonObjects.Responses
{
    /// <summary>
    /// Leva uma resposta de falha para cima pela pilha: quem captura devolve <see cref="Response"/>
    /// (ou a converte para o tipo de resposta que retorna).
    /// </summary>
    public class ResponseException : Exception
    {
        public IExecutionResponse Response { get; }

        public ResponseException(IExecutionResponse response)
            : this(response, response?.ErrorMessage)
        {
        }

        public ResponseException(IExecutionResponse response, string message)
            : base(message ?? ResponseErrorMessages.ErroNaoInformado, response?.Exception)
        {
            Response = response ?? new ExecutionResponse(false, message);
        }

        /// <summary>Falha descrita só pela mensagem.</summary>
        public ResponseException(string message)
            : this(new ExecutionResponse(false, message), message)
        {
        }
    }
}
