/*
 * Builds a signed JWT for a User. It takes identity claims from the user and its contact, adds
 * role claims from the permissions IPermissionService returns for the username, and signs with
 * HMAC-SHA256 using a key built from the configured signing string. SecurityKey supplies that key
 * on each GenerateToken call. LoggedUser reads back the consumer:username and consumer:id claims
 * written here.
 */
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Security.Permission;
using ComandaApp.Domain.Security.Tokens;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using System.Security.Claims;
using System.IdentityModel.Tokens.Jwt;
using ComandaApp.Domain.Entities;

namespace ComandaApp.Infrastructure.Security;

public class TokenGenerator(uint expirationTimeMinutes, string signingKey, IPermissionService permissionService) : ITokenGenerator
{
    /// <summary>
    /// GenerateToken adds this value to the current UTC time as days. For example, 7 gives a token
    /// expiring seven days after issue.
    /// </summary>
    private readonly uint _expirationToken = expirationTimeMinutes;
    private readonly string _signingKey = signingKey;
    private readonly IPermissionService _permissionService = permissionService;
    
    public async Task<string> GenerateToken(User user)
    {
        // user.Contact must be non-null, or building the name and email claims throws. A null Name
        // or Email becomes an empty string.
        var claims = new List<Claim>
        {
            new Claim("consumer:id", user.Id.ToString()),
            new Claim("consumer:username", user.Username),
            new Claim("consumer:name", user.Contact.Name ?? string.Empty),
            new Claim("consumer:email", user.Contact.Email ?? string.Empty),
            new Claim("consumer:contactId", user.ContactId.ToString()),

        };
        
        var permissions = await _permissionService.GetUserPermissions(user.Username);

        // Each permission check is independent, so a user carries zero to three role claims. A
        // user with none gets a token with identity claims only.
        if (permissions.Contains(Permissions.AcessarComandaMobile)) // Comanda APP
        {
            claims.Add(new Claim(ClaimTypes.Role, "ComandaMobile"));
        }
        
        if (permissions.Contains(Permissions.AcessarMonitorPreparo)) // Monitor Preparo
        {
            claims.Add(new Claim(ClaimTypes.Role, "MonitorPreparo"));
        }
        
        if (permissions.Contains(Permissions.AcessarSmartDelivery)) // Smart Delivery
        {
            claims.Add(new Claim(ClaimTypes.Role, "SmartDelivery"));
        }

        // Every token carries these fixed audience and issuer strings.
        var tokenDescriptor = new SecurityTokenDescriptor
        {
            Expires = DateTime.UtcNow.AddDays(_expirationToken),
            SigningCredentials = new SigningCredentials(SecurityKey(), SecurityAlgorithms.HmacSha256Signature),
            Subject = new ClaimsIdentity(claims),
            Audience = "consumer-app-api",
            Issuer = "consumer-app-auth"
        };
        
        var tokenHandler = new JwtSecurityTokenHandler();
        // CreateToken signs the descriptor, and WriteToken serialises the result to the compact
        // header.payload.signature form.
        var token = tokenHandler.CreateToken(tokenDescriptor);

        return tokenHandler.WriteToken(token);
    }

    private SymmetricSecurityKey SecurityKey()
    {
        // The key bytes are the UTF-8 encoding of the configured string, so a null string throws
        // here.
        return new SymmetricSecurityKey(System.Text.Encoding.UTF8.GetBytes(_signingKey));
    }
}
