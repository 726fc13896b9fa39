/*
 * Extracts the raw bearer token from the current request's Authorization header. It throws
 * ConsumerException when there is no HttpContext, or when the header is missing, lacks the Bearer
 * prefix or is empty after it. The token is only extracted here, not validated.
 */
using ComandaApp.Domain.Security.Tokens;
using ComandaApp.Exception;

namespace ComandaApp.Api.Security.Token
{
    public class TokenProvider : ITokenProvider
    {
        #region Fields
        private readonly IHttpContextAccessor _contextAccessor;
        private const string BEARER_PREFIX = "Bearer ";
        #endregion

        #region Constructor
        public TokenProvider(IHttpContextAccessor httpContextAccessor)
        {
            _contextAccessor = httpContextAccessor;
        }
        #endregion

        #region Public Methods
        public string TokenOnRequest()
        {
            if (_contextAccessor.HttpContext is null)
            {
                throw ConsumerException.Configuration("HttpContext não disponível para obter o token.");
            }

            // Only the first Authorization value is read, and any further values are ignored.
            var authorizationHeader = _contextAccessor.HttpContext.Request.Headers.Authorization.FirstOrDefault();

            if (string.IsNullOrWhiteSpace(authorizationHeader))
            {
                throw ConsumerException.Unauthorized("Token de autorização é obrigatório.");
            }

            // The prefix test ignores case, so "bearer abc" is accepted. Because the prefix
            // includes the space, a bare "Bearer" fails here with the format error rather than the
            // empty-token error.
            if (!authorizationHeader.StartsWith(BEARER_PREFIX, StringComparison.OrdinalIgnoreCase))
            {
                throw ConsumerException.Unauthorized("Formato de token inválido. Use 'Bearer {token}'.");
            }

            // Text after the prefix is trimmed, so "Bearer  abc " yields "abc" and "Bearer    "
            // yields an empty token.
            var token = authorizationHeader[BEARER_PREFIX.Length..].Trim();

            if (string.IsNullOrWhiteSpace(token))
            {
                throw ConsumerException.Unauthorized("Token não fornecido após 'Bearer'.");
            }

            return token;
        }
        #endregion
    }
}
