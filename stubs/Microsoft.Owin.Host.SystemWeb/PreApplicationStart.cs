// Stands in for the PreApplicationStart of Microsoft.Owin.Host.SystemWeb: registers OwinHttpModule when the
// web application starts, with no entry in Web.config.
using System.Web;
using Microsoft.Web.Infrastructure.DynamicModuleHelper;

[assembly: PreApplicationStartMethod(typeof(Microsoft.Owin.Host.SystemWeb.PreApplicationStart), nameof(Microsoft.Owin.Host.SystemWeb.PreApplicationStart.Initialize))]

namespace Microsoft.Owin.Host.SystemWeb
{
    public static class PreApplicationStart
    {
        public static void Initialize()
        {
            DynamicModuleUtility.RegisterModule(typeof(OwinHttpModule));
        }
    }
}
