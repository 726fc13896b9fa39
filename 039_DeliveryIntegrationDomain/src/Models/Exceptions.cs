using System;
using System.Linq;

namespace DeliveryIntegration.Domain.Models
{
    /// <summary>
    /// Falha de uma chamada à plataforma: o status HTTP, o código de erro da plataforma, se a falha
    /// é permanente (tentar de novo não adianta) e se deve ser tratada como sucesso idempotente.
    /// </summary>
    public class IntegrationApiException : Exception
    {
        /// <summary>Status HTTP que indicam recusa definitiva da requisição.</summary>
        private static readonly int[] StatusPermanentes = { 400, 401, 403, 404, 405, 409, 410, 422 };

        public int? HttpStatusCode { get; }
        public string ErrorCode { get; }
        public bool IsPermanent { get; }
        public string StatusApi { get; }
        public bool IdempotentSuccess { get; }
        /// <summary>Nome da integração que gerou a falha.</summary>
        public string Origem { get; set; }

        public IntegrationApiException(int? httpStatusCode = null, string errorCode = null, string message = null,
            bool isPermanent = false, string statusApi = null, bool idempotentSuccess = false, Exception innerException = null)
            : base(message, innerException)
        {
            HttpStatusCode = httpStatusCode;
            ErrorCode = errorCode;
            IsPermanent = isPermanent;
            StatusApi = statusApi;
            IdempotentSuccess = idempotentSuccess;
        }

        /// <summary>
        /// Verdadeiro para os status 4xx de recusa (dados ou credenciais inválidos); falso sem
        /// status, para 408/429 e para 5xx.
        /// </summary>
        public static bool EhPermanente(int? httpStatusCode)
            => httpStatusCode.HasValue && StatusPermanentes.Contains(httpStatusCode.Value);
    }

    /// <summary>
    /// A integração está desconectada: a plataforma recusou as credenciais e só uma nova
    /// autorização a reconecta.
    /// </summary>
    public class IntegracaoDesconectadaException : IntegrationApiException
    {
        public IntegracaoDesconectadaException(string origem, string message, Exception innerException = null)
            : base(null, null, message, true, null, false, innerException)
        {
            Origem = origem;
        }
    }
}
