/*
 * Resolves a user's permissions from the user repository: an unknown username gets an empty set,
 * an administrator gets every Permissions value, and any other user gets one value per access
 * record.
 */
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Repositories.Users;

namespace ComandaApp.Domain.Security.Permission;
public class PermissionService : IPermissionService
{
    const string _admin = "Administrador";
    private readonly IReadOnlyUserRepository _readOnlyUserRepository;

    public PermissionService(IReadOnlyUserRepository readOnlyUserRepository)
    {
        _readOnlyUserRepository = readOnlyUserRepository;
    }

    public async Task<IEnumerable<Permissions>> GetUserPermissions(string username)
    {
        var user = await _readOnlyUserRepository.GetUserByUsername(username);
        if (user == null)
            return [];

        // Only a type equal to _admin returns all enum values; any other type falls through to the
        // access records.
        if (user.Type.Equals(_admin))
            return Enum.GetValues(typeof(Permissions)).Cast<Permissions>();

        var permissions = new List<Permissions>();
        // Each PermissionId is cast straight to the enum.
        permissions.AddRange(user.Accesses.Select(a => (Permissions)a.PermissionId));
        return permissions.AsReadOnly();
    }
}
