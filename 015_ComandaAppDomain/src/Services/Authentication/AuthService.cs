/*
 * Looks up a user by username by passing the call straight to the authentication repository it
 * gets through its primary constructor. The nullable result is returned unchanged.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Authentication;
using ComandaApp.Domain.Services.Authentication.Interfaces;

namespace ComandaApp.Domain.Services.Authentication
{
    public class AuthService(IAuthenticationRepository authReadOnlyRepository) : IAuthService
    {
        private readonly IAuthenticationRepository _authReadOnlyRepository = authReadOnlyRepository;

        public async Task<User?> GetByUsername(string username)
        {
            return await _authReadOnlyRepository.GetByUsernameAsync(username);
        }
    }
}
