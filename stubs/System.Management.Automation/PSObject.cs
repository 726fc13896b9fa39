// Stands in for PowerShell's PSObject: a pipeline item wrapping the object a command wrote.
namespace System.Management.Automation
{
    public class PSObject
    {
        public PSObject(object obj)
        {
            ImmediateBaseObject = obj;
        }

        public object ImmediateBaseObject { get; }

        public override string ToString() => ImmediateBaseObject?.ToString() ?? string.Empty;
    }
}
