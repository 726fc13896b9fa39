// Stands in for PowerShell's Runspace, RunspaceFactory and Pipeline. There is no PowerShell engine
// here: Open throws, so no pipeline is ever invoked.
using System.Collections.ObjectModel;

namespace System.Management.Automation.Runspaces
{
    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace() => new Runspace();
    }

    public class Runspace : IDisposable
    {
        internal Runspace() { }

        public void Open()
        {
            throw new PlatformNotSupportedException("Windows PowerShell não está disponível neste sistema.");
        }

        public Pipeline CreatePipeline() => new Pipeline();

        public void Dispose() { }
    }

    public class Pipeline
    {
        internal Pipeline() { }

        public CommandCollection Commands { get; } = new CommandCollection();

        public Collection<PSObject> Invoke()
        {
            throw new PlatformNotSupportedException("Windows PowerShell não está disponível neste sistema.");
        }
    }
}
