using System.Web.Hosting;
using Consumer.Common.Logs;
using Consumer.CommonObjects.Logging;

namespace CALVONO.Consumer.Mobile
{
    /// <summary>
    /// Loggers of the mobile areas that write to their own log database.
    /// </summary>
    public static class LoggingMobile
    {
        /// <summary>
        /// The Smart Delivery log (SmartDelivery-log.db), kept in the site's App_Data folder; outside
        /// a hosted site it falls back to the common log folder. One provider serves the process.
        /// </summary>
        public static ILogger SmartDeliveryLogger
        {
            get { return LiteDbLogging.GetSmartDeliveryProvider(HostingEnvironment.MapPath("~/App_Data")).Logger; }
        }
    }
}
