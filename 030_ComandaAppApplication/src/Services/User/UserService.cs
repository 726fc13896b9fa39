/*
 * Passes user lookups straight to the read-only user repository: one call returns every user, and
 * the other looks one up by username and id and gives a nullable result.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Users;

namespace ComandaApp.Application.Services.Users;

public class UserService(
    IReadOnlyUserRepository readOnlyUserRepository
    ) : IUserService
{
    private readonly IReadOnlyUserRepository _readOnlyUserRepository = readOnlyUserRepository;

    public async Task<List<Domain.Entities.User>> GetAllUsers()
    {
        return await _readOnlyUserRepository.GetUsers();
    }
    public async Task<Domain.Entities.User?> GetUserByUsernameAndId(string username, string id)
    {
        return await _readOnlyUserRepository.GetUserByUsernameAndId(username, id);
    }
}
