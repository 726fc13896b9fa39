/*
 * Works out which permissions a user holds. An unknown user gets none, an administrator gets every
 * value of the Permissions enum, and anyone else gets the permission ids of their access entries.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Repositories.Users;
using ComandaApp.Domain.Services.Authentication.Interfaces;

namespace ComandaApp.Domain.Services.Authentication
{
    public class PermissionService(IReadOnlyUserRepository readOnlyUserRepository) : IPermissionService
    {
        private readonly IReadOnlyUserRepository _readOnlyUserRepository = readOnlyUserRepository;
        /// <summary>
        /// Matched against user.Type by exact, case-sensitive string equality.
        /// </summary>
        private const string _admin = "Administrador";

        public async Task<IEnumerable<Permissions>> GetUserPermissions(string username)
        {
            var user = await _readOnlyUserRepository.GetUserByUsername(username);
            if (user is null) return [];

            if (user.Type.Equals(_admin)) return Enum.GetValues(typeof(Permissions)).Cast<Permissions>();

            // Each PermissionId is cast straight to Permissions, and the results are collected
            // into an array.
            return [.. user.Accesses.Select(a => (Permissions)a.PermissionId)];
        }
    }
}
