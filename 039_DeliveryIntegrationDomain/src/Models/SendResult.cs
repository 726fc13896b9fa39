namespace DeliveryIntegration.Domain.Models
{
    /// <summary>
    /// Resultado bruto de uma requisição HTTP: se o status foi de sucesso (2xx), o código do status
    /// (nulo quando não houve resposta) e o corpo como texto.
    /// </summary>
    public class SendResult
    {
        public bool Success { get; set; }
        public int? StatusCode { get; set; }
        public string Content { get; set; }
    }
}
