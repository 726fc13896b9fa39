/*
 * Resolves the currently logged-in User asynchronously.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Security.UserLogged;
public interface ILoggedUser
{
    Task<User> Get();
}
