/*
 * Writes a UTF-8 text log file for each payment, either from a created payment request or from a
 * provider log request. Both entry points get a base folder from the injected directory resolver,
 * create a yyyy-MM-dd subfolder and write one file there. They then start a cleanup of that base
 * folder and return without waiting for it. A static semaphore shared by all instances lets only
 * one cleanup run at a time, and write failures are logged as warnings instead of being thrown.
 */
using System.Text;
using Microsoft.Extensions.Logging;
using ComandaApp.Application.Common.Logging;
using ComandaApp.Contracts.Requests.Payments;

namespace ComandaApp.Application.UseCases.Payments.CommonLogs;

public class PaymentLogsUseCase : IPaymentLogsUseCase
{
    /// <summary>
    /// The cleanup deletes date folders older than this many days before the current time.
    /// </summary>
    private const int MAX_RETAIN_DAYS = 15;
    private const string PaymentLogsFolderName = "Pagamentos";
    private const string ManualFolderName = "Manual";
    private const string IntegratedFolderName = "Integrados";
    /// <summary>
    /// Static, so every instance shares it; a count of one allows a single cleanup at once.
    /// </summary>
    private static readonly SemaphoreSlim _cleanupSemaphore = new(1, 1);
    private readonly ILogDirectoryResolver _logDirectory;
    private readonly ILogger<PaymentLogsUseCase> _logger;

    public PaymentLogsUseCase(ILogDirectoryResolver logDirectory, ILogger<PaymentLogsUseCase> logger)
    {
        _logDirectory = logDirectory;
        _logger = logger;
    }

    public async Task Execute(CreatePaymentRequest request)
    {
        try
        {
            // The origin code picks both the label and the folder. Origins 2 to 6 and 9 go under
            // Integrados in the provider's folder, and any other origin, including 1, 7 and 8,
            // goes to the Manual folder. For example, origin 4 gives "Ifood", which
            // GetIntegratedPaymentLogPath upper-cases to IFOOD and maps to the iFood folder.
            var provider = GenerateTypeProvider(request.PaymentItem.OriginIdentifier);
            var isIntegrated = IsIntegratedPayment(request.PaymentItem.OriginIdentifier);
            var basePath = isIntegrated ? GetIntegratedPaymentLogPath(provider) : GetManualPaymentLogPath();

            // Uses local time, in the same format that CleanupOldLogsAsync parses back from folder
            // names.
            var dateFolder = DateTime.Now.ToString("yyyy-MM-dd");
            var logDirectory = Path.Combine(basePath, dateFolder);
            Directory.CreateDirectory(logDirectory);

            // The success flag passed here is true, so files from this path are always named and
            // titled as successful.
            var paymentResultFileName = GeneratePaymentResultFileName(request, true, isIntegrated);
            var paymentResultFilePath = Path.Combine(logDirectory, paymentResultFileName);
            var paymentResultContent = GeneratePaymentResultContent(request, true);

            await File.WriteAllTextAsync(paymentResultFilePath, paymentResultContent, Encoding.UTF8);

            // The cleanup runs on the thread pool and is not awaited; CleanupOldLogsAsync catches
            // its own exceptions.
            _ = Task.Run(() => CleanupOldLogsAsync(basePath));
        }
        catch (System.Exception exception)
        {
            _logger.LogWarning(exception, "Falha ao gravar o log do pagamento do pedido {OrderId}.", request.OrderId);
        }
    }

    /// <summary>
    /// Provider is compared without regard to case against each known name. The names are distinct,
    /// so at most one log is written, and an unrecognised provider writes nothing. "Manual" is
    /// resolved with the Integrados segment, which is not the folder used for manual payments
    /// above.
    /// </summary>
    public async Task Execute(PaymentLogRequest request)
    {
        if (request.Provider.Equals("Cielo", StringComparison.CurrentCultureIgnoreCase))
        {
            await GenerateLog(request, "CIELO");
        }

        if (request.Provider.Equals("Stone", StringComparison.CurrentCultureIgnoreCase))
        {
            await GenerateLog(request, "STONE");
        }

        if (request.Provider.Equals("iFood", StringComparison.CurrentCultureIgnoreCase))
        {
            await GenerateLog(request, "IFOOD");
        }

        if (request.Provider.Equals("PagBank", StringComparison.CurrentCultureIgnoreCase))
        {
            await GenerateLog(request, "PAGBANK");
        }

        if (request.Provider.Equals("Getnet", StringComparison.CurrentCultureIgnoreCase))
        {
            await GenerateLog(request, "GETNET");
        }

        if (request.Provider.Equals("Mercado Pago", StringComparison.CurrentCultureIgnoreCase))
        {
            await GenerateLog(request, "MERCADO PAGO");
        }

        if (request.Provider.Equals(ManualFolderName, StringComparison.CurrentCultureIgnoreCase))
        {
            await GenerateLog(request, "MANUAL");
        }
    }

