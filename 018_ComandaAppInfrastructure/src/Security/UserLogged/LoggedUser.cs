/*
 * Resolves the current request's user from its JWT. It decodes the token the provider returns,
 * takes the username and id claims that TokenGenerator writes, and loads that user with its
 * contact from the user repository.
 */
using System.Linq;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Authentication;
using ComandaApp.Domain.Repositories.Users;
using ComandaApp.Domain.Security.Tokens;
using ComandaApp.Domain.Security.UserLogged;
using System.IdentityModel.Tokens.Jwt;

namespace ComandaApp.Infrastructure.Security.UserLogged;

internal class LoggedUser(IReadOnlyUserRepository userRepository, ITokenProvider tokenProvider) : ILoggedUser
{
    private readonly IReadOnlyUserRepository _userRepository = userRepository;
    private readonly ITokenProvider _tokenProvider = tokenProvider;
    
    public async Task<User> Get()
    {
        var tokenProvider = _tokenProvider.TokenOnRequest();
        
        JwtSecurityTokenHandler jwtHandler = new();
        // ReadJwtToken decodes the token into claims and throws an ArgumentException for a null or
        // malformed string.
        JwtSecurityToken token = jwtHandler.ReadJwtToken(tokenProvider);

        // First throws InvalidOperationException when a claim is missing, for example in a token
        // without consumer:username.
        var username = token.Claims.First(claim => claim.Type.Equals("consumer:username")).Value;
        var userId = token.Claims.First(claim => claim.Type.Equals("consumer:id")).Value;
        
        // The id stays a string here. The repository parses it and throws if no matching user
        // exists.
        return await _userRepository.GetUserByUsernameAndId(username, userId);
    }
}
