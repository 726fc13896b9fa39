/*
 * Bearer credential that counts as valid only when its token is non-empty.
 */
using System;

namespace Consumer.Providers.Application.Models
{
    public class BearerAuthentication : IAuthentication
    {
        public string Token { get; private set; }
        public AuthenticationType Type => AuthenticationType.Bearer;

        public BearerAuthentication(string token)
        {
            Token = token;
        }

        public bool IsValid() => !string.IsNullOrEmpty(Token);

        /// <summary>
        /// For token abc this gives "Bearer abc", the text BaseService parses into the
        /// Authorization header.
        /// </summary>
        public override string ToString() => $"{Type} {Token}";
    }
}
