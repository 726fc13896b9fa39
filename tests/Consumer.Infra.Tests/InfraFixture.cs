using Consumer.Common.Db;
using Consumer.Services.Infra;
using Tests.Shared;
using Xunit;

namespace Consumer.Infra.Tests
{
    /// <summary>
    /// A fresh Firebird database made from database/schema.sql, shared by the tests of the
    /// collection and dropped at the end. Each test works on its own rows (own numbers, names,
    /// tags), so the tests do not see each other's data.
    /// </summary>
    public sealed class InfraFixture : TestDatabase
    {
        public InfraFixture() : base("consumer-infra-test")
        {
            // The single CONFIG row every POS database has.
            Sql("INSERT INTO CONFIG (CODIGO, NOMEESTABELECIMENTO, MESAOUCOMANDA, NUMEROFICHAS, TAXASERVICO, COLUNASIMPRESSAO, " +
                "IMPRIMIRCONTAAOMARCARFECHAMENTO, VERSAO, IMPORTARPRODUTO) VALUES (1, 'Restaurante de Teste', 'M', 5, 10, 48, 'S', '1.0.3', 'N')");
        }

        /// <summary>The services' unit options (EF unit and command unit) on this database.</summary>
        public UnitOptions Unidade() => new UnitOptions(new DbAccessSettings(ConnectionString));
    }

    [CollectionDefinition(Name)]
    public class InfraCollection : ICollectionFixture<InfraFixture>
    {
        public const string Name = "Firebird database (027)";
    }
}
