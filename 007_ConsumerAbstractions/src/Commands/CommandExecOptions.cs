/*
 * Options passed to ICommandExecutor.ExecuteCommand, holding only the RunAsAdmin flag.
 */
namespace Consumer.Abstractions.Commands
{
    public class CommandExecOptions
    {
        public bool RunAsAdmin { get; set; }
    }
}
