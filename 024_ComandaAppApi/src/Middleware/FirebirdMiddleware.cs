/*
 * Runs the rest of the pipeline inside a retry loop for transient Firebird failures, whether they
 * surface as FbException or DbUpdateException, as judged by FirebirdErrorCodes. The request body
 * is buffered so that each attempt can read it again from the start. Retries wait with an
 * exponential delay and stop with a rethrow if the response has already started. Exceptions that
 * fall through to the general catch are logged and turned into a 500 JSON response.
 */
using FirebirdSql.Data.FirebirdClient;
using Microsoft.EntityFrameworkCore;
using ComandaApp.Api.Common;
using ComandaApp.Exception;
using Microsoft.Extensions.Logging;
using System.Text.Json;

namespace ComandaApp.Api.Middleware
{
    public class FirebirdMiddleware(RequestDelegate next, ILogger<FirebirdMiddleware> logger)
    {
        #region Fields
        private readonly RequestDelegate _next = next;
        private readonly ILogger<FirebirdMiddleware> _logger = logger;
        #endregion

        #region Methods
        public async Task InvokeAsync(HttpContext context)
        {
            var retryCount = 0;
            const int maxRetries = 3;
            // Buffering is what allows Body.Position to be reset before each attempt. Without it,
            // a retried request would see an already consumed body.
            context.Request.EnableBuffering();

            // The catch filters only allow retryCount to reach 2, so a third failure, retryable or
            // not, is handled by the general catch.
            while (retryCount < maxRetries)
            {
                try
                {
                    context.Request.Body.Position = 0;
                    await _next(context);
                    return; // Sucesso, sai do loop
                }
                catch (FbException fbEx) when (IsRetryableFirebirdError(fbEx) && retryCount < maxRetries - 1)
                {
                    retryCount++;
                    // The delay is 100 times 2 to the power of retryCount, so the first retry
                    // waits 200 ms and the second waits 400 ms.
                    var delayMs = CalculateDelay(retryCount);

                    _logger.LogWarning("Lock detectado. Tentativa {Retry}/{MaxRetries}. Aguardando {Delay}ms. Erro: {ErrorCode}",
                        retryCount, maxRetries, delayMs, fbEx.ErrorCode);

                    // The wait happens before the response check, so an attempt that has already
                    // started its response is still delayed before being rethrown.
                    await Task.Delay(delayMs);

                    // Running the pipeline again after headers were sent would write into a partly
                    // sent response, so the original exception is rethrown instead.
                    if (context.Response.HasStarted)
                    {
                        _logger.LogError("Response já iniciada, não é possível fazer retry");
                        throw;
                    }
                }
                catch (DbUpdateException ex) when (HasFirebirdLockConflict(ex) && retryCount < maxRetries - 1)
                {
                    retryCount++;
                    var delayMs = CalculateDelay(retryCount);

                    _logger.LogWarning("DbUpdate lock. Tentativa {Retry}/{MaxRetries}. Aguardando {Delay}ms",
                        retryCount, maxRetries, delayMs);

                    await Task.Delay(delayMs);

                    if (context.Response.HasStarted)
                    {
                        _logger.LogError("Response já iniciada, não é possível fazer retry");
                        throw;
                    }
                }
                catch (System.Exception ex)
                {
                    // Retryable errors that exhausted the filter conditions also arrive here and
                    // are logged under this message.
                    _logger.LogError(ex, "Erro não retryável: {Message}", ex.Message);
                    // The exception is not rethrown, so outer middleware sees the request as
                    // handled.
                    await HandleNonRetryableError(context, ex);
                    return;
                }
            }

            // This runs only when the loop ends without returning.
            await HandleMaxRetriesExceeded(context);
        }

        /// <summary>
        /// Verifica se é um erro Firebird que pode ser resolvido com retry
        /// </summary>
        private static bool IsRetryableFirebirdError(FbException ex)
        {
            // Both checks delegate to the same FirebirdErrorCodes test, which also handles the
            // DbUpdateException form.
            return FirebirdErrorCodes.IsTransientFailure(ex);
        }

        /// <summary>
        /// Verifica se DbUpdateException é relacionado a lock Firebird
        /// </summary>
        private static bool HasFirebirdLockConflict(DbUpdateException ex)
        {
            return FirebirdErrorCodes.IsTransientFailure(ex);
        }

        /// <summary>
        /// Calcula delay exponencial entre as tentativas
        /// </summary>
        private static int CalculateDelay(int retryCount) => (int)(100 * Math.Pow(2, retryCount));

        /// <summary>
        /// Lida com erros não retryáveis
        /// </summary>
        private static async Task HandleNonRetryableError(HttpContext context, System.Exception exception)
        {
            // When the response has already started, nothing is written and the exception stays
            // swallowed.
            if (context.Response.HasStarted)
                return;

            context.Response.StatusCode = StatusCodes.Status500InternalServerError;
            context.Response.ContentType = "application/json";

            // The body carries only a generic resource message and code, with no exception
            // details.
            var errorResponse = new
            {
                message = ResourceErrorMessages.INTERNAL_ERROR,
                errorCode = "INTERNAL_ERROR",
                timestamp = DateTime.UtcNow
            };

            await context.Response.WriteAsync(JsonSerializer.Serialize(errorResponse));
        }

        /// <summary>
        /// Lida com máximo de tentativas excedido
        /// </summary>
        private async Task HandleMaxRetriesExceeded(HttpContext context)
        {
            if (context.Response.HasStarted)
                return;

            _logger.LogError("Máximo de tentativas excedido para operação de banco");

            // This writes a 503 with a JSON body, and only when the response has not started yet.
            context.Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
            context.Response.ContentType = "application/json";

            var errorResponse = new
            {
                message = ResourceErrorMessages.INTERNAL_SERVICE_TEMPORARILY_UNAVAILABLE,
                errorCode = "SERVICE_TEMPORARILY_UNAVAILABLE",
                timestamp = DateTime.UtcNow
            };

            await context.Response.WriteAsync(JsonSerializer.Serialize(errorResponse));
        }
        #endregion
    }
}
