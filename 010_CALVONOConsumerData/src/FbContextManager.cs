/*
 * Resets a DbContext's Firebird connection by clearing its pool, then closing and reopening it.
 * Returns true only in that case, and returns false without touching any other connection type.
 */
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common.Data.EF;
using System.Data.Entity;

namespace CALVONO.Consumer.Data
{
    public class FbContextManager : IContextManager
    {
        public bool RefreshConnection<T>(T context) where T : DbContext
        {
            bool refreshed = false;

            if (context.Database.Connection is FbConnection conn)
            {
                FbConnection.ClearPool(conn);

                conn.Close();
                conn.Open();

                refreshed = true;
            }

            return refreshed;
        }

    }
}
