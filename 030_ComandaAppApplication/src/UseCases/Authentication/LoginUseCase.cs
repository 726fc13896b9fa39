/*
 * Logs a user in by looking the user up by username and checking the password with the same
 * two-scheme test used for admin authorization. Anyone who is not an administrator must also hold
 * the login permission, and a successful login returns a generated token with basic user details.
 * An unknown user and a wrong password both raise the invalid-login error, and the permission
 * lookup runs only after the password has passed.
 */
using ComandaApp.Application.Services.Authentication.Login;
using ComandaApp.Contracts.Requests.Authentication;
using ComandaApp.Contracts.Responses.Authentication;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Security.Cryptography;
using ComandaApp.Domain.Security.Tokens;
using ComandaApp.Exception;
using ConsumerException = ComandaApp.Exception.ConsumerException;

namespace ComandaApp.Application.UseCases.Authentication
{
    public class LoginUseCase(
        IAuthService loginService,
        IPasswordEncryption passwordEncryption,
        ITokenGenerator tokenGenerator) : ILoginUseCase
    {
        /// <summary>
        /// Permission id passed to HasPermissionAsync for users who are not administrators.
        /// </summary>
        private const int PERMISSAO_LOGIN = 53;
        private readonly IPasswordEncryption _passwordEncryption = passwordEncryption;
        private readonly ITokenGenerator _tokenGenerator = tokenGenerator;
        private readonly IAuthService _loginService = loginService;

        public async Task<LoginResponse> Execute(LoginRequest request)
        {
            var user = await _loginService.GetByUsername(request.Username) ?? throw ConsumerException.InvalidLogin();

            var isPasswordValid = false;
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

            var userId = user.Id;
            var userType = user.Type;

            // The match is exact and case-sensitive, and administrators skip the permission lookup
            // entirely.
            if (userType != "Administrador")
            {
                var hasLoginPermission = await _loginService.HasPermissionAsync(userId, PERMISSAO_LOGIN);

                if (!hasLoginPermission)
                {
                    throw ConsumerException.UserWithoutPermission();
                }
            }

            // The display name falls back to the username when the contact name is null.
            var response = new LoginResponse
            {
                Token = await _tokenGenerator.GenerateToken(user),
                User = new UserInfoResponse
                {
                    Id = user.Id,
                    Name = user.Contact.Name ?? user.Username,
                    Username = user.Username
                }
            };
            return response;
        }
    }
}
