/*
 * Exposes a root log directory and returns a directory for a list of subdirectory names.
 */
namespace ComandaApp.Application.Common.Logging;

public interface ILogDirectoryResolver
{
    string RootDirectory { get; }

    string GetDirectory(params string[] subdirectories);
}
