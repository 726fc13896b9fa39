/*
 * Renders a log event as a human-readable text block framed by separator lines. It writes a header
 * with the uppercased source, the basic event data and the main message. Optional sections follow
 * for type-specific error details, the request context, a truncated stack trace and up to three
 * inner exceptions. A section is written only when its input is present. Order item and consumer
 * exceptions get itemised error lists, and every other exception type falls to a generic
 * type-and-message block.
 */
using ComandaApp.Api.Logging.Enums;
using ComandaApp.Api.Logging.Interfaces;
using ComandaApp.Exception;
using ComandaApp.Exception.BaseException;
using System.Text;

namespace ComandaApp.Api.Logging
{
    public class PlainTextLogFormatter : ILogFormatter
    {
        public string Format(SystemLogLevel level, string source, string message,
                            System.Exception? exception, string? user, DateTime timestamp)
        {
            var sb = new StringBuilder();

            // Cabeçalho do log
            sb.AppendLine("════════════════════════════════════════════════════════════");
            // The source must not be null here, because ToUpper is called on it directly.
            sb.AppendLine($"ERRO DO SISTEMA - {source.ToUpper()}");
            sb.AppendLine("════════════════════════════════════════════════════════════");

            // Informações básicas
            sb.AppendLine($"Data/Hora Completa.........: {timestamp:dd/MM/yyyy HH:mm:ss.fff}");
            sb.AppendLine($"Servidor...................: {Environment.MachineName}");
            // A null user falls back to the operating system account running the process.
            sb.AppendLine($"Usuário Sistema............: {user ?? Environment.UserName}");
            sb.AppendLine($"Nível de Log...............: {level}");
            sb.AppendLine($"Fonte......................: {source}");

            if (exception != null)
            {
                sb.AppendLine($"Tipo de Erro...............: {exception.GetType().Name}");
            }

            sb.AppendLine("════════════════════════════════════════════════════════════");
            sb.AppendLine("MENSAGEM PRINCIPAL");
            sb.AppendLine("════════════════════════════════════════════════════════════");
            // The exception's message takes precedence over the passed message. For example, with
            // an exception and the message "System error: x", only the exception's text appears
            // here, and "System error: x" is printed further down only if it contains "URL:".
            sb.AppendLine(exception?.Message ?? message ?? "Sem mensagem disponível");
            sb.AppendLine();

            if (exception != null)
            {
                sb.AppendLine("════════════════════════════════════════════════════════════");
                sb.AppendLine("DETALHES ESPECÍFICOS DO ERRO");
                sb.AppendLine("════════════════════════════════════════════════════════════");

                // The detail text already ends with a newline, so AppendLine adds a blank line
                // after it.
                sb.AppendLine(GenerateDetailedErrorInfo(exception));
            }

            // Informações de contexto da mensagem
            if (!string.IsNullOrEmpty(message) && message.Contains("URL:"))
            {
                sb.AppendLine("════════════════════════════════════════════════════════════");
                sb.AppendLine("INFORMAÇÕES DO CONTEXTO DA REQUISIÇÃO");
                sb.AppendLine("════════════════════════════════════════════════════════════");
                // The context message is copied verbatim, unlike the JSON formatter, which splits
                // it into key/value pairs.
                sb.AppendLine(message);
                sb.AppendLine();
            }

            // Stack trace (truncado para arquivos grandes)
            if (exception != null && !string.IsNullOrEmpty(exception.StackTrace))
            {
                sb.AppendLine("════════════════════════════════════════════════════════════");
                sb.AppendLine("STACK TRACE");
                sb.AppendLine("════════════════════════════════════════════════════════════");

                // Traces longer than 2000 characters are cut, and the truncation note is placed on
                // its own line.
                var stackTrace = exception.StackTrace.Length > 2000
                    ? exception.StackTrace[..2000] + "\n... (truncado para economizar espaço)"
                    : exception.StackTrace;

                sb.AppendLine(stackTrace);
                sb.AppendLine();
            }

            // Inner exceptions
            if (exception?.InnerException != null)
            {
                sb.AppendLine("════════════════════════════════════════════════════════════");
                sb.AppendLine("INNER EXCEPTIONS");
                sb.AppendLine("════════════════════════════════════════════════════════════");
                // Only the inner exception chain is passed, so the outer exception is never
                // repeated in this section.
                sb.AppendLine(GetInnerExceptionDetails(exception.InnerException));
            }

            sb.AppendLine("════════════════════════════════════════════════════════════");

            return sb.ToString();
        }

