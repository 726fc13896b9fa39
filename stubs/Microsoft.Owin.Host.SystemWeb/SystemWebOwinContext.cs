// Stands in for the OWIN context that Microsoft.Owin.Host.SystemWeb builds over a System.Web request.
// No OWIN pipeline runs: Authentication is the cookie sign-in of CookieAuthenticationManager.
using System.Collections.Generic;
using System.IO;
using System.Web;
using Microsoft.Owin.Security;

namespace Microsoft.Owin.Host.SystemWeb
{
    internal sealed class SystemWebOwinContext : IOwinContext
    {
        private readonly OwinContext _inner;

        public SystemWebOwinContext(HttpContextBase context)
        {
            // Only these keys are set: the headers, bodies and response keys that the System.Web
            // host puts in the environment are absent, so Request and Response have no such
            // values.
            var environment = new Dictionary<string, object>
            {
                { typeof(HttpContextBase).FullName, context },
                { "owin.RequestMethod", context.Request.HttpMethod },
                { "owin.RequestScheme", context.Request.Url?.Scheme },
                { "owin.RequestPathBase", context.Request.ApplicationPath },
                { "owin.RequestPath", context.Request.AppRelativeCurrentExecutionFilePath?.TrimStart('~') },
                { "owin.RequestQueryString", context.Request.Url?.Query.TrimStart('?') },
            };
            _inner = new OwinContext(environment);
            Authentication = new CookieAuthenticationManager(context);
        }

        public IOwinRequest Request => _inner.Request;

        public IOwinResponse Response => _inner.Response;

        public IAuthenticationManager Authentication { get; }

        public IDictionary<string, object> Environment => _inner.Environment;

        public TextWriter TraceOutput
        {
            get => _inner.TraceOutput;
            set => _inner.TraceOutput = value;
        }

        public T Get<T>(string key) => _inner.Get<T>(key);

        public IOwinContext Set<T>(string key, T value)
        {
            _inner.Set(key, value);
            return this;
        }
    }
}
