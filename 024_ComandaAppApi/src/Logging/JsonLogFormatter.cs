/*
 * Turns one log event into an indented JSON document holding the timestamp, level, source, host,
 * user, message, optional exception details and optional request context. Exception details come
 * from a type switch that adds fields specific to order item, consumer, validation and argument
 * exceptions, followed by a list of up to three inner exception levels. Stack traces are cut at
 * 2000 characters for the outer exception and at 500 for inner ones. Context is parsed only when
 * the message contains "URL:", by reading each line of the message as "key: value".
 */
using ComandaApp.Api.Logging.Enums;
using ComandaApp.Api.Logging.Interfaces;
using ComandaApp.Exception;
using ComandaApp.Exception.BaseException;
using FluentValidation;
using System.Text.Json;

namespace ComandaApp.Api.Logging
{
    public class JsonLogFormatter : ILogFormatter
    {
        public string Format(SystemLogLevel level, string source, string message,
                            System.Exception? exception, string? user, DateTime timestamp)
        {
            // Null inputs get fallbacks here: a null source becomes "Unknown", a null user becomes
            // the operating system account name and a null message becomes an empty string.
            var logEntry = new
            {
                timestamp = timestamp.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                level = level.ToString(),
                source = source ?? "Unknown",
                server = Environment.MachineName,
                user = user ?? Environment.UserName,
                message = message ?? "",
                exception = exception != null ? GenerateExceptionDetails(exception) : null,
                context = !string.IsNullOrEmpty(message) && message.Contains("URL:")
                    ? ParseContextInfo(message)
                    : null
            };

            // No naming policy is set, so the JSON property names are exactly the lowercase
            // anonymous member names. The exception and context members are written as JSON null
            // when absent, not left out.
            return JsonSerializer.Serialize(logEntry, new JsonSerializerOptions
            {
                WriteIndented = true // Formatação legível
            });
        }

        /// <summary>
        /// Gera detalhes estruturados da exceção
        /// </summary>
        private static object GenerateExceptionDetails(System.Exception exception)
        {
            // A null StackTrace, as on an exception that was never thrown, makes the length test
            // null and therefore false, so null is kept. A 2500-character trace becomes its first
            // 2000 characters plus "...[truncated]".
            var exceptionInfo = new
            {
                type = exception.GetType().Name,
                message = exception.Message,
                stackTrace = exception.StackTrace?.Length > 2000
                    ? exception.StackTrace[..2000] + "...[truncated]"
                    : exception.StackTrace
            };

            // Arms are tested top to bottom and the first match wins, so an exception that fits
            // more than one pattern takes the earlier arm. Subclasses such as
            // ArgumentNullException land in the Argument arm. Error lists are numbered from 1.
            object specificDetails = exception switch
            {
                OrderItemException orderItemEx => new
                {
                    category = "PartialSuccess",
                    orderId = orderItemEx.OrderId,
                    statusCode = orderItemEx.StatusCode,
                    statusMessage = orderItemEx.StatusMessage,
                    itemErrors = orderItemEx.ItemErrors?.Select((error, index) => new
                    {
                        index = index + 1,
                        description = error
                    }).ToArray()
                },
                ConsumerException consumerEx => new
                {
                    category = "BusinessRule",
                    statusCode = consumerEx.StatusCode,
                    errors = GetConsumerExceptionErrors(consumerEx)
                },
                ValidationException validationEx => new
                {
                    category = "Validation",
                    errors = validationEx.Errors?.Select((error, index) => new
                    {
                        index = index + 1,
                        property = error.PropertyName,
                        message = error.ErrorMessage,
                        attemptedValue = error.AttemptedValue?.ToString()
                    }).ToArray()
                },
                ArgumentException argEx => new
                {
                    category = "Argument",
                    paramName = argEx.ParamName
                },
                _ => new
                {
                    category = "General"
                }
            };

            // The result always has the same three members, and innerException is null when the
            // exception has no inner exception.
            return new
            {
                exception = exceptionInfo,
                details = specificDetails,
                innerException = exception.InnerException != null
                    ? GenerateInnerExceptionInfo(exception.InnerException)
                    : null
            };
        }

        /// <summary>
        /// Extrai lista de erros de uma ConsumerException
        /// </summary>
        private static object? GetConsumerExceptionErrors(ConsumerException consumerEx)
        {
            // If GetErrors throws, the failure is swallowed and replaced by a one-entry
            // placeholder list, so a faulty exception cannot stop the whole log entry from being
            // written.
            try
            {
                var errors = consumerEx.GetErrors();
                return errors?.Select((error, index) => new
                {
                    index = index + 1,
                    description = error
                }).ToArray();
            }
            catch
            {
                return new[] { new { index = 1, description = "Erro ao acessar lista de erros" } };
            }
        }

        /// <summary>
        /// Gera informações de inner exceptions (limitado a 3 níveis)
        /// </summary>
        private static object? GenerateInnerExceptionInfo(System.Exception? innerException)
        {
            var innerErrors = new List<object>();
            var current = innerException;
            var level = 1;

            // The level counter starts at 1 and stops after 3, so a chain of five nested inner
            // exceptions yields entries for levels 1 to 3 only.
            while (current != null && level <= 3) // Máximo 3 níveis
            {
                innerErrors.Add(new
                {
                    level,
                    type = current.GetType().Name,
                    message = current.Message,
                    stackTrace = current.StackTrace?.Length > 500
                        ? current.StackTrace[..500] + "...[truncated]"
                        : current.StackTrace
                });
                current = current.InnerException;
                level++;
            }

            // The list is empty only when the argument itself was null. In that case the method
            // returns null instead of an empty array.
            return innerErrors.Any() ? innerErrors : null;
        }

        /// <summary>
        /// Parser simples da mensagem de contexto
        /// </summary>
        private static object? ParseContextInfo(string message)
        {
            try
            {
                // Splitting on '\n' leaves any '\r' at the end of a line, and the Trim calls below
                // remove it. Blank lines are dropped by RemoveEmptyEntries.
                var lines = message.Split('\n', StringSplitOptions.RemoveEmptyEntries);
                var contextInfo = new Dictionary<string, string>();

                foreach (var line in lines)
                {
                    var colonIndex = line.IndexOf(':');
                    if (colonIndex > 0)
                    {
                        var key = line[..colonIndex].Trim();
                        var value = line[(colonIndex + 1)..].Trim();
                        // When a key appears more than once, the later line overwrites the earlier
                        // value.
                        contextInfo[key] = value;
                    }
                }

                return contextInfo.Any() ? contextInfo : null;
            }
            catch
            {
                // On a parsing failure the context member holds an object with a single error
                // field instead of the key/value map.
                return new { error = "Erro ao processar informações de contexto" };
            }
        }
    }
}
