/*
 * Creates a fresh plain-text log for one fiscal item, retrying up to three times and reporting
 * each failed attempt to an optional diagnostic logger.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Logs.LogProvider;
using Consumer.Logs.Text;
using System;
namespace Consumer.Common.Logs {
    public static class FiscalLogging {
        private const int TentativasCriacao = 3;
        public static ILogger CriarLog<T>(string prefixo, T identificador, ILogger loggerDiagnostico) {
            ILogger logger = null;
            // For example, prefixo "nfe" and identificador 42 give "log-nfe-42". A null
            // identificador leaves the name ending in a dash.
            string nomeArquivoLog = $"log-{prefixo}-{identificador}";
            string source = nameof(CriarLog);
            int tentativa = 0;
            while (tentativa < TentativasCriacao) {
                tentativa++;
                try {
                    // A new provider is built on every attempt and every call, and nothing is
                    // cached. The file goes to the fiscal log folder with occurrence One and plain
                    // content.
                    TextFileLogProvider provider = TextFileFactory.CreateProvider(new TextFileLoggerSettings(nomeArquivoLog) { FileName = nomeArquivoLog, FilePath = PathHelper.LogFolderFiscal, Occurrence = FileOccurrences.One, ContentType = TextContentTypes.Plain });
                    var preparationResponse = provider.Prepare();
                    if (!preparationResponse.Success) {
                        // Turns a failed preparation into an exception, so it follows the same
                        // catch-and-report path as a thrown error.
                        throw new Exception(preparationResponse.Message, preparationResponse.Exception);
                    }
                    logger = new CombinedLogger(provider);
                    break;
                } catch (Exception exc) {
                    string aviso = $"Falha na tentativa {tentativa} de criar o arquivo '{nomeArquivoLog}'";
                    loggerDiagnostico?.WriteLog(EntryStatus.Exception, source, aviso, exc);
                }
            }
            // Returns null after three failures, so callers must check the result before writing.
            // Success after a retry is reported as Information with the attempt count.
            if (logger == null) {
                string aviso = $"Não foi possível criar o arquivo '{nomeArquivoLog}' após {tentativa} tentativas";
                loggerDiagnostico?.WriteLog(EntryStatus.Exception, source, aviso);
            } else if(tentativa > 1) {
                string aviso = $"Foram realizadas {tentativa} tentativas para criar o arquivo '{nomeArquivoLog}'";
                loggerDiagnostico?.WriteLog(EntryStatus.Information, source, aviso);
            }
            return logger;
        }
    }
}
