using Consumer.CommonObjects.Logging;
using CALVONO.Consumer.Data.Context;

namespace Consumer.Services.Fiscal.Info
{
    /// <summary>
    /// Legacy service of the stored invoice headers (NFINFO), built over the caller's context.
    /// </summary>
    public class InfoService : ServiceContext
    {
        public InfoService() { }

        public InfoService(ILogger logger, ConsumerContext context) : base(logger, context) { }
    }
}
