/*
 * Declares a synchronous command run that returns a CommandResponse.
 */
namespace Consumer.Abstractions.Commands
{
    public interface ICommandExecutor
    {
        CommandResponse ExecuteCommand(string command, string app, CommandExecOptions options);
    }
}
