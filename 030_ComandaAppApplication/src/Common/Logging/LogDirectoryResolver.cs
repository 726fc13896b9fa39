using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace ComandaApp.Application.Common.Logging;

/// <summary>
/// Resolve a pasta de logs da API ConsumerApi.
///
/// Por preferência, os logs vão para uma subpasta da pasta do arquivo do banco da
/// DallaVio, de modo que ficam dentro da máquina cliente junto do trabalho (se o
/// banco está em F:\DallaVio\WIN32\DallaVio.fdb, os logs vão para
/// F:\DallaVio\WIN32\Logs\ConsumerApi).
///
/// Se o banco da DallaVio não está acessível (ou não há permissão de escrita na
/// derivada), cai no caminho legado C:\Sites\ConsumerApi\logs.
/// </summary>
public sealed partial class LogDirectoryResolver : ILogDirectoryResolver
{
    public const string ConnectionStringName = "FirebirdConnection";

    /// <summary>Caminho legado, sempre usado quando a derivação não é possível ou não tem escrita.</summary>
    public const string LegacyRootDirectory = @"C:\Sites\ConsumerApi\logs";

    private const string LogsFolderName = "Logs";
    private const string ConsumerApiFolderName = "ConsumerApi";
    private const string WriteProbeFileName = ".consumerapi-write-test";

    public LogDirectoryResolver(IConfiguration configuration, ILogger<LogDirectoryResolver> logger)
    {
        RootDirectory = Resolve(configuration, logger);
    }

    public string RootDirectory { get; }

    /// <summary>
    /// With no subdirectories this returns RootDirectory itself.
    /// </summary>
    public string GetDirectory(params string[] subdirectories)
        => Path.Combine([RootDirectory, .. subdirectories]);

    /// <summary>
    /// Deriva a pasta de logs a partir do caminho do arquivo do banco da connection
    /// string: {pasta do banco}\Logs\ConsumerApi. Retorna null quando o caminho não é
    /// derivável (conexão remota, Database sem pasta acessível etc.).
    /// </summary>
    public static string? DeriveFromDatabaseFolder(string? connectionString)
    {
        var databasePath = ExtractDatabasePath(connectionString);
        if (databasePath is null)
        {
            return null;
        }

        var folder = Path.GetDirectoryName(databasePath);
        // The database folder must already exist. Only the Logs\ConsumerApi part below it is
        // created later, by CanWrite.
        if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
        {
            return null;
        }

        return Path.Combine(folder, LogsFolderName, ConsumerApiFolderName);
    }

    private static string Resolve(IConfiguration configuration, ILogger logger)
    {
        var derived = DeriveFromDatabaseFolder(configuration.GetConnectionString(ConnectionStringName));

        // Derivation alone is not enough. The folder is created and a probe file written first, so
        // a read-only share falls back to the legacy path.
        if (derived is not null && CanWrite(derived, logger))
        {
            logger.LogInformation("Logs da API em {Directory}.", derived);
            return derived;
        }

        logger.LogWarning(
            "Pasta de logs da DallaVio indisponível ou sem permissão de escrita; os logs da API ficam em {Directory}.",
            LegacyRootDirectory);

        return LegacyRootDirectory;
    }

    private static string? ExtractDatabasePath(string? connectionString)
    {
        if (string.IsNullOrWhiteSpace(connectionString))
        {
            return null;
        }

        // A naive split on ';' means a value containing ';' is cut short. Only the first Database
        // key is read, and the loop returns on it even when that value holds no drive path.
        var parts = connectionString.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        foreach (var part in parts)
        {
            var separator = part.IndexOf('=');
            // An index of 0 means an empty key, and -1 means no '='. Both are skipped.
            if (separator <= 0)
            {
                continue;
            }

            var key = part[..separator].Trim();
            if (!key.Equals("Database", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            var value = part[(separator + 1)..];

            // Remove o prefixo host/porta do banco remoto (host/3050: ou localhost/3050:)
            // e qualquer parâmetro extra depois do caminho (separado por vírgula).
            var localPathMatch = LocalDrivePath().Match(value);
            // From "host/3050:C:\db\x.fdb" the match is "C:\db\x.fdb". A value without a drive
            // letter, such as a UNC path or a bare alias, gives null.
            return localPathMatch.Success ? localPathMatch.Value : null;
        }

        return null;
    }

    // Caminho de disco local (X:\...) no fim do valor do Database = caminho do arquivo.
    [System.Text.RegularExpressions.GeneratedRegex(@"[A-Za-z]:[\\/].+$")]
    private static partial Regex LocalDrivePath();

    private static bool CanWrite(string directory, ILogger logger)
    {
        try
        {
            Directory.CreateDirectory(directory);

            var probePath = Path.Combine(directory, WriteProbeFileName);
            // DeleteOnClose removes the probe when it is disposed, so a successful check leaves no
            // file behind.
            using (File.Create(probePath, 1, FileOptions.DeleteOnClose))
            {
            }

            return true;
        }
        catch (System.Exception exception) when (exception is IOException or UnauthorizedAccessException
            or ArgumentException or NotSupportedException or System.Security.SecurityException)
        {
            logger.LogWarning(exception, "Sem acesso de escrita à pasta de logs {Directory}.", directory);
            return false;
        }
    }
}
