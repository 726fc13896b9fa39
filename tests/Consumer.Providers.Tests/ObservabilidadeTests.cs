/*
 * Starts the observability layer with a temp folder and a loopback server as the log endpoint,
 * then writes one exception entry through CombinedLogger and flushes. It checks that a bulk POST
 * reached the server carrying the API key, the entry's message and the exception text.
 */
using System;
using System.IO;
using System.Linq;
using Consumer.Common.Logs;
using Consumer.CommonObjects;
using Consumer.Logs.Observability;
using Consumer.Logs.Text;
using Tests.Shared;
using Xunit;

namespace Consumer.Providers.Tests
{
    /// <summary>
    /// Observability (033) starts under Mono and the combined logger (034) sends its error entries to
    /// the log server, here a loopback listener.
    /// </summary>
    public class ObservabilidadeTests
    {
        [Fact]
        public void Erro_do_log_combinado_chega_ao_servidor_de_logs()
        {
            // One unique temp folder holds both the observability files and the text log, and it
            // is deleted in finally even when an assert fails.
            var pasta = Path.Combine(Path.GetTempPath(), "obs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            try
            {
                using (var servidor = new LoopbackServer())
                {
                    // The loopback address stands as the log server, and chave is the key expected
                    // back in the Authorization header.
                    CustomObservability.Initialize("caixa-teste", "1.0", pasta, servidor.BaseAddress, "chave");
                    Assert.True(CustomObservability.Initialized);

                    var logger = new CombinedLogger(TextFileFactory.CreateTextJsonProvider("obs", FileOccurrences.Daily,
                        TextFileFactory.CreateFileSettings(""), pasta));
                    logger.WriteLog(EntryStatus.Exception, "Caixa", "falha ao fechar", new InvalidOperationException("gaveta presa"), "ana");
                    // Flush pushes the batch out before the server's requests are read.
                    CustomObservability.Flush();

                    // Exactly one POST is expected; requests with other methods are left out by
                    // the filter.
                    var lote = servidor.Requests.ToList().Single(r => r.Method == "POST");
                    // The bulk path carries the service name given to Initialize.
                    Assert.Equal("/logs-custom-logs-caixa-teste-default/_bulk", lote.Path);
                    Assert.Equal("ApiKey chave", lote.Header("Authorization"));
                    Assert.Contains("falha ao fechar", lote.Body);
                    Assert.Contains("gaveta presa", lote.Body);
                }
            }
            finally { Directory.Delete(pasta, true); }
        }
    }
}
