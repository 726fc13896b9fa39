/*
 * Column reference identified by table name and column name plus a data type; filter items and
 * display lists are built on it.
 */
using Consumer.Abstractions.Data;

namespace Consumer.Common.Filters
{
    public class FilterColumn: ITableColumn
    {
        public string TableName { get; set; }

        public string ColumnName { get; set; }

        public ColumnDataTypes Type { get; set; }

        public FilterColumn()
        {
        }

        public FilterColumn(string table, string column, ColumnDataTypes type)
        {
            TableName = table;
            ColumnName = column;
            Type = type;
        }

        public override string ToString()
        {
            // Renders as "table.column".
            return $"{TableName}.{ColumnName}";
        }

        /// <summary>
        /// Two columns match when table and column names are equal ignoring case; Type is not
        /// compared, and neither argument may be null.
        /// </summary>
        public static bool Compare(FilterColumn a, FilterColumn b)
        {
            bool retorna = false;

            if (string.Compare(a.TableName, b.TableName, true) == 0 &&
                string.Compare(a.ColumnName, b.ColumnName, true) == 0)
            {
                retorna = true;
            }

            return retorna;
        }
    }
}
