using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Consumer.Data.Tests
{
    /// <summary>
    /// A fresh Firebird database made from database/schema.sql, shared by the tests of one
    /// collection and dropped at the end.
    /// </summary>
    public sealed class DatabaseFixture : IDisposable
    {
        public string ConnectionString { get; }

        public DatabaseFixture()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "database", "schema.sql")))
                root = Path.GetDirectoryName(root) ?? throw new InvalidOperationException("database/schema.sql not found");

            var password = Environment.GetEnvironmentVariable("ISC_PASSWORD")
                ?? File.ReadLines("/etc/firebird/3.0/SYSDBA.password")
                    .Select(l => l.Trim())
                    .First(l => l.StartsWith("ISC_PASSWORD="))
                    .Substring("ISC_PASSWORD=".Length).Trim('"');
            var file = Path.Combine(Path.GetTempPath(), $"consumer-data-test-{Guid.NewGuid():N}.fdb");
            ConnectionString = new FbConnectionStringBuilder
            {
                DataSource = "localhost", Database = file, UserID = "SYSDBA", Password = password, Charset = "UTF8"
            }.ToString();

            FbConnection.CreateDatabase(ConnectionString, 16384, false, true);
            var script = new FbScript(File.ReadAllText(Path.Combine(root, "database", "schema.sql")));
            script.UnknownStatement += (_, e) => e.Ignore = true;
            script.Parse();
            using (var connection = new FbConnection(ConnectionString))
            {
                connection.Open();
                var batch = new FbBatchExecution(connection);
                batch.AppendSqlStatements(script);
                batch.Execute();
            }

            // The single CONFIG row every POS database has.
            Sql("INSERT INTO CONFIG (CODIGO, NOMEESTABELECIMENTO, MESAOUCOMANDA, NUMEROFICHAS, TAXASERVICO, COLUNASIMPRESSAO, " +
                "IMPRIMIRCONTAAOMARCARFECHAMENTO, VERSAO) VALUES (1, 'Restaurante de Teste', 'M', 5, 10, 48, 'S', '1.0')");
        }

        /// <summary>Runs one statement with positional parameters (@p0, @p1, …) and returns the first column.</summary>
        public object Sql(string sql, params object[] values)
        {
            using (var connection = new FbConnection(ConnectionString))
            {
                connection.Open();
                using (var command = new FbCommand(sql, connection))
                {
                    for (var i = 0; i < values.Length; i++)
                        command.Parameters.AddWithValue($"@p{i}", values[i] ?? DBNull.Value);
                    return command.ExecuteScalar();
                }
            }
        }

        public void Dispose()
        {
            FbConnection.ClearAllPools();
            try { FbConnection.DropDatabase(ConnectionString); } catch { }
        }
    }

    [CollectionDefinition(Name)]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
        public const string Name = "Firebird database";
    }
}
