using Consumer.CommonObjects.Logging;
using CALVONO.Consumer.Data.Context;

namespace Consumer.Services.Produto
{
    /// <summary>Legacy product service over the caller's context (the fiscal calculator builds one with its context).</summary>
    public class ProdutoService : ServiceContext
    {
        public ProdutoService() { }

        public ProdutoService(ILogger logger, ConsumerContext context) : base(logger, context) { }
    }
}
