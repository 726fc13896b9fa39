/*
 * Builds the API version string from the entry assembly's informational version. It drops any "+"
 * build metadata and falls back to "1.0.0" when no version can be read.
 */
using System.Reflection;

namespace ComandaApp.Api.Extensions;

public static class VersionApiExtensions
{
    private const string DEFAULT_VERSION = "1.0.0";

    public static string GetVersion()
    {
        var version = GetAssemblyInformationalVersion();
        return CleanGitMetadata(version);
    }

    private static string? GetAssemblyInformationalVersion()
    {
        var assembly = Assembly.GetEntryAssembly();

        if (assembly is null)
            return null;

        var attribute = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();

        return attribute?.InformationalVersion;
    }

    /// <summary>
    /// For example, "2.3.1+9f2c" splits into "2.3.1" and "9f2c" and returns "2.3.1". Null, empty or
    /// whitespace input returns the default.
    /// </summary>
    private static string CleanGitMetadata(string? version)
    {
        if (string.IsNullOrWhiteSpace(version))
            return DEFAULT_VERSION;

        // remove + git hash ou qualquer metadata depois
        var clean = version.Split('+', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

        return clean ?? DEFAULT_VERSION;
    }
}