    /// <summary>
    /// Exceptions are caught for each call, so a failed write is only logged under this logType.
    /// </summary>
    private async Task GenerateLog(PaymentLogRequest requestData, string logType)
    {
        try
        {
            var basePath = GetIntegratedPaymentLogPath(logType);
           
            var dateFolder = DateTime.Now.ToString("yyyy-MM-dd");
            var logDirectory = Path.Combine(basePath, dateFolder);
            Directory.CreateDirectory(logDirectory);
            
            var fileName = GenerateLogFileName(requestData, logType);
            var filePath = Path.Combine(logDirectory, fileName);
            var content = GenerateLogContent(requestData, logType);
            
            await File.WriteAllTextAsync(filePath, content, Encoding.UTF8);
            
            _ = Task.Run(() => CleanupOldLogsAsync(basePath));
        }
        catch (System.Exception exception)
        {
            _logger.LogWarning(exception, "Falha ao gravar o log da integração {Provider}.", logType);
        }
    }


    /// <summary>
    /// WaitAsync(0) returns false at once when another cleanup holds the semaphore, so this call is
    /// skipped rather than queued. The early return comes before the try, so Release runs only when
    /// the semaphore was actually taken.
    /// </summary>
    private static async Task CleanupOldLogsAsync(string directoryPath)
    {
        if (!await _cleanupSemaphore.WaitAsync(0))
        {
            return;
        }

        try
        {
            await Task.Run(() =>
            {
                var directory = new DirectoryInfo(directoryPath);
                if (!directory.Exists)
                {
                    return;
                }

                // Folder names parse to midnight of their day, while the cutoff keeps the current
                // time of day. With 15 days, the folder dated 15 days ago is deleted, unless the
                // check runs exactly at midnight, and the one dated 14 days ago is kept.
                var cutoffDate = DateTime.Now.AddDays(-MAX_RETAIN_DAYS);

                // Subfolders whose names are not exact yyyy-MM-dd dates fail the parse and are
                // kept.
                var old = directory.GetDirectories()
                    .Where(d => DateTime.TryParseExact(d.Name, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out var date) && date < cutoffDate);

                foreach (var folder in old)
                {
                    try
                    {
                        // The recursive delete removes the folder and every file in it. A failure
                        // on one folder is ignored and the loop goes on to the next.
                        folder.Delete(true);
                    }
                    catch { /* ignore */ }
                }
            });
        }
        catch { /* ignore */ }
        finally
        {
            _cleanupSemaphore.Release();
        }
    }

    /// <summary>
    /// Builds names such as 143005_P00042_API_Success_a1b2.txt. D5 pads the order id with zeros to
    /// five digits, so 42 becomes 00042. Four hex characters from a new GUID keep two files written
    /// in the same second from sharing a name.
    /// </summary>
    private static string GeneratePaymentResultFileName(CreatePaymentRequest request, bool success, bool isIntegrated)
    {
        var time = DateTime.Now.ToString("HHmmss");
        var guidSuffix = Guid.NewGuid().ToString("N")[..4];
        var status = success ? "Success" : "Failed";
        var orderFilePrefix = $"P{request.OrderId:D5}";
        var paymentType = isIntegrated ? "API" : ManualFolderName;
        return $"{time}_{orderFilePrefix}_{paymentType}_{status}_{guidSuffix}.txt";
    }

    /// <summary>
    /// Carries no order id or provider; the folder already shows the provider.
    /// </summary>
    private static string GenerateLogFileName(PaymentLogRequest request, string logType)
    {
        var time = DateTime.Now.ToString("HHmmss");
        var guidSuffix = Guid.NewGuid().ToString("N")[..4];
        var status = request.Success ? "Success" : "Failed";

        return $"{time}_Maq_{status}_{guidSuffix}.txt";
    }

