// Stands in for the OwinHttpModule of Microsoft.Owin.Host.SystemWeb: instead of running an OWIN pipeline
// it authenticates each request from the application cookie (CookieTicket), as the cookie middleware would.
using System.Security.Claims;
using System.Threading;
using System.Web;

namespace Microsoft.Owin.Host.SystemWeb
{
    public sealed class OwinHttpModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.AuthenticateRequest += (sender, e) =>
            {
                var aplicacao = (HttpApplication)sender;
                var identity = CookieTicket.Ler(new HttpRequestWrapper(aplicacao.Context.Request), out _);
                if (identity == null)
                    return;

                var principal = new ClaimsPrincipal(identity);
                aplicacao.Context.User = principal;
                Thread.CurrentPrincipal = principal;
            };
        }

        public void Dispose()
        {
        }
    }
}
