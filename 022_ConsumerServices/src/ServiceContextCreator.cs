/*
 * Builds a ServiceContext subtype that shares the creator's logger, settings and Db. It also gets
 * its own ServiceFactory and is optionally initialized.
 */
using System;

namespace Consumer.Services
{
    public static class ServiceContextCreator
    {
        public static T CriarServico<T>(ServiceCreator creator, bool inicializar)
            where T: ServiceContext, new()
        {
            // Only Db is checked, so a null creator itself throws before this message is reached.
            if (creator.Db == null)
                throw new NullReferenceException("Contexto não definido.");
           
            var srv = new T()
            {
                Logger = creator.Logger,
                DbSettings = creator.DbSettings,
                Db = creator.Db,
                SrvCreator = creator
            };

            srv.SrvFactory = new ServiceFactory(creator.Logger, creator.DbSettings);

            if (inicializar)
                srv.Inicializar();

            return srv;
        }
    }
}
