// Stands in for the ticket format of the application cookie (the cookie middleware's job): the identity's
// claims travel in the user data of a FormsAuthenticationTicket, encrypted with the machine key.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Web;
using System.Web.Security;
using Microsoft.Owin.Security;

namespace Microsoft.Owin.Host.SystemWeb
{
    internal static class CookieTicket
    {
        public const string AuthenticationType = "ApplicationCookie";

        public const string NomeCookie = ".AspNet." + AuthenticationType;

        /// <summary>The cookie middleware's default lifetime.</summary>
        private static readonly TimeSpan Validade = TimeSpan.FromDays(14);

        public static void Gravar(HttpContextBase context, ClaimsIdentity identity, AuthenticationProperties properties)
        {
            var agora = DateTime.Now;
            var expira = properties.ExpiresUtc?.LocalDateTime ?? agora.Add(Validade);

            var ticket = new FormsAuthenticationTicket(1, identity.Name ?? "", agora, expira, properties.IsPersistent,
                                                       Serializar(identity), "/");
            var cookie = new HttpCookie(NomeCookie, FormsAuthentication.Encrypt(ticket))
            {
                HttpOnly = true,
                Path = "/",
                Secure = context.Request.IsSecureConnection
            };
            // A cookie that is not persistent lives until the browser closes.
            if (properties.IsPersistent)
                cookie.Expires = expira;

            context.Response.Cookies.Set(cookie);
        }

        public static void Remover(HttpContextBase context)
        {
            context.Response.Cookies.Set(new HttpCookie(NomeCookie, "")
            {
                HttpOnly = true,
                Path = "/",
                Expires = DateTime.Now.AddYears(-1)
            });
        }

        /// <summary>The identity in the request's cookie, or null when there is none or it is invalid or expired.</summary>
        public static ClaimsIdentity Ler(HttpRequestBase request, out AuthenticationProperties properties)
        {
            properties = null;
            var cookie = request.Cookies[NomeCookie];
            if (cookie == null || string.IsNullOrEmpty(cookie.Value))
                return null;

            FormsAuthenticationTicket ticket;
            try
            {
                ticket = FormsAuthentication.Decrypt(cookie.Value);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is HttpException || ex is System.Security.Cryptography.CryptographicException)
            {
                return null;
            }

            // No valid ticket is reissued, so the sliding expiration that the cookie middleware
            // applies by default does not happen.
            if (ticket == null || ticket.Expired)
                return null;

            // The rest of the properties dictionary, which the middleware's ticket keeps, is never
            // stored, so only these three values come back.
            properties = new AuthenticationProperties
            {
                IsPersistent = ticket.IsPersistent,
                IssuedUtc = ticket.IssueDate.ToUniversalTime(),
                ExpiresUtc = ticket.Expiration.ToUniversalTime()
            };
            return Desserializar(ticket.UserData);
        }

        /// <summary>Authentication type on the first line, then one "type=value" line per claim, both URL-encoded.</summary>
        private static string Serializar(ClaimsIdentity identity)
        {
            var texto = new StringBuilder(HttpUtility.UrlEncode(identity.AuthenticationType ?? AuthenticationType));
            foreach (var claim in identity.Claims)
                texto.Append('\n').Append(HttpUtility.UrlEncode(claim.Type)).Append('=').Append(HttpUtility.UrlEncode(claim.Value));
            return texto.ToString();
        }

        private static ClaimsIdentity Desserializar(string userData)
        {
            var linhas = (userData ?? "").Split('\n');
            var claims = new List<Claim>();
            foreach (var linha in linhas.Skip(1))
            {
                var separador = linha.IndexOf('=');
                if (separador < 0)
                    continue;
                claims.Add(new Claim(HttpUtility.UrlDecode(linha.Substring(0, separador)), HttpUtility.UrlDecode(linha.Substring(separador + 1))));
            }
            // Issuers, value types and the identity's own name and role claim types are all lost
            // here, though the middleware's ticket keeps them; these two claim types are fixed
            // instead.
            return new ClaimsIdentity(claims, HttpUtility.UrlDecode(linhas[0]), ClaimTypes.Name, ClaimTypes.Role);
        }
    }
}
