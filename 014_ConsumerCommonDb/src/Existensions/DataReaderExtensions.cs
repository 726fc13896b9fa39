/*
 * Tells whether a reader's result has a column by scanning its schema table rows for an exact,
 * case-sensitive ColumnName match.
 */
using System.Data.Common;

namespace Consumer.Common.Db.Existensions
{
    public static class DataReaderExtensions
    {
        public static bool HasColumn(this DbDataReader reader, string columnName)
        {
            foreach (var row in reader.GetSchemaTable().Rows)
            {
                if (((System.Data.DataRow)row)["ColumnName"].ToString() == columnName)
                    return true;
            }
            return false;
        }
    }
}
