/*
 * Predicate contract that holds only its list of SQL parameters.
 */
using System.Collections.Generic;

namespace Consumer.Abstractions.Data.Sql
{
    public interface ISqlCmdPredicate
    {
        List<ISqlCmdParam> Parameters { get; set; }
    }
}
