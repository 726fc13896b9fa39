using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;
using System;
using System.IO;
using System.Linq;
using Consumer.Common.Db;
using Consumer.Services.Infra;
using Xunit;

namespace Consumer.Infra.Tests
{
    /// <summary>
    /// A fresh Firebird database made from database/schema.sql, shared by the tests of the
    /// collection and dropped at the end. Each test works on its own rows (own numbers, names,
    /// tags), so the tests do not see each other's data.
    /// </summary>
    public sealed class InfraFixture : IDisposable
    {
        public string ConnectionString { get; }

        public InfraFixture()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "database", "schema.sql")))
                root = Path.GetDirectoryName(root) ?? throw new InvalidOperationException("database/schema.sql not found");

            var password = Environment.GetEnvironmentVariable("ISC_PASSWORD")
                ?? File.ReadLines("/etc/firebird/3.0/SYSDBA.password")
                    .Select(l => l.Trim())
                    .First(l => l.StartsWith("ISC_PASSWORD="))
                    .Substring("ISC_PASSWORD=".Length).Trim('"');
            var file = Path.Combine(Path.GetTempPath(), $"consumer-infra-test-{Guid.NewGuid():N}.fdb");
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
                "IMPRIMIRCONTAAOMARCARFECHAMENTO, VERSAO, IMPORTARPRODUTO) VALUES (1, 'Restaurante de Teste', 'M', 5, 10, 48, 'S', '1.0.3', 'N')");
        }

        /// <summary>The services' unit options (EF unit and command unit) on this database.</summary>
        public UnitOptions Unidade() => new UnitOptions(new DbAccessSettings(ConnectionString));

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
    public class InfraCollection : ICollectionFixture<InfraFixture>
    {
        public const string Name = "Firebird database (027)";
    }
}
