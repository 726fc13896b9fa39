// Stands in for PowerShell's Command, CommandParameter and their collections: a script or command
// name with its parameters, as added to a pipeline.
using System.Collections.ObjectModel;

namespace System.Management.Automation.Runspaces
{
    public class Command
    {
        public Command(string command, bool isScript)
        {
            CommandText = command;
            IsScript = isScript;
        }

        public string CommandText { get; }

        public bool IsScript { get; }

        public CommandParameterCollection Parameters { get; } = new CommandParameterCollection();

        public PipelineResultTypes MergeFrom { get; private set; }

        public PipelineResultTypes MergeTo { get; private set; }

        /// <summary>
        /// Unlike PowerShell's Command, which rejects some pairs such as Output as the source, this
        /// stub stores any two values unchecked.
        /// </summary>
        public void MergeMyResults(PipelineResultTypes myResult, PipelineResultTypes toResult)
        {
            MergeFrom = myResult;
            MergeTo = toResult;
        }
    }

    public class CommandParameter
    {
        public CommandParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }

    public sealed class CommandParameterCollection : Collection<CommandParameter> { }

    public sealed class CommandCollection : Collection<Command> { }

    [Flags]
    public enum PipelineResultTypes
    {
        None = 0,
        Output = 1,
        Error = 2,
        Warning = 3,
        Verbose = 4,
        Debug = 5,
        Information = 6,
        All = 7,
        Null = 8
    }
}
