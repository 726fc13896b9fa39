using System;
using System.Collections.Generic;

namespace Consumer.CommonObjects.Responses
{
    /// <summary>
    /// Resultado de uma operação: se deu certo, a mensagem para o usuário, a exceção que a derrubou
    /// e as mensagens de validação que a impediram.
    /// </summary>
    public interface IExecutionResponse
    {
        bool Success { get; set; }
        /// <summary>Mensagem da resposta (de sucesso ou de falha).</summary>
        string Message { get; set; }
        /// <summary>O mesmo texto de <see cref="Message"/>, pelo nome usado nos tratamentos de falha.</summary>
        string ErrorMessage { get; set; }
        Exception Exception { get; set; }
        /// <summary>Mensagens de validação que impediram a operação; nunca nula.</summary>
        List<string> ErrorMessages { get; set; }
    }
}
