using System;
using Consumer.Common.Db;
using Consumer.ServiceAbstractions.Services;

namespace Consumer.Services
{
    /// <summary>
    /// Base of the hub services: each method opens its own unit from DbSettings and reaches the
    /// other services through Factory; the hub holds no connection of its own.
    /// </summary>
    public abstract class HubService : ServiceBase, IHubService, IDisposable
    {
        public DbAccessSettings DbSettings { get; set; }
        public IServiceFactory Factory { get; set; }

        public virtual void Dispose()
        {
        }
    }
}
