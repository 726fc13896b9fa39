/*
 * Service-level lookup of a User by username.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Services.Authentication.Interfaces;
public interface IAuthService
{
    Task<User> GetByUsername(string username);
}
