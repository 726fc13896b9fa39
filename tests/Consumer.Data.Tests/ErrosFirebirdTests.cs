/*
 * Provokes real Firebird failures against the shared test database and feeds the resulting
 * exceptions to the detection strategies, FbExceptionHandler, FbConnectionHelper and the desync
 * checks. Capturar runs an action and returns what it threw, and fails the test if nothing was
 * thrown. Each test rolls back the transactions it opens or clears the pools it fills, because the
 * database and the connection pools outlast a single test.
 */
using CALVONO.Consumer.Data.Context;
using Consumer.Db.Firebird;
using Consumer.Db.Firebird.EF;
using Consumer.Db.Firebird.EF.Interception;
using Consumer.Db.Firebird.Exceptions;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Data.Entity.Infrastructure;
using System.Linq;
using Xunit;

namespace Consumer.Data.Tests
{
    /// <summary>
    /// 025's detection and translation of database failures (and 005's EF variant), each fed with
    /// the exception a real failure raises: a bad statement, a lock conflict, a server that does
    /// not answer and a full pool.
    /// </summary>
    [Collection(DatabaseCollection.Name)]
    public class ErrosFirebirdTests
    {
        private readonly DatabaseFixture _db;
        public ErrosFirebirdTests(DatabaseFixture db) { _db = db; }

        private static Exception Capturar(Action acao) => Record.Exception(acao) ?? throw new Exception("no failure");

        [Fact]
        public void Comando_invalido_nao_e_transitorio_e_e_traduzido_com_seus_erros()
        {
            // As the DbClient classes do: the FbException rewrapped in a plain Exception.
            var erro = Capturar(() =>
            {
                try
                {
                    using (var c = new FbConnection(_db.ConnectionString))
                    {
                        c.Open();
                        new FbCommand("SELECT * FROM TABELA_QUE_NAO_EXISTE", c).ExecuteScalar();
                    }
                }
                catch (Exception ex) { throw new Exception(ex.Message, ex); }
            });
            // The wrapper hides the FbException one level down, just as the DbClient classes do.
            var fb = Assert.IsType<FbException>(erro.InnerException);

            Assert.False(new FbErrorDetectionStrategy().IsTransient(fb));
            Assert.True(FbConnectionHelper.EhFalhaDoServidor(erro));
            // The handler unwraps to the inner FbException and reports its code with no particular
            // situation; the content carries the code and the name of the missing table.
            var conteudo = FbExceptionHandler.HandleException(erro);
            Assert.Same(fb, conteudo.Exception);
            Assert.Equal((fb.ErrorCode, FbSituations.None), (conteudo.ErrorCode, conteudo.Situation));
            Assert.Contains("ErrorCode: " + fb.ErrorCode, conteudo.ExceptionContent);
            Assert.Contains("TABELA_QUE_NAO_EXISTE", conteudo.ExceptionContent);
            Assert.False(FbProtocoloDessincronizado.Identificar(erro));
        }

