using Tests.Shared;
using Xunit;

namespace Consumer.Data.Tests
{
    /// <summary>
    /// A fresh Firebird database made from database/schema.sql, shared by the tests of one
    /// collection and dropped at the end.
    /// </summary>
    public sealed class DatabaseFixture : TestDatabase
    {
        public DatabaseFixture() : base("consumer-data-test")
        {
            // The single CONFIG row every POS database has.
            Sql("INSERT INTO CONFIG (CODIGO, NOMEESTABELECIMENTO, MESAOUCOMANDA, NUMEROFICHAS, TAXASERVICO, COLUNASIMPRESSAO, " +
                "IMPRIMIRCONTAAOMARCARFECHAMENTO, VERSAO) VALUES (1, 'Restaurante de Teste', 'M', 5, 10, 48, 'S', '1.0')");
        }
    }

    [CollectionDefinition(Name)]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
        public const string Name = "Firebird database";
    }
}
