/*
 * SQL command made of its text and a list of ISqlCmdParam name-value parameters.
 */
using System.Collections.Generic;

namespace Consumer.Abstractions.Data.Sql
{
    public interface ISqlCmd
    {
        string SqlText { get; set; }
        List<ISqlCmdParam> Parameters { get; set; }
    }
}
