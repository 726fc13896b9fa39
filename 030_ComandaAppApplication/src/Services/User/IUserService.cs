/*
 * Declares user lookups, either all users or one user matched by username and a string id.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Application.Services.Users;

public interface IUserService
{
    Task<List<Domain.Entities.User>> GetAllUsers();
    Task<Domain.Entities.User> GetUserByUsernameAndId(
        string username,
        string id);
}
