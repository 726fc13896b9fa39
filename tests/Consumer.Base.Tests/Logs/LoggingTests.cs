/*
 * Checks the logging extensions against an in-memory ILogger, then runs the LiteDB-backed provider
 * end to end. The first test routes calls through the ILogger and ILoggable extensions and
 * inspects what reached WriteLog: the level, the message, the exception and a call-site source.
 * The second test writes two entries into a database in a fresh temp folder, reads them back with
 * date and status filters, clears them, and deletes the folder however the test ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Logs.LiteDb;
using Consumer.Logs.LogProvider;
using Consumer.Utils.Extensions.Logging;
using Xunit;

namespace Consumer.Base.Tests.Logs
{
    public class LoggingTests
    {
        /// <summary>
        /// Gravador is both the logger and an ILoggable whose Logger points back to itself, so
        /// extensions on either interface end in the same Registros list; the user argument is
        /// dropped.
        /// </summary>
        private sealed class Gravador : ILogger, ILoggable
        {
            public readonly List<(EntryStatus Status, string Source, string Message, Exception Exception)> Registros = new List<(EntryStatus, string, string, Exception)>();
            public ILogger Logger => this;
            public void WriteLog(EntryStatus status, string source, string message, Exception exception = null, string user = null)
                => Registros.Add((status, source, message, exception));
        }

        [Fact]
        public void Extensions_RecordLevelMessageAndCallSite()
        {
            var log = new Gravador();
            ILogger logger = log;
            ILoggable servico = log;
            var erro = new Exception("banco fora");

            // logContext is placed in front of the source, ahead of the calling class and method
            // name.
            logger.WriteInfo("iniciado", logContext: "OpenDelivery");
            logger.WriteException(erro);
            // On ILoggable the second argument becomes the message in place of the exception text,
            // and the level is Error.
            servico.WriteError(erro, "Construtor");
            // A failed response without an exception is logged as Error, with its ErrorMessage and
            // each ErrorMessages entry joined by Environment.NewLine. A response built from an
            // exception is logged as Exception.
            logger.WriteResponse(new ExecutionResponse(false, "Existem validações") { ErrorMessages = { "Pedido fechado" } });
            logger.WriteResponse(new ExecutionResponse(erro));
            ((ILogger)null).WriteInfo("sem logger não grava nem falha");

            // Five records, not six: the call on a null logger wrote nothing and threw nothing.
            Assert.Equal(new[] { EntryStatus.Information, EntryStatus.Exception, EntryStatus.Error, EntryStatus.Error, EntryStatus.Exception },
                         log.Registros.ConvertAll(r => r.Status).ToArray());
            // The source has a colon after the method name, and what follows it is not pinned
            // down, so only the prefix is checked.
            Assert.StartsWith("OpenDelivery | LoggingTests." + nameof(Extensions_RecordLevelMessageAndCallSite) + ":", log.Registros[0].Source);
            Assert.Equal("banco fora", log.Registros[1].Message);
            Assert.Same(erro, log.Registros[1].Exception);
            Assert.Equal("Construtor", log.Registros[2].Message);
            Assert.Equal("Existem validações" + Environment.NewLine + "Pedido fechado", log.Registros[3].Message);
        }

        [Fact]
        public void LiteDb_InsertsSelectsAndClears()
        {
            // A unique folder per run keeps databases from earlier runs out of the counts.
            string pasta = Path.Combine(Path.GetTempPath(), "consumer-litedb-" + Guid.NewGuid().ToString("N"));
            try
            {
                var provider = new LiteDbLogProvider(new LiteDbLoggerSettings("teste") { FilePath = pasta, FileName = "teste-log.db", DiasRetencao = 30 });
                // Prepare is called first, and its Model is checked for Success before any write.
                Assert.Equal(ProviderPreparationStatus.Success, provider.Prepare().Model);

                // One entry goes through the Logger property and one through Insert with an
                // exception and a user, so both paths land in the same store.
                provider.Logger.WriteLog(EntryStatus.Information, "origem", "um");
                provider.Insert(EntryStatus.Error, "origem", "dois", new Exception("x"), "maria");

                // The upper bound is one minute ahead so that entries stamped just now are
                // included. The Error filter then leaves only the second entry, which still
                // carries its user.
                var todos = provider.Select(DateTime.Today, DateTime.Now.AddMinutes(1), 10, null);
                Assert.True(todos.Success);
                Assert.Equal(2, todos.Model.Count);
                var erros = provider.Select(DateTime.Today, DateTime.Now.AddMinutes(1), 10, EntryStatus.Error);
                Assert.Equal("maria", Assert.Single(erros.Model).User);

                // Clearing everything before an instant in the future removes both entries, which
                // the select over the widest range confirms.
                Assert.True(provider.ClearDataBefore(DateTime.Now.AddMinutes(1)).Success);
                Assert.Empty(provider.Select(DateTime.MinValue, DateTime.MaxValue, 10, null).Model);
            }
            finally
            {
                // Runs even when an assertion fails, so the temp folder is always removed.
                if (Directory.Exists(pasta)) Directory.Delete(pasta, true);
            }
        }
    }
}
