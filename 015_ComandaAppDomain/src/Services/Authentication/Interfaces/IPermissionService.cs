/*
 * Lists a user's Permissions enum values, looked up by username.
 */
using ComandaApp.Domain.Enums;

namespace ComandaApp.Domain.Services.Authentication.Interfaces;

public interface IPermissionService
{
    Task<IEnumerable<Permissions>> GetUserPermissions(string username);
}
