/*
 * Holds, for one set of database settings, an Entity Framework context with its unit of work
 * (Unit) and a command unit of work built from DbSettings.ConnectionString (CmdUnit), and manages
 * the context's connection. Prepare and RefreshConnection may open that connection and then record
 * that this object must close it. Disconnect closes it only when allowed and no transaction exists
 * on Unit. Dispose closes a connection this object opened, then releases the context and CmdUnit.
 * InfraServiceFactory keeps one instance as the default shared by its services.
 */
using System;
using Consumer.CommonObjects.Logging;
using Consumer.ServiceAbstractions.Services;
using System.Data.Entity;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Consumer.Data.Context;
using CALVONO.Common.Data.Command.Patterns.V2;
using CALVONO.Common.Data.EF;
using CALVONO.Common.Data.EF.Patterns.V2;
using CALVONO.Consumer.Data;
using Consumer.Abstractions.Data.V2;
using Consumer.Common.Db;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.Infra
{
    public class UnitOptions : IUnitOptions, ILoggable, IDisposable
    {
        public IConsumerUnitOfWork Unit { get; set; }
        public IConsumerCmdUnitOfWork CmdUnit { get; set; }

        public bool AllowDisconnect { get; private set; } = true;
        public ILogger Logger { get; set; }

        public DbAccessSettings DbSettings { get; private set; }

        private readonly ConsumerContext db;
        private bool manualdisconnect = false;
        private bool disposed = false;
        private readonly IContextManager contextManager;

        public UnitOptions(DbAccessSettings dbSettings)
        {
            db = ContextBuilder.CreateContext(dbSettings);
            DbSettings = dbSettings;
            Unit = new ConsumerUnitOfWork(db);
            // Reads the DbSettings property, so it must come after the assignment above.
            CmdUnit = new ConsumerUnitOfWorkCmd<FbConnection>(this.DbSettings.ConnectionString);
            contextManager = new FbContextManager();
        }

        public void Prepare()
        {
            if (db.Database.Connection.State == System.Data.ConnectionState.Closed)
            {
                db.Database.Connection.Open();
                // Set only when this call opened the connection, so Dispose does not close a
                // connection this object never opened.
                manualdisconnect = true;
            }
        }
        public bool Disconnect()
        {
            bool disconnected = false;

            if (!AllowDisconnect)
                return disconnected;

            // Closing is refused while Unit has a transaction and is reported as false, as is a
            // close that throws.
            if (Unit.TransactionExists)
                return disconnected;

            try
            {
                db.Database.Connection.Close();
                disconnected = true;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex, null);
            }

            return disconnected;
        }

        public bool RefreshConnection()
        {
            if (!AllowDisconnect)
                return false;

            if (Unit.TransactionExists)
                return false;

            var hasRefreshed = contextManager.RefreshConnection(db);

            if (hasRefreshed)
                manualdisconnect = true;

            return hasRefreshed;
        }

        public void Dispose()
        {
            if (disposed)
                return;

            // Set before any work, so a second call returns at once.
            disposed = true;

            if (manualdisconnect)
            {
                try
                {
                    this.Disconnect();
                }
                catch (Exception ex)
                {
                    Logger?.WriteException(ex, null);
                }
            }

            try
            {
                db?.Dispose();
            }
            catch
            {
            }
            // CmdUnit is disposed only when its runtime type implements IDisposable; a failure is
            // logged, not rethrown.
            try
            {
                (CmdUnit as IDisposable)?.Dispose();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex, null);
            }
        }
    }
}
