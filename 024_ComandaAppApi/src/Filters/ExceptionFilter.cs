/*
 * Turns exceptions thrown by controller actions into JSON error bodies with a matching HTTP
 * status. OnException first starts a background write of the error to the file-based
 * ISystemLogger, then picks a handler by exception type. Each handler builds the body, logs
 * through ILogger at a level suited to the case, sets the status code and assigns context.Result.
 * Unmatched exceptions become a generic 500, unless FirebirdErrorCodes marks them as a concurrency
 * conflict, in which case they become 409.
 */
using ComandaApp.Api.Common;
using ComandaApp.Api.Logging.Interfaces;
using ComandaApp.Contracts.Responses;
using ComandaApp.Exception;
using ComandaApp.Exception.BaseException;
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;


namespace ComandaApp.Api.Filters;

public class ExceptionFilter : IExceptionFilter
{
    /// <summary>
    /// This is the status for anything unmapped, and it is also the boundary in
    /// LogConsumerException between warning-level and error-level logging.
    /// </summary>
    private const int DefaultErrorStatusCode = 500;
    private readonly ILogger<ExceptionFilter> _logger;
    private readonly ISystemLogger _systemLogger;

    public ExceptionFilter(ILogger<ExceptionFilter> logger, ISystemLogger systemLogger)
    {
        _logger = logger;
        _systemLogger = systemLogger;
    }

    /// <summary>
    /// LogSystemError runs synchronously up to its first await, so route values and request details
    /// are read before the handlers change the response. Its task is not awaited, and its failures
    /// are swallowed inside it.
    /// </summary>
    public void OnException(ExceptionContext context)
    {
        // Log assíncrono em background para não impactar performance
        _ = LogSystemError(context);

        // Cases are tested top to bottom and the first matching type wins, so a derived exception
        // type must stay above its base. ArgumentException also catches subclasses such as
        // ArgumentNullException.
        switch (context.Exception)
        {
            case OrderItemException orderPartialException:
                HandleOrderException(context, orderPartialException);
                break;
            case ConsumerException projectException:
                HandleProjectException(context, projectException);
                break;
            case ValidationException validationException:
                HandleFluentValidationException(context, validationException);
                break;
            case ArgumentException argumentException:
                HandleArgumentException(context, argumentException);
                break;
            case UnauthorizedAccessException authException:
                HandleUnauthorizedException(context, authException);
                break;
            default:
                // This check runs only for exceptions that no case above matched. Those recognised
                // as a concurrency conflict get 409 with the concurrent-change message instead of
                // 500.
                if (context.Exception is { } &&
                    FirebirdErrorCodes.IsConcurrencyConflict(context.Exception))
                {
                    HandleConcurrencyConflict(context, context.Exception);
                    break;
                }
                HandleUnknownError(context);
                break;
        }

        // Marking the exception handled makes MVC send context.Result instead of letting the
        // exception propagate.
        context.ExceptionHandled = true;
    }

