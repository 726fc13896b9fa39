using System;

namespace ApiClient.Abstractions.Entregador.Modelos
{
    /// <summary>Opções de uma requisição à API de entregadores.</summary>
    public class RequestOptions
    {
        /// <summary>Autenticada por padrão (token Bearer do GetAccessTokenCallback).</summary>
        public RequestOptions(TimeSpan timeout, bool autenticate = true)
        {
            Timeout = timeout;
            Autenticate = autenticate;
        }

        /// <summary>Tempo de espera pretendido para a requisição.</summary>
        public TimeSpan Timeout { get; set; }

        /// <summary>Envia o cabeçalho Authorization com o token de acesso.</summary>
        public bool Autenticate { get; set; }
    }
}
