using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.CommonObjects.Logging;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Checks that the database can be reached, with results written to the given logger.
    /// </summary>
    public interface IUtilRepository:IRepository
    {
        /// <summary>
        /// Testar comunicação com a base
        /// </summary>
        /// <param name="logger">Logs da classe</param>
        bool TestarConexao(ILogger logger);
    }
}
