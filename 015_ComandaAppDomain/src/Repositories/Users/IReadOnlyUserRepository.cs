/*
 * User lookups: all users, one by username, or one by username together with a string id.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Repositories.Users;

public interface IReadOnlyUserRepository
{
    Task<List<User>> GetUsers();
    Task<User?> GetUserByUsername(string username);
    Task<User?> GetUserByUsernameAndId(string username, string id);
}