    /// <summary>
    /// Registra o erro no sistema de logging (arquivo)
    /// </summary>
    private async Task LogSystemError(ExceptionContext context)
    {
        try
        {
            var controllerName = context.ActionDescriptor.RouteValues["controller"] ?? "Unknown";
            var actionName = context.ActionDescriptor.RouteValues["action"] ?? "Unknown";
            // This gives a source of the form "Controller.Action", for example "Orders.Create".
            var source = $"{controllerName}.{actionName}";
            
            var httpMethod = context.HttpContext.Request.Method;
            
            // Informações adicionais para o log
            var additionalInfo = GenerateAdditionalInfo(context);

            // Any failure here is caught and discarded below, so a logging error does not reach
            // the request.
            await _systemLogger.LogErrorAsync(source, context.Exception, additionalInfo);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Gera informações adicionais para o log
    /// </summary>
    private static string GenerateAdditionalInfo(ExceptionContext context)
    {
        var info = new System.Text.StringBuilder();
        
        try
        {
            var request = context.HttpContext.Request;
            
            info.AppendLine($"URL: {request.Scheme}://{request.Host}{request.Path}{request.QueryString}");
            info.AppendLine($"User-Agent: {request.Headers.UserAgent}");
            info.AppendLine($"IP Cliente: {GetClientIP(context.HttpContext)}");
            info.AppendLine($"Content-Type: {request.ContentType}");
            
            // Only the presence of the Authorization header is recorded. Its value is not written.
            if (request.Headers.ContainsKey("Authorization"))
            {
                info.AppendLine("Authorization: [PRESENTE]");
            }
            
            if (request.Query.Any())
            {
                info.AppendLine("Query Parameters:");
                // At most the first 10 query parameters are listed, which keeps the entry bounded
                // for long query strings.
                foreach (var query in request.Query.Take(10))
                {
                    info.AppendLine($"  {query.Key}: {query.Value}");
                }
            }
        }
        catch
        {
            // Lines gathered before the failure are kept, and this note is appended after them.
            info.AppendLine("Erro ao coletar informações adicionais do contexto");
        }

        return info.ToString();
    }

    /// <summary>
    /// Obtém o IP do cliente considerando proxies reversos
    /// </summary>
    private static string GetClientIP(HttpContext context)
    {
        // The lookup checks X-Forwarded-For, then X-Real-IP, then the socket address. The header
        // value is returned as received, without the "unknown", CF-Connecting-IP and port handling
        // done in GetIP.
        try
        {
            var ip = context.Request.Headers["X-Forwarded-For"].FirstOrDefault();
            
            if (string.IsNullOrEmpty(ip))
            {
                ip = context.Request.Headers["X-Real-IP"].FirstOrDefault();
            }
            
            if (string.IsNullOrEmpty(ip))
            {
                ip = context.Connection.RemoteIpAddress?.ToString();
            }

            // The result is null only when neither header is set and the connection has no remote
            // address.
            return ip ?? "IP não disponível";
        }
        catch
        {
            return "Erro ao obter IP";
        }
    }

    private void HandleProjectException(ExceptionContext context, ConsumerException exception)
    {
        // The body carries the exception's own error list and status code, and the same code
        // becomes the HTTP status, so the two agree.
        var response = new ApiErrorResponse(exception.GetErrors(), exception.StatusCode);
        LogConsumerException(exception, context);
        
        context.HttpContext.Response.StatusCode = exception.StatusCode;
        context.Result = new ObjectResult(response);
    }

    private void HandleOrderException(ExceptionContext context, OrderItemException exception)
    {
        // This is the partial-success case. The body is an anonymous object with orderId,
        // statusMessage, errors and statusCode rather than ApiErrorResponse, and the status comes
        // from the exception.
        var response = new { orderId = exception.OrderId, statusMessage = exception.StatusMessage, errors = exception.ItemErrors, statusCode = exception.StatusCode };
        _logger.LogWarning("Sucesso parcial: {Message}. Erros: {Errors}", 
            exception.StatusMessage, string.Join("; ", exception.ItemErrors));
        
        context.HttpContext.Response.StatusCode = exception.StatusCode;
        context.Result = new ObjectResult(response);
    }


    private void HandleFluentValidationException(ExceptionContext context, ValidationException validationException)
    {
        // Every failed rule adds its message, so one request can return several errors in a single
        // 400.
        var errors = validationException.Errors.Select(error => error.ErrorMessage).ToList();
        var response = new ApiErrorResponse(errors, StatusCodes.Status400BadRequest);

        _logger.LogWarning("Erro de validação: {Errors}", string.Join("; ", errors));
        
        context.HttpContext.Response.StatusCode = StatusCodes.Status400BadRequest;
        context.Result = new ObjectResult(response);
    }

    private void HandleArgumentException(ExceptionContext context, ArgumentException argumentException)
    {
        // The exception message is sent to the client unchanged.
        var response = new ApiErrorResponse(argumentException.Message, StatusCodes.Status400BadRequest);

        _logger.LogWarning("Argumento inválido: {Message}", argumentException.Message);
        
        context.HttpContext.Response.StatusCode = StatusCodes.Status400BadRequest;
        context.Result = new ObjectResult(response);
    }

    private void HandleUnauthorizedException(ExceptionContext context, UnauthorizedAccessException unauthorizedException)
    {
        // The client gets a fixed message, and the exception's own message is only logged.
        var response = new ApiErrorResponse("Acesso não autorizado", StatusCodes.Status401Unauthorized);

        _logger.LogWarning("Tentativa de acesso não autorizado: {Message}", unauthorizedException.Message);
        
        context.HttpContext.Response.StatusCode = StatusCodes.Status401Unauthorized;
        context.Result = new ObjectResult(response);
    }

    private void HandleConcurrencyConflict(ExceptionContext context, System.Exception exception)
    {
        var response = new ApiErrorResponse(ResourceErrorMessages.CONCURRENT_CHANGE_CONFLICT, StatusCodes.Status409Conflict);

        var controllerName = context.ActionDescriptor.RouteValues["controller"] ?? "Unknown";
        var actionName = context.ActionDescriptor.RouteValues["action"] ?? "Unknown";

        // The exception is logged at warning level with the route names, and the client gets a
        // fixed 409 message.
        _logger.LogWarning(exception, "Conflito de concorrência em {Controller}.{Action}", controllerName, actionName);

        context.HttpContext.Response.StatusCode = StatusCodes.Status409Conflict;
        context.Result = new ObjectResult(response);
    }

    private void HandleUnknownError(ExceptionContext context)
    {
        // The client sees only the generic UNKNOWN_ERROR message with status 500, while the
        // exception details stay in the log.
        var response = new ApiErrorResponse(ResourceErrorMessages.UNKNOWN_ERROR, DefaultErrorStatusCode);
        
        var controllerName = context.ActionDescriptor.RouteValues["controller"] ?? "Unknown";
        var actionName = context.ActionDescriptor.RouteValues["action"] ?? "Unknown";

        _logger.LogError(context.Exception, 
            "Erro não tratado na ação {Action} do controller {Controller}: {Message}", 
            actionName, controllerName, context.Exception.Message);
        
        context.HttpContext.Response.StatusCode = DefaultErrorStatusCode;
        context.Result = new ObjectResult(response);
    }

    private void LogConsumerException(ConsumerException exception, ExceptionContext context)
    {
        // The action is taken from DisplayName here rather than from the route value, so logs show
        // the action's full display name.
        var actionName = context.ActionDescriptor.DisplayName;
        var controllerName = context.ActionDescriptor.RouteValues["controller"] ?? "Unknown";
        var statusCode = exception.StatusCode;

        // The "< 500 when" guards reduce to exact matches on 400, 404, 409 and 401. Any other code
        // below 500, such as 403 or 422, falls to the default warning. A 404 is logged at
        // Information level, and 500 or above is logged as an error with the exception attached.
        switch (statusCode)
        {
            case < DefaultErrorStatusCode when statusCode is 400:
                _logger.LogWarning("BadRequest em {Controller}.{Action}: {Message}", controllerName, actionName, exception.Message);
                break;
            case < DefaultErrorStatusCode when statusCode is 404:
                _logger.LogInformation("NotFound em {Controller}.{Action}: {Message}", controllerName, actionName, exception.Message);
                break;
            case < DefaultErrorStatusCode when statusCode is 409:
                _logger.LogWarning("Conflict em {Controller}.{Action}: {Message}", controllerName, actionName, exception.Message);
                break;
            case < DefaultErrorStatusCode when statusCode is 401:
                _logger.LogWarning("Unauthorized em {Controller}.{Action}: {Message}", controllerName, actionName, exception.Message);
                break;
            case >= DefaultErrorStatusCode:
                _logger.LogError(exception, "Erro interno em {Controller}.{Action}: {Message}", controllerName, actionName, exception.Message);
                break;
            default:
                _logger.LogWarning("Erro em {Controller}.{Action}: {Message}", controllerName, actionName, exception.Message);
                break;
        }
    }
}
