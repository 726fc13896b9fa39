// Stands in for PowerShell's ErrorRecord: an error a command wrote to the pipeline.
namespace System.Management.Automation
{
    public class ErrorRecord
    {
        public ErrorRecord(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }

        public override string ToString() => Exception?.Message ?? string.Empty;
    }
}
