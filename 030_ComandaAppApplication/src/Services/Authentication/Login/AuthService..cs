/*
 * Looks up a user by username and checks whether a collaborator holds a given permission, passing
 * each call straight to the injected authentication repository and returning its result unchanged.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Authentication;

namespace ComandaApp.Application.Services.Authentication.Login
{
    public class AuthService(IAuthenticationRepository authRepository) : IAuthService
    {
        private readonly IAuthenticationRepository _authRepository = authRepository;

        public async Task<User?> GetByUsername(string username)
        {
            return await _authRepository.GetByUsernameAsync(username);
        }

        public async Task<bool> HasPermissionAsync(int collaboratorId, int permissionId)
        {
            return await _authRepository.HasPermissionAsync(collaboratorId, permissionId);
        }
    }
}
