using System.Collections.Generic;
using Consumer.Abstractions.Data.Sql;

namespace CALVONO.Common.Data.Command.Sql
{
    /// <summary>SQL text and the values bound to its named parameters.</summary>
    public class SqlCmd : ISqlCmd
    {
        public SqlCmd()
        {
        }

        public SqlCmd(string sqlText)
        {
            SqlText = sqlText;
        }

        public string SqlText { get; set; }

        public List<ISqlCmdParam> Parameters { get; set; } = new List<ISqlCmdParam>();

        public override string ToString()
        {
            return SqlText;
        }
    }

    /// <summary>One named parameter; Name is the placeholder used in the SQL text (e.g. "@Codigo").</summary>
    public class SqlCmdParam : ISqlCmdParam
    {
        public SqlCmdParam()
        {
        }

        public SqlCmdParam(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }

        public override string ToString()
        {
            return Name + " = " + Value;
        }
    }
}