        [Fact]
        public void Conflito_de_atualizacao_e_transitorio_tambem_dentro_do_EF()
        {
            int codigo;
            using (var ctx = new ConsumerContext(_db.ConnectionString))
            {
                var pedido = Semente.Pedido(new DateTime(2051, 1, 1), 0);
                ctx.PEDIDOS.Add(pedido);
                ctx.SaveChanges();
                codigo = pedido.CODIGO;
            }

            using (var dono = new FbConnection(_db.ConnectionString))
            using (var outra = new FbConnection(_db.ConnectionString))
            {
                dono.Open();
                var travando = dono.BeginTransaction();
                // The row stays updated and uncommitted, so dono keeps it locked.
                new FbCommand("UPDATE PEDIDOS SET NOME = 'dono' WHERE CODIGO = " + codigo, dono, travando).ExecuteNonQuery();

                outra.Open();
                // NoWait makes the conflicting update fail at once instead of waiting for dono to
                // finish.
                var semEspera = outra.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.ReadCommitted | FbTransactionBehavior.RecVersion | FbTransactionBehavior.NoWait });
                using (var ctx = new ConsumerContext(outra, false))
                {
                    // The context runs on outra and saves through the NoWait transaction.
                    ctx.Database.UseTransaction(semEspera);
                    ctx.PEDIDOS.Single(p => p.CODIGO == codigo).NOME = "outra";
                    // Captured from SaveChanges, so the Firebird error arrives wrapped in EF's
                    // DbUpdateException.
                    var erro = Capturar(() => ctx.SaveChanges());

                    Assert.IsType<DbUpdateException>(erro);
                    Assert.True(new EFFbErrorDetectionStrategy().IsTransient(erro));
                    var conteudo = FbExceptionHandler.HandleException(erro);
                    Assert.Equal(FbErrorCodes.Deadlock, conteudo.FbErrorCode);     // Firebird 3: "deadlock; update conflicts with concurrent update"
                    // The exception the handler digs out is transient under the plain strategy as
                    // well.
                    Assert.True(new FbErrorDetectionStrategy().IsTransient(conteudo.Exception));
                }
                // Rolling back both transactions frees the row for the collection's other tests.
                semEspera.Rollback();
                travando.Rollback();
            }
        }

        [Fact]
        public void Servidor_que_nao_responde_e_problema_de_conexao()
        {
            // The same database on port 3999 with a three-second timeout, where the test expects
            // no server to answer.
            var semServidor = new FbConnectionStringBuilder(_db.ConnectionString) { Port = 3999, ConnectionTimeout = 3 }.ToString();
            var erro = Capturar(() => { using (var c = new FbConnection(semServidor)) c.Open(); });

            Assert.True(new FbErrorDetectionStrategy().IsTransient(erro));
            // Even wrapped once more, the handler still finds the network error and classes it as
            // a connection problem.
            var conteudo = FbExceptionHandler.HandleException(new Exception("falhou", erro));
            Assert.Equal((FbErrorCodes.NetworkRequest, FbSituations.ConnectionProblem), (conteudo.FbErrorCode.Value, conteudo.Situation));
            Assert.False(FbConnectionHelper.TestarConexao(semServidor).Success);
            Assert.False(FbConnectionHelper.VerificarConexao(semServidor, 3).Success);
            // The real connection string passes, which shows the check itself works.
            Assert.True(FbConnectionHelper.VerificarConexao(_db.ConnectionString, 3).Success);

            // Nothing here is a protocol desync, so 005's guard leaves the connection alone.
            using (var c = new FbConnection(_db.ConnectionString))
            {
                c.Open();
                Assert.False(ConexaoCorrompida.DescartarSeCorrompida(c, erro));
                Assert.Equal(System.Data.ConnectionState.Open, c.State);
            }
        }

        [Fact]
        public void Pool_cheio_e_reconhecido_pela_mensagem()
        {
            // A pool of one connection with a three-second timeout, so a second Open has to fail
            // while the first connection stays open.
            var umaSo = new FbConnectionStringBuilder(_db.ConnectionString) { MaxPoolSize = 1, ConnectionTimeout = 3 }.ToString();
            using (var primeira = new FbConnection(umaSo))
            {
                primeira.Open();
                var erro = Capturar(() => { using (var c = new FbConnection(umaSo)) c.Open(); });

                // The pool strategy recognises the failure even when it is wrapped in another
                // exception.
                Assert.True(new FbPoolErrorDetectionStrategy().IsTransient(new Exception("falhou", erro)));
                Assert.True(FbExceptionHandler.TestFullPoolMessage(erro));
                Assert.Equal(FbSituations.PoolFull, FbExceptionHandler.HandleException(erro).Situation);
            }
            // Clears the pools so the one-connection pool holds no connection after the test.
            FbConnection.ClearAllPools();
        }
    }
}
