using System.Collections.Generic;

namespace CALVONO.Common.Data.Command
{
    /// <summary>
    /// SQL text plus the parameters it refers to by name. TParam is the parameter form the runner
    /// expects: provider parameters (e.g. FbParameter) added to the command as they are, or
    /// name/value pairs (ISqlCmdParam) turned into provider parameters by the runner.
    /// </summary>
    public class SqlExecData<TParam>
    {
        public SqlExecData()
        {
        }

        public SqlExecData(string command)
        {
            Command = command;
        }

        public string Command { get; set; }

        public List<TParam> Parameters { get; } = new List<TParam>();
    }
}
