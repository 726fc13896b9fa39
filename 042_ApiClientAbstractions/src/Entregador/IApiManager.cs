using System;
using System.Threading.Tasks;
using ApiClient.Abstractions.Entregador.Modelos;
using Consumer.CommonObjects.Responses;

namespace ApiClient.Abstractions.Entregador
{
    /// <summary>
    /// Envia requisições JSON à API de entregadores. Cada método devolve o corpo da resposta em
    /// Model (também numa resposta de falha) e nunca lança: falhas voltam como resposta sem sucesso.
    /// </summary>
    public interface IApiManager
    {
        /// <summary>Fornece o token de acesso das requisições com <see cref="RequestOptions.Autenticate"/>.</summary>
        Func<Task<string>> GetAccessTokenCallback { get; set; }

        /// <summary>Converte os corpos das respostas nos modelos da API.</summary>
        IConversorResultado Conversor { get; set; }

        Task<SingleResponse<string>> EnviarGetAsync(string url, RequestOptions options);

        Task<SingleResponse<string>> EnviarPostAsync(string url, RequestOptions options, string jsonContent);

        Task<SingleResponse<string>> EnviarPutAsync(string url, RequestOptions options, string jsonContent);

        Task<SingleResponse<string>> EnviarPatchAsync(string url, RequestOptions options, string jsonContent);

        Task<SingleResponse<string>> EnviarDeleteAsync(string url, RequestOptions options);
    }
}
