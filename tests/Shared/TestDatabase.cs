/*
 * Creates a throwaway Firebird database in the temp directory, loads the repository's schema
 * script into it, offers a one-shot scalar query helper and deletes the file on Dispose. The
 * constructor does all setup, so ConnectionString is ready before Sql is called. Dispose clears
 * the connection pool before deleting, so no pooled connection still holds the database.
 */
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;
using System;
using System.IO;
using System.Linq;

namespace Tests.Shared
{
    /// <summary>
    /// A fresh Firebird database made from database/schema.sql on this machine's server, removed on
    /// Dispose. The SYSDBA password comes from ISC_PASSWORD or Debian's SYSDBA.password file.
    /// </summary>
    public class TestDatabase : IDisposable
    {
        public string ConnectionString { get; }

        public TestDatabase(string prefix)
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the binary directory; at the filesystem root GetDirectoryName returns
            // null, which ends the search with the exception.
            while (!File.Exists(Path.Combine(root, "database", "schema.sql")))
                root = Path.GetDirectoryName(root) ?? throw new InvalidOperationException("database/schema.sql not found");

            // The environment variable wins; otherwise the first ISC_PASSWORD= line supplies the
            // value, with quotes trimmed. First throws if no such line exists.
            var password = Environment.GetEnvironmentVariable("ISC_PASSWORD")
                ?? File.ReadLines("/etc/firebird/3.0/SYSDBA.password")
                    .Select(l => l.Trim())
                    .First(l => l.StartsWith("ISC_PASSWORD="))
                    .Substring("ISC_PASSWORD=".Length).Trim('"');
            // The GUID keeps fixtures that share a prefix from colliding.
            var file = Path.Combine(Path.GetTempPath(), $"{prefix}-{Guid.NewGuid():N}.fdb");
            ConnectionString = new FbConnectionStringBuilder
            {
                DataSource = "localhost", Database = file, UserID = "SYSDBA", Password = password, Charset = "UTF8"
            }.ToString();

            // 16384-byte pages, forced writes off, and overwriting an existing file allowed.
            FbConnection.CreateDatabase(ConnectionString, 16384, false, true);
            var script = new FbScript(File.ReadAllText(Path.Combine(root, "database", "schema.sql")));
            // Statements the parser cannot classify are skipped instead of failing the parse.
            script.UnknownStatement += (_, e) => e.Ignore = true;
            script.Parse();
            using (var connection = new FbConnection(ConnectionString))
            {
                connection.Open();
                var batch = new FbBatchExecution(connection);
                batch.AppendSqlStatements(script);
                batch.Execute();
            }
        }

        /// <summary>Runs one statement with positional parameters (@p0, @p1, …) and returns the first column.</summary>
        public object Sql(string sql, params object[] values)
        {
            using (var connection = new FbConnection(ConnectionString))
            {
                connection.Open();
                using (var command = new FbCommand(sql, connection))
                {
                    // The first value binds @p0; null is sent as SQL NULL.
                    for (var i = 0; i < values.Length; i++)
                        command.Parameters.AddWithValue($"@p{i}", values[i] ?? DBNull.Value);
                    return command.ExecuteScalar();
                }
            }
        }

        public void Dispose()
        {
            using (var connection = new FbConnection(ConnectionString))
                FbConnection.ClearPool(connection);
            // A file that cannot be deleted is left behind rather than failing the test run.
            try { File.Delete(new FbConnectionStringBuilder(ConnectionString).Database); }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }
    }
}
