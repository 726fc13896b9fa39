// Stands in for System.Web.HttpContextBaseExtensions of Microsoft.Owin.Host.SystemWeb: GetOwinContext.
using Microsoft.Owin;
using Microsoft.Owin.Host.SystemWeb;

namespace System.Web
{
    public static class HttpContextBaseExtensions
    {
        private const string ChaveContexto = "owin.Context";

        /// <summary>
        /// The OWIN context of the current request: one per request, kept in HttpContext.Items.
        /// </summary>
        public static IOwinContext GetOwinContext(this HttpContextBase context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            var owinContext = context.Items[ChaveContexto] as IOwinContext;
            if (owinContext == null)
            {
                owinContext = new SystemWebOwinContext(context);
                context.Items[ChaveContexto] = owinContext;
            }
            return owinContext;
        }
    }
}