    /// <summary>
    /// The -25 alignment pads each value on the right to 25 characters. Amounts get two decimals in
    /// the current culture with an "R$ " prefix, and a null authorization or NSU prints as N/A.
    /// </summary>
    private static string GeneratePaymentResultContent(CreatePaymentRequest request, bool success)
    {
        var provider = GenerateTypeProvider(request.PaymentItem.OriginIdentifier);
        var status = success ? "✓" : "✗";
        var title = success ? "SUCESSO" : "FALHA";
        var paymentResultTitle = $"RESULTADO PAGAMENTO {provider.ToUpper()} - {status} {title}";
        var message = "Pagamento processado com sucesso";

        return $"""
                ════════════════════════════════════════════════════════════
                                        {paymentResultTitle}
                ════════════════════════════════════════════════════════════
                Data/Hora..................: {DateTime.Now:dd/MM/yyyy HH:mm:ss}
                Usuário....................: {Environment.UserName,-25}
                Máquina....................: {Environment.MachineName,-25}
                Provider...................: {provider.ToUpper(),-25}
                Status.....................: {status} {title,-25}
                Pedido.....................: {request.OrderId,-25}
                Valor Total Pedido.........: {"R$ " + request.TotalValue.ToString("F2"),-25}
                Valor Pagamento............: {"R$ " + request.PaymentItem.Value.ToString("F2"),-25}
                Tipo Pagamento.............: {GenerateTypePayment(request.PaymentItem.PaymentMethodId),-25}
                Autorização................: {request.PaymentItem.AuthorizationNumber ?? "N/A",-25}
                NSU........................: {request.PaymentItem.NsuTransaction ?? "N/A",-25}
                Descrição..................: {message}
                ════════════════════════════════════════════════════════════
                """;
    }

    /// <summary>
    /// Same frame as GeneratePaymentResultContent; a null Description prints N/A.
    /// </summary>
    private static string GenerateLogContent(PaymentLogRequest request, string logType)
    {
        var status = request.Success ? "✓" : "✗";
        var title = request.Success ? "SUCESSO" : "FALHA";
        var log = $"LOG {logType.ToUpper()} - {status} {title}";

        return $"""
                ════════════════════════════════════════════════════════════
                                        {log}
                ════════════════════════════════════════════════════════════
                Data/Hora..................: {DateTime.Now:dd/MM/yyyy HH:mm:ss}
                Usuário....................: {Environment.UserName,-25}
                Máquina....................: {Environment.MachineName,-25}
                Provider...................: {request.Provider.ToUpper(),-25}
                Status.....................: {status} {title,-25}
                Descrição..................: {request.Description ?? "N/A"}
                ════════════════════════════════════════════════════════════
                """;
    }

    private string GetManualPaymentLogPath()
    {
        return _logDirectory.GetDirectory(PaymentLogsFolderName, ManualFolderName);
    }

    /// <summary>
    /// The invariant upper-casing lets "Ifood" and "iFood" both match IFOOD; any other name maps to
    /// Outros.
    /// </summary>
    private string GetIntegratedPaymentLogPath(string provider)
    {
        var providerFolder = provider.ToUpperInvariant() switch
        {
            "CIELO" => "Cielo",
            "STONE" => "Stone",
            "IFOOD" => "iFood",
            "PAGBANK" => "PagBank",
            "GETNET" => "Getnet",
            "MERCADO PAGO" => "MercadoPago",
            "MANUAL" => "Manual",
            _ => "Outros"
        };

        return _logDirectory.GetDirectory(PaymentLogsFolderName, IntegratedFolderName, providerFolder);
    }

    private static bool IsIntegratedPayment(int originIdentifier)
    {
        return originIdentifier is
            2 // Cielo
            or 3 // Stone
            or 4 // iFood
            or 5 // PagBank
            or 6 // Getnet
            or 9; // Mercado Pago
    }

    /// <summary>
    /// Codes 7 and 8 share one label; unlisted codes give N/A.
    /// </summary>
    private static string GenerateTypeProvider(int provider)
    {
        return provider switch
        {
            1 => "Manual",
            2 => "Cielo",
            3 => "Stone",
            4 => "Ifood",
            5 => "PagBank",
            6 => "Getnet",
            9 => "Mercado Pago",
            7 or 8 => "Outros",
            _ => "N/A"
        };
    }

    private static string GenerateTypePayment(int paymentMethodId)
    {
        return paymentMethodId switch
        {
            1 => "Dinheiro",
            3 => "Crédito",
            4 => "Débito",
            10 => "Vale Alimentação",
            11 => "Vale Refeição",
            18 => "Pix",
            21 => "Pix Online",
            99 => "Outros",
            _ => "N/A"
        };
    }
}
