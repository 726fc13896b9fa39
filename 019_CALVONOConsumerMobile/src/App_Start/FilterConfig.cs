using System.Web.Mvc;
using CALVONO.Consumer.Mobile.Helpers;

namespace CALVONO.Consumer.Mobile
{
    /// <summary>
    /// Filters of every action: unhandled errors go through the observability record and the
    /// generic error view.
    /// </summary>
    public static class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new RegistrarErroObservabilidadeAttribute());
        }
    }
}
