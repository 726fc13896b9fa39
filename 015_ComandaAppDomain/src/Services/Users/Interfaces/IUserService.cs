/*
 * Lists users or finds one by username and a string id.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Services.Users.Interfaces;
public interface IUserService
{
    Task<List<User>> GetAllUsers();
    Task<User?> GetUserByUsernameAndId(string username, string id);
}    
