// Stands in for the SQL generator of the EntityFramework.Firebird package (no registry serves it):
// the EF6 canonical functions (Edm namespace) in Firebird 3 SQL.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;

namespace EntityFramework.Firebird.SqlGen
{
    internal sealed partial class FbSqlGenerator
    {
        private static string Canonical(string name, IList<string> a, DbFunctionExpression e)
        {
            switch (name)
            {
                // strings
                case "Concat": return "(" + a[0] + " || " + a[1] + ")";
                case "Contains": return "(POSITION(" + a[1] + " IN " + a[0] + ") > 0)";
                case "StartsWith": return "(" + a[0] + " STARTING WITH " + a[1] + ")";
                case "EndsWith": return "(RIGHT(" + a[0] + ", CHAR_LENGTH(" + a[1] + ")) = " + a[1] + ")";
                case "IndexOf": return "POSITION(" + a[0] + " IN " + a[1] + ")";
                case "Left": return "LEFT(" + a[0] + ", " + a[1] + ")";
                case "Right": return "RIGHT(" + a[0] + ", " + a[1] + ")";
                case "Length": return "CHAR_LENGTH(" + a[0] + ")";
                case "LTrim": return "TRIM(LEADING FROM " + a[0] + ")";
                case "RTrim": return "TRIM(TRAILING FROM " + a[0] + ")";
                case "Trim": return "TRIM(" + a[0] + ")";
                case "Replace": return "REPLACE(" + a[0] + ", " + a[1] + ", " + a[2] + ")";
                case "Reverse": return "REVERSE(" + a[0] + ")";
                case "Substring": return "SUBSTRING(" + a[0] + " FROM " + a[1] + " FOR " + a[2] + ")";
                case "ToLower": return "LOWER(" + a[0] + ")";
                case "ToUpper": return "UPPER(" + a[0] + ")";

                // dates and times
                case "Year":
                case "Month":
                case "Day":
                case "Hour":
                case "Minute":
                    return "CAST(EXTRACT(" + name.ToUpperInvariant() + " FROM " + a[0] + ") AS INTEGER)";
                case "Second":
                case "Millisecond":
                    // Firebird gives seconds and milliseconds with a fraction; .NET truncates it.
                    return "CAST(FLOOR(EXTRACT(" + name.ToUpperInvariant() + " FROM " + a[0] + ")) AS INTEGER)";
                case "DayOfYear": return "CAST(EXTRACT(YEARDAY FROM " + a[0] + ") + 1 AS INTEGER)";
                case "CurrentDateTime": return "CURRENT_TIMESTAMP";
                case "TruncateTime": return "CAST(CAST(" + a[0] + " AS DATE) AS TIMESTAMP)";
                case "CreateDateTime":
                    return "DATEADD(SECOND, " + a[5] + ", DATEADD(MINUTE, " + a[4] + ", DATEADD(HOUR, " + a[3] + ", CAST(CAST(CAST(" + a[0]
                        + " AS INTEGER) AS VARCHAR(4)) || '-' || CAST(CAST(" + a[1] + " AS INTEGER) AS VARCHAR(2)) || '-' || CAST(CAST(" + a[2]
                        + " AS INTEGER) AS VARCHAR(2)) AS TIMESTAMP))))";
                case "CreateTime":
                    return "DATEADD(SECOND, " + a[2] + ", DATEADD(MINUTE, " + a[1] + ", DATEADD(HOUR, " + a[0] + ", TIME '00:00:00')))";
                case "AddYears": return DateAdd("YEAR", a);
                case "AddMonths": return DateAdd("MONTH", a);
                case "AddDays": return DateAdd("DAY", a);
                case "AddHours": return DateAdd("HOUR", a);
                case "AddMinutes": return DateAdd("MINUTE", a);
                case "AddSeconds": return DateAdd("SECOND", a);
                case "AddMilliseconds": return DateAdd("MILLISECOND", a);
                case "DiffYears": return DateDiff("YEAR", a);
                case "DiffMonths": return DateDiff("MONTH", a);
                case "DiffDays": return DateDiff("DAY", a);
                case "DiffHours": return DateDiff("HOUR", a);
                case "DiffMinutes": return DateDiff("MINUTE", a);
                case "DiffSeconds": return DateDiff("SECOND", a);
                case "DiffMilliseconds": return DateDiff("MILLISECOND", a);

                // math and bits
                case "Abs": return "ABS(" + a[0] + ")";
                case "Ceiling": return "CEILING(" + a[0] + ")";
                case "Floor": return "FLOOR(" + a[0] + ")";
                case "Round": return "ROUND(" + a[0] + ", " + (a.Count > 1 ? a[1] : "0") + ")";
                case "Truncate": return "TRUNC(" + a[0] + ", " + (a.Count > 1 ? a[1] : "0") + ")";
                case "Power": return "POWER(" + a[0] + ", " + a[1] + ")";
                case "BitwiseAnd": return "BIN_AND(" + a[0] + ", " + a[1] + ")";
                case "BitwiseOr": return "BIN_OR(" + a[0] + ", " + a[1] + ")";
                case "BitwiseXor": return "BIN_XOR(" + a[0] + ", " + a[1] + ")";
                case "BitwiseNot": return "BIN_NOT(" + a[0] + ")";
                case "NewGuid": return "GEN_UUID()";

                default:
                    throw new NotSupportedException("Função canônica sem equivalente no Firebird 3: Edm." + name);
            }
        }

        private static string DateAdd(string unit, IList<string> a) => "DATEADD(" + unit + ", " + a[1] + ", " + a[0] + ")";

        private static string DateDiff(string unit, IList<string> a) => "CAST(DATEDIFF(" + unit + ", " + a[0] + ", " + a[1] + ") AS INTEGER)";
    }
}
