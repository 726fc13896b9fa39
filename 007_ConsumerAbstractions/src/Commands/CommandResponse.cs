/*
 * Result returned by ICommandExecutor.ExecuteCommand: nullable start and finish times that stay
 * null until set, exit state and code, and the output, error and message texts.
 */
using System;

namespace Consumer.Abstractions.Commands
{
    public class CommandResponse
    {
        public DateTime? StartedAt { get; set; }
        public DateTime? FinishedAt { get; set; }
        public bool HasExited { get; set; }
        public int ExitCode { get; set; }
        public string Output { get; set; }
        public string Error { get; set; }
        public string Message { get; set; }
    }
}
