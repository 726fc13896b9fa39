/*
 * Looks up a user by username and checks whether a collaborator holds a permission, both
 * identified by numeric id.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Repositories.Authentication;

public interface IAuthenticationRepository
{
    Task<User> GetByUsernameAsync(string username);
    Task<bool> HasPermissionAsync(int collaboratorId, int permissionId);
}
