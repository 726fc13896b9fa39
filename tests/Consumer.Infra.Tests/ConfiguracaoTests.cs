/*
 * Reads the CONFIG row through the command unit and checks that ImportarProdutos writes
 * IMPORTARPRODUTO as S or N. It also checks that a rolled-back transaction restores the earlier
 * value and a committed one keeps the new value.
 */
using System;
using Xunit;

namespace Consumer.Infra.Tests
{
    /// <summary>The system settings row (CONFIG) through the command unit, inside and outside a transaction.</summary>
    [Collection(InfraCollection.Name)]
    public class ConfiguracaoTests
    {
        private readonly InfraFixture _db;
        public ConfiguracaoTests(InfraFixture db) { _db = db; }

        [Fact]
        public void Le_e_grava_a_configuracao_e_desfaz_com_a_transacao_da_unidade()
        {
            using (var unidade = _db.Unidade())
            {
                var config = unidade.CmdUnit.ConfigCmd.Selecionar();
                // VERSAO is stored as text '1.0.3' by the fixture and comes back as a Version.
                Assert.Equal(new Version(1, 0, 3), config.VersaoBancoDados);
                Assert.Null(config.CodigoClienteGestor);

                // Returns the number of rows changed. The fixture inserts one CONFIG row, hence 1.
                Assert.Equal(1, unidade.CmdUnit.ConfigCmd.ImportarProdutos(true));
                Assert.Equal("S", _db.Sql("SELECT IMPORTARPRODUTO FROM CONFIG"));

                var transacao = unidade.CmdUnit.StartTransaction();
                Assert.NotNull(transacao);
                // A second start while one is open returns null instead of nesting.
                Assert.Null(unidade.CmdUnit.StartTransaction()); // no nesting
                Assert.Equal(1, unidade.CmdUnit.ConfigCmd.ImportarProdutos(false));
                // Rollback and commit take the object that StartTransaction returned.
                unidade.CmdUnit.RollbackTransaction(transacao);

                Assert.Equal("S", _db.Sql("SELECT IMPORTARPRODUTO FROM CONFIG"));

                transacao = unidade.CmdUnit.StartTransaction();
                unidade.CmdUnit.ConfigCmd.ImportarProdutos(false);
                unidade.CmdUnit.CommitTransaction(transacao);

                Assert.Equal("N", _db.Sql("SELECT IMPORTARPRODUTO FROM CONFIG"));
            }
        }
    }
}