        /// <summary>
        /// Gera informações detalhadas específicas do tipo de erro
        /// </summary>
        private static string GenerateDetailedErrorInfo(System.Exception exception)
        {
            var info = new StringBuilder();

            // The outer try catches failures while reading exception properties. Lines appended
            // before a failure stay in the output, and the failure note is appended after them.
            try
            {
                switch (exception)
                {
                    case OrderItemException orderItemEx:
                        info.AppendLine("TIPO: Sucesso Parcial (alguns itens falharam)");
                        info.AppendLine($"Order ID: {orderItemEx.OrderId}");
                        info.AppendLine($"Status Code: {orderItemEx.StatusCode}");
                        info.AppendLine($"Status Message: {orderItemEx.StatusMessage}");
                        info.AppendLine();
                        info.AppendLine("LISTA DETALHADA DOS ERROS POR ITEM:");
                        // A null or empty ItemErrors list prints a placeholder line instead of an
                        // empty list.
                        if (orderItemEx.ItemErrors != null && orderItemEx.ItemErrors.Count > 0)
                        {
                            for (int i = 0; i < orderItemEx.ItemErrors.Count; i++)
                            {
                                // D2 pads the 1-based index to two digits, so item 1 prints as
                                // "[01]" and item 100 as "[100]".
                                info.AppendLine($"  [{i + 1:D2}] {orderItemEx.ItemErrors[i]}");
                            }
                        }
                        else
                        {
                            info.AppendLine("  Nenhum erro de item específico disponível");
                        }
                        break;

                    case ConsumerException consumerEx:
                        info.AppendLine("TIPO: Erro de Regra de Negócio");
                        info.AppendLine($"Status Code HTTP: {consumerEx.StatusCode}");
                        info.AppendLine();
                        info.AppendLine("LISTA DE ERROS DE NEGÓCIO:");

                        // This inner try keeps the type and status lines already written if
                        // GetErrors throws, and adds only a short note.
                        try
                        {
                            var errors = consumerEx.GetErrors();
                            if (errors != null && errors.Count > 0)
                            {
                                for (int i = 0; i < errors.Count; i++)
                                {
                                    info.AppendLine($"  [{i + 1:D2}] {errors[i]}");
                                }
                            }
                            else
                            {
                                info.AppendLine("  Nenhum erro específico disponível");
                            }
                        }
                        catch
                        {
                            info.AppendLine("  Erro ao acessar lista de erros");
                        }
                        break;

                    // Every other exception type, including validation and argument exceptions,
                    // gets only its type name and message here.
                    default:
                        info.AppendLine($"TIPO: {exception.GetType().Name}");
                        info.AppendLine($"Mensagem: {exception.Message}");
                        break;
                }
            }
            catch
            {
                info.AppendLine("Erro ao extrair detalhes específicos da exceção");
            }

            return info.ToString();
        }

        /// <summary>
        /// Obtém detalhes das inner exceptions (máximo 3 níveis)
        /// </summary>
        private static string GetInnerExceptionDetails(System.Exception? innerException)
        {
            // Callers pass a non-null inner exception, so this fallback text appears only if the
            // method is called with null.
            if (innerException == null) return "Nenhuma inner exception";

            var details = new StringBuilder();
            var current = innerException;
            var level = 1;

            // At most three levels are written, so deeper nested exceptions are left out without
            // any truncation note.
            while (current != null && level <= 3) // Limita a 3 níveis
            {
                details.AppendLine($"Nível {level}: {current.GetType().Name}");
                details.AppendLine($"Mensagem: {current.Message}");
                details.AppendLine();

                current = current.InnerException;
                level++;
            }

            return details.ToString();
        }
    }
}
