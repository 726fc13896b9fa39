using Consumer.Providers.Application.Models;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Consumer.Providers.Application.Services
{
    /// <summary>
    /// Define a interface base para os serviços de comunicação HTTP.
    /// </summary>
    public interface IBaseService
    {
        /// <summary>
        /// Evento disparado antes da construção da requisição.
        /// </summary>
        event Action<Request> OnBeforeBuildRequest;

        /// <summary>
        /// Evento disparado antes do envio da requisição.
        /// </summary>
        event Action<Request, HttpRequestMessage> OnBeforeSendRequest;

        /// <summary>
        /// Envia uma requisição e retorna a resposta tipada.
        /// </summary>
        Task<TResponse> RequestAsync<TRequest, TResponse>(TRequest request, CancellationToken cancellationToken = default)
            where TRequest : Request
            where TResponse : Response, new();
    }
}
