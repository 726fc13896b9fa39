/*
 * Carries the result of the authenticate and refresh calls: the user id, the access and refresh
 * tokens with their expiry values, and the creation time.
 */
using Consumer.Providers.Application.Models;
using System;

namespace Consumer.Auth.Provider.Models.Auth
{
    public class AuthResponse : Response
    {
        public string UserId { get; set; }
        public string TokenType { get; set; }
        public string AccessToken { get; set; }
        public double AccessTokenExpiresIn { get; set; }
        public string RefreshToken { get; set; }
        public double RefreshTokenExpiresIn { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
