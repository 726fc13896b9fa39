/*
 * Contract for resolving the permissions of a user, looked up by username.
 */
using ComandaApp.Domain.Enums;

namespace ComandaApp.Domain.Security.Permission;

public interface IPermissionService
{
    Task<IEnumerable<Permissions>> GetUserPermissions(string username);
}
