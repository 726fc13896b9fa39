using System.Net;

namespace Consumer.Providers.Application.Exceptions
{
    /// <summary>
    /// Lançada quando a autenticação falha (HTTP 401).
    /// </summary>
    public class UnauthorizedException : ProviderException
    {
        /// <summary>
        /// Fixes the status to 401 and the message to "Unauthorized", so callers can tell rejected
        /// credentials apart from other provider errors by type.
        /// </summary>
        public UnauthorizedException() : base(HttpStatusCode.Unauthorized, "Unauthorized") { }
    }
}
