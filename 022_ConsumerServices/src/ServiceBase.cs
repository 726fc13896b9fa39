/*
 * Base for all services: holds a settable logger and an empty, overridable Inicializar hook that
 * the ServiceContext constructors call once setup is done.
 */
using Consumer.CommonObjects.Logging;

namespace Consumer.Services
{
    public abstract class ServiceBase : IServiceBase, ILoggable
    {
        #region Logging
        public ILogger Logger { get; set; }
        #endregion Logging

        public virtual void Inicializar()
        {

        }

        #region Ctor
        protected ServiceBase()
        {

        }
        #endregion Ctor
    }
}
