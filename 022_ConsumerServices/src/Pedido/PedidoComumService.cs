using Consumer.CommonObjects.Logging;
using CALVONO.Consumer.Data.Context;

namespace Consumer.Services.Pedido
{
    /// <summary>
    /// Legacy shared order queries, built over the caller's context.
    /// </summary>
    public class PedidoComumService : ServiceContext
    {
        public PedidoComumService() { }

        public PedidoComumService(ILogger logger, ConsumerContext context) : base(logger, context) { }
    }
}
