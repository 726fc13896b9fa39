namespace DeliveryIntegration.Domain.Models
{
    /// <summary>
    /// Outcome of a status change sent to a delivery platform (confirmation, dispatch...). On a
    /// failure it keeps the platform's HTTP status and error code; AceitaIntegracao tells that the
    /// order may still be integrated locally (e.g. it was already accepted elsewhere), and
    /// ErroPermanente that repeating the change will not help.
    /// </summary>
    public class StatusChangeResult
    {
        public bool Success { get; private set; }
        public string Message { get; private set; }
        public int? StatusCode { get; private set; }
        public string ErrorCode { get; private set; }
        public bool AceitaIntegracao { get; private set; }
        public bool ErroPermanente { get; private set; }

        public static StatusChangeResult Ok() => new StatusChangeResult { Success = true };

        public static StatusChangeResult Falha(int? statusCode, string errorCode, string message, bool aceitaIntegracao = false, bool erroPermanente = false)
            => new StatusChangeResult
            {
                StatusCode = statusCode,
                ErrorCode = errorCode,
                Message = message,
                AceitaIntegracao = aceitaIntegracao,
                ErroPermanente = erroPermanente
            };
    }
}
