/*
 * Runs the connection check twice: once against the fixture's database after seeding a
 * FILAMENSAGEM row, where Simular(3) must succeed, and once against a database file path under
 * /tmp, where Simular(1) must fail.
 */
using FirebirdSql.Data.FirebirdClient;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>The connection test the support screen runs against the database.</summary>
    [Collection(ServicosCollection.Name)]
    public class ConexaoTests
    {
        private readonly ServicosFixture _db;
        public ConexaoTests(ServicosFixture db) { _db = db; }

        [Fact]
        public void Simula_consultas_na_base_e_falha_sem_base()
        {
            _db.Sql("INSERT INTO FILAMENSAGEM (ID, NOME, INSERIDAEM, NUMERORETIRADA) VALUES ('conexao-1301', 'Teste', CURRENT_TIMESTAMP, 1)");
            using (var fabrica = _db.Fabrica())
                _db.Ok(fabrica.CriarTesteConexao(null).Simular(3));

            // Only the Database part of the fixture's connection string is replaced; every other
            // setting stays as it was.
            var semBase = new FbConnectionStringBuilder(_db.ConnectionString) { Database = "/tmp/consumer-services-test-sem-base.fdb" }.ToString();
            using (var fabrica = _db.Fabrica(semBase))
                Assert.False(fabrica.CriarTesteConexao(null).Simular(1).Success);
        }
    }
}
