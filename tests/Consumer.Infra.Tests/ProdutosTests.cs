/*
 * Writes a category, a product and a product detail through the EF unit. It checks the lookup by
 * detail, the highest order per category type and the pending-sync selection. It then stamps
 * ULTIMOENVIOEM through the catalogue command repositories, reached by casting the command unit to
 * its concrete type. A second test shows that a database error from one of those commands reaches
 * the caller as FbException, leaves the connection closed and does not stop later commands on the
 * same unit.
 */
using System;
using System.Linq;
using CALVONO.Consumer.Data.Entities;
using FirebirdSql.Data.FirebirdClient;
using Xunit;

namespace Consumer.Infra.Tests
{
    /// <summary>Categories, products and details, and the upload stamps of the online catalogue.</summary>
    [Collection(InfraCollection.Name)]
    public class ProdutosTests
    {
        private readonly InfraFixture _db;
        public ProdutosTests(InfraFixture db) { _db = db; }

        [Fact]
        public void Grava_produto_le_pelo_detalhe_e_marca_o_envio_ao_catalogo()
        {
            using (var unidade = _db.Unidade())
            {
                // ORDEM 7 under TIPO Z is what ObterUltimaOrdem reads back below.
                var codCategoria = unidade.Unit.Etiqueta.Add(new ETIQUETAS { DESCRICAO = "Massas 702", TIPO = "Z", ORDEM = 7 });
                var codProduto = unidade.Unit.Produto.Add(new PRODUTOS
                {
                    CODIGOETIQUETA = codCategoria, NOME = "Lasanha 702", PRECOVENDA = 30m, ESTOQUECONTROLADO = "N",
                    DESCONTINUADO = "N", ITEMCOZINHA = "N", ISENTOTAXASERVICO = "N", CODIGOPRODUTOTIPO = 1,
                });
                var codDetalhe = unidade.Unit.ProdutoDetalhe.Add(new PRODUTODETALHE
                {
                    CODIGOPRODUTO = codProduto, PRECOVENDA = 31.5m, DATAINSERT = DateTime.Now, DESKTOP = true,
                });

                Assert.Equal(codProduto, unidade.Unit.Produto.SelecionarPorDetalhe(codDetalhe).CODIGO);
                // An unknown detail code gives null.
                Assert.Null(unidade.Unit.Produto.SelecionarPorDetalhe(-1));
                Assert.Equal(7, unidade.Unit.Etiqueta.ObterUltimaOrdem("Z"));
                // A type with no categories gives 0 rather than null.
                Assert.Equal(0, unidade.Unit.Etiqueta.ObterUltimaOrdem("tipo sem etiquetas"));
                // Only existing codes that are still unsent come back; -1 is dropped.
                Assert.Equal(new[] { codCategoria }, unidade.Unit.Etiqueta.SelecionarPendentesSincronizacao(new[] { codCategoria, -1 }));

                // The catalogue command repositories are members of the command unit itself.
                var cmd = (Consumer.Services.Infra.ConsumerUnitOfWorkCmd<FbConnection>)unidade.CmdUnit;
                // AtualizarEnvios returns the rows changed: one per existing code, 0 for -1.
                Assert.Equal(1, cmd.Etiqueta.AtualizarEnvios(new[] { codCategoria }));
                Assert.Equal(1, cmd.Produto.AtualizarEnvios(new[] { codProduto }));
                Assert.Equal(0, cmd.ProdutoDetalhe.AtualizarEnvios(new[] { -1 }));
                // Once stamped, the category is no longer pending.
                Assert.Empty(unidade.Unit.Etiqueta.SelecionarPendentesSincronizacao(new[] { codCategoria }));
                Assert.NotEqual(DBNull.Value, _db.Sql("SELECT ULTIMOENVIOEM FROM PRODUTOS WHERE CODIGO = @p0", codProduto));
                // Only the product was stamped; the detail's code was never passed, so its column
                // stays null.
                Assert.Equal(DBNull.Value, _db.Sql("SELECT ULTIMOENVIOEM FROM PRODUTODETALHE WHERE CODIGO = @p0", codDetalhe));
            }
        }

        [Fact]
        public void Comando_que_o_banco_recusa_chega_ao_chamador_e_a_conexao_fica_fechada()
        {
            using (var unidade = _db.Unidade())
            {
                var cmd = (Consumer.Services.Infra.ConsumerUnitOfWorkCmd<FbConnection>)unidade.CmdUnit;
                // With no code the update reads "CODIGO in ()", which Firebird rejects.
                Assert.ThrowsAny<FbException>(() => cmd.Produto.AtualizarEnvios(new int[0]));

                var conexao = cmd.Connection;
                // The state is read after the exception: the connection is already closed.
                Assert.Equal(System.Data.ConnectionState.Closed, conexao.State);
                // The unit still works afterwards.
                Assert.NotEqual(default(DateTime), unidade.CmdUnit.DbCmd.ObterDataHora());
            }
        }
    }
}
