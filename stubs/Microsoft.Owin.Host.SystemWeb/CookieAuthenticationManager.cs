// Stands in for the authentication manager that Microsoft.Owin's context hands out, together with the
// cookie middleware behind it: sign-in writes the application cookie (CookieTicket), sign-out removes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Owin.Security;

namespace Microsoft.Owin.Host.SystemWeb
{
    internal sealed class CookieAuthenticationManager : IAuthenticationManager
    {
        private readonly HttpContextBase _context;

        public CookieAuthenticationManager(HttpContextBase context)
        {
            _context = context;
        }

        public ClaimsPrincipal User
        {
            get => _context.User as ClaimsPrincipal;
            set => _context.User = value;
        }

        public AuthenticationResponseChallenge AuthenticationResponseChallenge { get; set; }

        public AuthenticationResponseGrant AuthenticationResponseGrant { get; set; }

        public AuthenticationResponseRevoke AuthenticationResponseRevoke { get; set; }

        public IEnumerable<AuthenticationDescription> GetAuthenticationTypes()
            => GetAuthenticationTypes(d => true);

        public IEnumerable<AuthenticationDescription> GetAuthenticationTypes(Func<AuthenticationDescription, bool> predicate)
        {
            // One fixed description, where Microsoft.Owin lists those of the registered
            // authentication middleware.
            var descricao = new AuthenticationDescription { AuthenticationType = CookieTicket.AuthenticationType, Caption = CookieTicket.AuthenticationType };
            return new[] { descricao }.Where(predicate);
        }

        public Task<AuthenticateResult> AuthenticateAsync(string authenticationType)
        {
            // The requested type is ignored and the cookie is always read, whereas Microsoft.Owin
            // asks only the middleware of the named types.
            var identity = CookieTicket.Ler(_context.Request, out var propriedades);
            var resultado = identity == null ? null : new AuthenticateResult(identity, propriedades, GetAuthenticationTypes().First());
            return Task.FromResult(resultado);
        }

        public async Task<IEnumerable<AuthenticateResult>> AuthenticateAsync(string[] authenticationTypes)
        {
            var resultado = await AuthenticateAsync(CookieTicket.AuthenticationType);
            return resultado == null ? Enumerable.Empty<AuthenticateResult>() : new[] { resultado };
        }

        /// <summary>No login path is known to this host: a challenge only answers 401.</summary>
        public void Challenge(AuthenticationProperties properties, params string[] authenticationTypes)
        {
            AuthenticationResponseChallenge = new AuthenticationResponseChallenge(authenticationTypes, properties ?? new AuthenticationProperties());
            _context.Response.StatusCode = 401;
        }

        public void Challenge(params string[] authenticationTypes)
            => Challenge(new AuthenticationProperties(), authenticationTypes);

        /// <summary>Writes the cookie for the first identity and makes it the user of this request.</summary>
        public void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities)
        {
            properties = properties ?? new AuthenticationProperties();
            var identity = identities.First();
            AuthenticationResponseGrant = new AuthenticationResponseGrant(new ClaimsPrincipal(identities), properties);
            AuthenticationResponseRevoke = null;

            // Microsoft.Owin's SignIn only records the grant, merged with any earlier one, and
            // leaves the cookie to the middleware at response time; this one replaces the grant
            // and writes the cookie directly.
            CookieTicket.Gravar(_context, identity, properties);
            User = new ClaimsPrincipal(identity);
        }

        public void SignIn(params ClaimsIdentity[] identities)
            => SignIn(new AuthenticationProperties(), identities);

        /// <summary>Expires the cookie in the browser; the rest of this request runs anonymous.</summary>
        public void SignOut(AuthenticationProperties properties, params string[] authenticationTypes)
        {
            AuthenticationResponseRevoke = new AuthenticationResponseRevoke(authenticationTypes, properties ?? new AuthenticationProperties());
            AuthenticationResponseGrant = null;

            CookieTicket.Remover(_context);
            User = new ClaimsPrincipal(new ClaimsIdentity());
        }

        public void SignOut(params string[] authenticationTypes)
            => SignOut(new AuthenticationProperties(), authenticationTypes);
    }
}
