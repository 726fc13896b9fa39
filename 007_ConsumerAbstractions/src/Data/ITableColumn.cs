/*
 * Names a column by its table and column name, plus its ColumnDataTypes value.
 */
namespace Consumer.Abstractions.Data
{
    public interface ITableColumn
    {
        string TableName { get; set; }
        string ColumnName { get; set; }
        ColumnDataTypes Type { get; set; }
    }
}
