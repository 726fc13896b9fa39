using System;
using System.Data;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.CommonObjects.Logging;

namespace CALVONO.Common.Data.Command.Patterns.V2.Repositories
{
    /// <summary>
    /// Base of the repositories that run SQL commands on a connection shared with their unit of
    /// work. The connection is opened only when needed (<see cref="AbrirConexao"/>).
    /// </summary>
    public abstract class CmdRepository : IRepository, ILoggable
    {
        protected CmdRepository(IDbConnection connection)
        {
            Connection = connection ?? throw new ArgumentNullException(nameof(connection));
        }

        public IDbConnection Connection { get; }

        /// <summary>Optional: without a logger nothing is logged.</summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// Opens the connection when it is not open (a broken one is closed first). Returns true
        /// when this call opened it, so the caller closes it again when done.
        /// </summary>
        protected bool AbrirConexao()
        {
            if (Connection.State == ConnectionState.Open)
                return false;

            if (Connection.State == ConnectionState.Broken)
                Connection.Close();

            Connection.Open();
            return true;
        }
    }
}
