/*
 * Looks up a user by username and checks whether a collaborator holds a given permission id.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Application.Services.Authentication.Login;

public interface IAuthService
{
    Task<User?> GetByUsername(string username);
    Task<bool> HasPermissionAsync(int collaboratorId, int permissionId);
}
