/*
 * Builds a JSON POST that carries the refresh token as bearer authentication, which
 * RefreshTokenAsync checks for.
 */
using Consumer.Providers.Application.Models;

namespace Consumer.Auth.Provider.Models.Auth
{
    public class RefreshCredentialsRequest : Request
    {
        public RefreshCredentialsRequest(string refreshToken)
        {
            ContentType = Providers.Application.Models.ContentType.Json;
            Method = RequestMethod.POST;

            AddBearerAuthentication(refreshToken);
        }
    }
}
