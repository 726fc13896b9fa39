using System;

namespace DeliveryIntegration.Service.Consumer
{
    /// <summary>
    /// Falha devolvida pela API do Consumer ao repassar uma chamada à plataforma: o status HTTP,
    /// o código e a descrição do erro, e se foi a plataforma (não a API) que recusou.
    /// </summary>
    public class ConsumerApiException : Exception
    {
        public int? StatusCode { get; }
        public string CodigoErro { get; }
        public string DescricaoErro { get; }
        public bool RecusaDoProvider { get; }

        public ConsumerApiException(int? statusCode, string codigoErro, string descricaoErro, bool recusaDoProvider, Exception innerException = null)
            : base(descricaoErro ?? $"Erro na API do Consumer (HTTP {statusCode}).", innerException)
        {
            StatusCode = statusCode;
            CodigoErro = codigoErro;
            DescricaoErro = descricaoErro;
            RecusaDoProvider = recusaDoProvider;
        }
    }
}
