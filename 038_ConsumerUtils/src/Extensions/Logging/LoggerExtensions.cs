/*
 * Level-specific extension methods over ILogger and ILoggable that all feed the private Write
 * helper. Write builds the source text with FormatSource and passes it to ILogger.WriteLog. The
 * compiler fills in the caller member, file and line, so each record points at the line that
 * logged it. WriteResponse turns an IExecutionResponse into one record, choosing the level from
 * its outcome. The ILoggable overloads pass the caller info through explicitly, so the record
 * still names the original call site and not this file.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Consumer.Utils.Extensions.Logging
{
    /// <summary>
    /// Atalhos de log por nível. Todos aceitam logger nulo (não gravam nada) e montam a origem do
    /// registro com o contexto informado e o ponto de chamada (arquivo.membro:linha), preenchido
    /// pelo compilador.
    /// </summary>
    public static class LoggerExtensions
    {
        /// <summary>Origem no formato "contexto | Arquivo.Membro:linha".</summary>
        private static string FormatSource(string logContext, string memberName, string fileName, int lineNumber)
        {
            // With no file path only the member name is used; for example, member "Salvar" in
            // ".../Pedidos.cs" gives "Pedidos.Salvar".
            string local = string.IsNullOrEmpty(fileName) ? memberName : $"{Path.GetFileNameWithoutExtension(fileName)}.{memberName}";
            if (lineNumber > 0)
                local = $"{local}:{lineNumber}";
            // Context "Caixa" gives "Caixa | Pedidos.Salvar:42"; a null or empty context leaves
            // just the call site.
            return string.IsNullOrEmpty(logContext) ? local : $"{logContext} | {local}";
        }

        /// <summary>
        /// Every public overload ends here, so the source format and null handling stay in one
        /// place. The user argument is always passed as null.
        /// </summary>
        private static void Write(ILogger logger, EntryStatus status, string message, Exception exception,
                                  string logContext, string memberName, string fileName, int lineNumber)
        {
            // With a null logger, ?. skips the whole call, including building the source text.
            logger?.WriteLog(status, FormatSource(logContext, memberName, fileName, lineNumber), message, exception, null);
        }

        /// <summary>
        /// Callers should leave the three caller-info parameters unset; passing values replaces the
        /// real call site in the record.
        /// </summary>
        public static void WriteInfo(this ILogger logger, string message, string logContext = null,
                                     [CallerMemberName] string memberName = "",
                                     [CallerFilePath] string fileName = "",
                                     [CallerLineNumber] int lineNumber = 0)
            => Write(logger, EntryStatus.Information, message, null, logContext, memberName, fileName, lineNumber);

        /// <summary>
        /// Same path as WriteInfo, recorded at the Alert level.
        /// </summary>
        public static void WriteAlert(this ILogger logger, string message, string logContext = null,
                                      [CallerMemberName] string memberName = "",
                                      [CallerFilePath] string fileName = "",
                                      [CallerLineNumber] int lineNumber = 0)
            => Write(logger, EntryStatus.Alert, message, null, logContext, memberName, fileName, lineNumber);

        /// <summary>
        /// Message-only error with no exception attached; the exception overload below falls back
        /// to the exception's text.
        /// </summary>
        public static void WriteError(this ILogger logger, string message, string logContext = null,
                                      [CallerMemberName] string memberName = "",
                                      [CallerFilePath] string fileName = "",
                                      [CallerLineNumber] int lineNumber = 0)
            => Write(logger, EntryStatus.Error, message, null, logContext, memberName, fileName, lineNumber);

        /// <summary>Erro com a exceção; sem mensagem, grava a da exceção.</summary>
        public static void WriteError(this ILogger logger, Exception exception, string message = null, string logContext = null,
                                      [CallerMemberName] string memberName = "",
                                      [CallerFilePath] string fileName = "",
                                      [CallerLineNumber] int lineNumber = 0)
            => Write(logger, EntryStatus.Error, message ?? exception?.Message, exception, logContext, memberName, fileName, lineNumber);

        /// <summary>Exceção capturada; sem mensagem, grava a da exceção.</summary>
        public static void WriteException(this ILogger logger, Exception exception, string message = null,
                                          [CallerMemberName] string memberName = "",
                                          [CallerFilePath] string fileName = "",
                                          [CallerLineNumber] int lineNumber = 0)
            => Write(logger, EntryStatus.Exception, message ?? exception?.Message, exception, null, memberName, fileName, lineNumber);

        /// <summary>
        /// Grava o resultado de uma operação: sucesso como informação; falha como exceção (quando a
        /// traz) ou erro, com as mensagens de validação.
        /// </summary>
        public static void WriteResponse(this ILogger logger, IExecutionResponse response, string eAction = null,
                                         [CallerMemberName] string memberName = "",
                                         [CallerFilePath] string fileName = "",
                                         [CallerLineNumber] int lineNumber = 0)
        {
            // This check exits early, so no message is built for a null logger or a null response.
            if (logger == null || response == null)
                return;
            // Success is logged as Information even if an exception is set. A failure that carries
            // an exception is logged as Exception; any other failure is logged as Error.
            EntryStatus status = response.Success ? EntryStatus.Information
                : response.Exception != null ? EntryStatus.Exception : EntryStatus.Error;
            // The main message comes first, then each validation message; null and empty entries
            // are dropped.
            var linhas = new[] { response.Message }.Concat(response.ErrorMessages).Where(m => !string.IsNullOrEmpty(m));
            // For example, "Existem validações" plus ["Nome obrigatório"] becomes two lines; if
            // every entry is empty, the message is "".
            string message = string.Join(Environment.NewLine, linhas);
            // eAction serves as the log context in the source text.
            Write(logger, status, message, response.Exception, eAction, memberName, fileName, lineNumber);
        }

        #region ILoggable

        /// <summary>
        /// A null loggable does nothing. A null Logger also does nothing, because the extension
        /// call reaches Write with a null logger.
        /// </summary>
        public static void WriteInfo(this ILoggable loggable, string message, string logContext = null,
                                     [CallerMemberName] string memberName = "",
                                     [CallerFilePath] string fileName = "",
                                     [CallerLineNumber] int lineNumber = 0)
            => loggable?.Logger.WriteInfo(message, logContext, memberName, fileName, lineNumber);

        /// <summary>
        /// Forwards the exception, message and context unchanged; a null message falls back to the
        /// exception text there.
        /// </summary>
        public static void WriteError(this ILoggable loggable, Exception exception, string message = null, string logContext = null,
                                      [CallerMemberName] string memberName = "",
                                      [CallerFilePath] string fileName = "",
                                      [CallerLineNumber] int lineNumber = 0)
            => loggable?.Logger.WriteError(exception, message, logContext, memberName, fileName, lineNumber);

        /// <summary>
        /// No context parameter exists here, so the source is only the call site.
        /// </summary>
        public static void WriteException(this ILoggable loggable, Exception exception, string message = null,
                                          [CallerMemberName] string memberName = "",
                                          [CallerFilePath] string fileName = "",
                                          [CallerLineNumber] int lineNumber = 0)
            => loggable?.Logger.WriteException(exception, message, memberName, fileName, lineNumber);

        #endregion ILoggable
    }
}
