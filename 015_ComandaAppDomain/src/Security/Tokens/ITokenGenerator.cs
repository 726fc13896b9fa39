/*
 * Builds a token string for a User, asynchronously.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Security.Tokens;

public interface ITokenGenerator
{
    Task<string> GenerateToken(User user);
}
