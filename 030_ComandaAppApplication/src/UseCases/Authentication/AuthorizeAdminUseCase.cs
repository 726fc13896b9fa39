/*
 * Confirms that a username and password belong to an administrator without issuing a token. The
 * user is fetched by username, the password is checked by one of two schemes chosen from the
 * stored value, and only then is the user type checked. An unknown user and a wrong password raise
 * the same invalid-login error, while a valid non-administrator gets a permission error.
 */
using ComandaApp.Application.Services.Authentication.Login;
using ComandaApp.Contracts.Requests.Authentication;
using ComandaApp.Contracts.Responses.Authentication;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Security.Cryptography;
using ComandaApp.Exception;
using ConsumerException = ComandaApp.Exception.ConsumerException;

namespace ComandaApp.Application.UseCases.Authentication
{
    public class AuthorizeAdminUseCase(
        IAuthService authService,
        IPasswordEncryption passwordEncryption) : IAuthorizeAdminUseCase
    {
        private readonly IAuthService _authService = authService;
        private readonly IPasswordEncryption _passwordEncryption = passwordEncryption;

        public async Task<AuthorizeAdminResponse> Execute(AuthorizeAdminRequest request)
        {
            var user = await _authService.GetByUsername(request.Username)
                       ?? throw ConsumerException.InvalidLogin();

            bool isPasswordValid;
            // A stored value starting with "AQ" goes through Verify; any other value is compared
            // with the legacy encryption of the input.
            if (user.Password.StartsWith("AQ"))
            {
                isPasswordValid = _passwordEncryption.Verify(request.Password, user.Password);
            }
            else
            {
                var encryptedPassword = _passwordEncryption.EncryptLegacy(request.Password);
                isPasswordValid = user.Password.Equals(encryptedPassword);
            }

            if (!isPasswordValid)
                throw ConsumerException.InvalidLogin();

            if (user.Type != "Administrador")
                throw ConsumerException.UserWithoutPermission();

            return new AuthorizeAdminResponse { Authorized = true };
        }
    }
}
