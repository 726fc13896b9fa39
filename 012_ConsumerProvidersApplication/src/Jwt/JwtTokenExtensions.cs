using Consumer.Providers.Application.Extensions;
using Microsoft.IdentityModel.Tokens;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace Consumer.Providers.Application.Jwt
{
    public static class JwtTokenExtensions
    {
        public static JwtSecurityToken GetJwtToken(this string token)
        {
            var tokenHandler = new JwtSecurityTokenHandler();
            // ReadToken throws on malformed input; callers below catch it.
            var tokenS = tokenHandler.ReadToken(token) as JwtSecurityToken;

            return tokenS;
        }

        public static string GetJwtTokenClaimValue(this string token, string claimType)
        {
            try
            {
                // Null or unreadable tokens and missing claims all give an empty string, never an
                // exception.
                var claim = GetJwtToken(token).Claims.FirstOrDefault(claim => claim.Type == claimType);
                return claim?.Value ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Valida se o JWT expirou, comparando o claim "exp" com o horário atual no formato Unix Epoch.
        /// Ver https://www.epochconverter.com/.
        /// </summary>
        /// <param name="token">JWT a ser validado.</param>
        /// <param name="now">Horário atual, usado para verificar a expiração. Default: <see cref="DateTime.UtcNow"/>.</param>
        public static bool IsExpired(this string token, DateTime? now = default)
        {
            var jwtExpClaimValueString = token.GetJwtTokenClaimValue("exp");
            // A token without a readable exp counts as expired.
            if (string.IsNullOrEmpty(jwtExpClaimValueString)) return true;

            // A non-integer exp makes long.Parse throw. For example, exp 60 means 1970-01-01
            // 00:01:00 UTC, compared against UTC now.
            var tokenExpireAt = long.Parse(jwtExpClaimValueString).FromUnixEpochDate();
            return (now ?? DateTime.UtcNow) > tokenExpireAt;
        }
    }
}
