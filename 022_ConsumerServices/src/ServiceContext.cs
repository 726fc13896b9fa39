/*
 * Gives a service an Entity Framework ConsumerContext, either built from DbAccessSettings or
 * supplied by the caller, and records whether the service owns it. Each constructor sets Logger
 * and the settings first, then Db, and only then calls the virtual Inicializar, so overrides can
 * use the context. Startup failures are logged along with a password-masked connection string and
 * then rethrown. Dispose releases the context only when this instance created it.
 */
using Consumer.Db.Firebird.EF;
using CALVONO.Consumer.Data;
using CALVONO.Consumer.Data.Context;
using Consumer.Common.Db;
using Consumer.CommonObjects.Logging;
using Consumer.ServiceAbstractions.Services;
using Consumer.Utils.Extensions.Logging;
using System;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Transactions;

namespace Consumer.Services
{
    public abstract class ServiceContext : ServiceBase, IDisposable
    {

        #region Conexão com Banco

        /// <summary>
        /// Set to true only by the settings constructor, after the context is built; Dispose checks
        /// it to decide whether to close the context here.
        /// </summary>
        private bool ownsContext = false;
        /// <summary>
        /// Makes repeated Dispose calls do nothing.
        /// </summary>
        private bool disposed = false;

        public DbAccessSettings DbSettings { get; set; }
        public ConsumerContext Db { get; internal set; }

        /*******************************************************/
        public ServiceCreator SrvCreator { get; internal set; }
        public IServiceFactory SrvFactory { get; internal set; }

        /*******************************************************/
        public ServiceContext() { }
        /// <summary>
        /// Null settings throw ArgumentNullException before anything else is set. A failure in
        /// CreateContext or Inicializar is logged and rethrown, so the caller never receives a
        /// partly built service.
        /// </summary>
        public ServiceContext(ILogger logger, DbAccessSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            Logger = logger;
            DbSettings = settings;

            try
            {
                this.Db = ContextBuilder.CreateContext(DbSettings);
                ownsContext = true;
                // Runs after Db is assigned, so an override can use the context. Derived
                // constructor bodies have not run yet at this point.
                Inicializar();
            }
            catch (DataException exData)
            {
                this.WriteException(exData, "Construtor");
                this.WriteInfo(OcultarSenha(DbSettings.ConnectionString));
                throw;
            }
            catch (Exception ex)
            {
                this.WriteException(ex, "Construtor");
                this.WriteInfo(OcultarSenha(DbSettings.ConnectionString));
                throw;
            }
        }

        public ServiceContext(ILogger logger, ConsumerContext context)
        {
            Logger = logger;
            // A null context throws NullReferenceException on this line, before the logging try
            // block is reached.
            DbSettings = new DbAccessSettings(context.Database.Connection.ConnectionString) { WriteLog = false };
            this.Db = context;
            // Context passado externamente → não pertence a este service
            // ownsContext=false força Dispose explícito pelo caller
            ownsContext = false;

            try
            {
                Inicializar();
            }
            catch (DataException exData)
            {
                this.WriteException(exData, "Construtor");
                // Walks down the object chain and logs the name of the first missing link instead
                // of a connection string; for example, it logs "Connection" when Database exists
                // but its Connection is null.
                this.WriteInfo(context == null ? "Context" :
                               context.Database == null ? "Database" :
                               context.Database.Connection == null ? "Connection" :
                               context.Database.Connection.ConnectionString == null ? "ConnectionString" : OcultarSenha(context.Database.Connection.ConnectionString));
                throw;
            }
            catch (Exception ex)
            {
                this.WriteException(ex, "Construtor");
                this.WriteInfo(context == null ? "Context" :
                               context.Database == null ? "Database" :
                               context.Database.Connection == null ? "Connection" :
                               context.Database.Connection.ConnectionString == null ? "ConnectionString" : OcultarSenha(context.Database.Connection.ConnectionString));
                throw;
            }
        }

        /// <summary>
        /// Parses the string into key/value pairs and replaces any password or pwd value with ***.
        /// A null or empty string is returned unchanged.
        /// </summary>
        private static string OcultarSenha(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                return connectionString;

            try
            {
                var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
                foreach (var chave in new[] { "password", "pwd" })
                {
                    if (builder.ContainsKey(chave))
                        builder[chave] = "***";
                }
                return builder.ConnectionString;
            }
            catch
            {
                // A string that cannot be parsed is hidden entirely rather than logged raw.
                return "***";
            }
        }

        #endregion Conexão com Banco

        /// <summary>
        /// SrvCreator's setter is internal, so code outside this assembly can assign it only
        /// through this method.
        /// </summary>
        public void SetServiceCreator(ServiceCreator creator)
        {
            this.SrvCreator = creator;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// For an owned context, closes the connection if it is not already closed, then disposes
        /// the context. Errors are logged, not thrown. disposed is set even when the context is not
        /// owned, so later calls return at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                // Só fecha conexão/Dispose do context se este service o criou.
                // Context injetado externamente é de responsabilidade do caller.
                if (ownsContext && this.Db != null)
                {
                    try
                    {
                        if (this.Db.Database?.Connection != null &&
                            this.Db.Database.Connection.State != System.Data.ConnectionState.Closed)
                        {
                            this.Db.Database.Connection.Close();
                        }
                        this.Db.Dispose();
                    }
                    catch (Exception ex)
                    {
                        this.WriteException(ex, "Dispose");
                    }
                }
            }
            disposed = true;
        }
    }
}
