using Consumer.CommonObjects.Responses;
using System;
using System.Collections.Generic;

namespace Consumer.Utils.Extensions.Responses
{
    /// <summary>
    /// Conversões entre os tipos de resposta, o atalho de falha por exceção e a resposta de uma
    /// lista de validações.
    /// </summary>
    public static class ExecutionResponseExtensions
    {
        /// <summary>Mensagem geral de uma resposta com validações.</summary>
        public const string MensagemValidacoes = "Existem validações";

        /// <summary>
        /// Lança <see cref="ResponseException"/> com a própria resposta quando ela não é sucesso;
        /// devolve a resposta para encadear.
        /// </summary>
        public static TResponse ThrowWhenFalse<TResponse>(this TResponse response) where TResponse : IExecutionResponse
        {
            if (response == null)
                throw new ResponseException(ResponseErrorMessages.ErroNaoInformado);
            if (!response.Success)
                throw new ResponseException(response);
            return response;
        }

        private static TTarget CopyResultTo<TTarget>(this IExecutionResponse source, TTarget target) where TTarget : IExecutionResponse
        {
            if (source != null)
            {
                target.Success = source.Success;
                target.Message = source.Message;
                target.Exception = source.Exception;
                target.ErrorMessages = new List<string>(source.ErrorMessages);
            }
            return target;
        }

        /// <summary>Mesmo resultado (sucesso, mensagem, exceção, validações), sem dado.</summary>
        public static SingleResponse<T> ToSingleResponse<T>(this IExecutionResponse response)
            => response.CopyResultTo(new SingleResponse<T>());

        /// <summary>Mesmo resultado, com a lista vazia.</summary>
        public static ListResponse<T> ToListResponse<T>(this IExecutionResponse response)
            => response.CopyResultTo(new ListResponse<T>());

        /// <summary>Mesmo resultado, sem dado.</summary>
        public static ExecutionResponse ToExecutionResponse(this IExecutionResponse response)
            => response.CopyResultTo(new ExecutionResponse());

        /// <summary>Mesmo resultado; o dado diz se a operação deu certo.</summary>
        public static ValidationResponse<bool> ToValidationResponse(this IExecutionResponse response)
        {
            var result = response.CopyResultTo(new ValidationResponse<bool>());
            result.Model = result.Success;
            return result;
        }

        /// <summary>
        /// Junta validações numa resposta: sem mensagens é sucesso; com mensagens é falha, com elas
        /// em <see cref="IExecutionResponse.ErrorMessages"/> e a mensagem geral informada.
        /// </summary>
        public static IExecutionResponse CriarResponse(this List<string> mensagens, string mensagem = MensagemValidacoes)
        {
            if (mensagens == null || mensagens.Count == 0)
                return new ExecutionResponse();
            return new ExecutionResponse(false, mensagem) { ErrorMessages = mensagens };
        }

        /// <summary>
        /// Como <see cref="CriarResponse(List{string}, string)"/>; com <paramref name="detalharMensagens"/>
        /// a mensagem geral é o texto das próprias validações, uma por linha.
        /// </summary>
        public static IExecutionResponse CriarResponse(this List<string> mensagens, bool detalharMensagens)
        {
            if (!detalharMensagens || mensagens == null || mensagens.Count == 0)
                return mensagens.CriarResponse();
            return mensagens.CriarResponse(string.Join(Environment.NewLine, mensagens));
        }
    }
}
