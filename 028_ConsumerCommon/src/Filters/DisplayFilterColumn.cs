/*
 * Pairs a table column with the label, optional description and optional value choices shown for
 * it in a filter UI; its Id is copied from the column name.
 */
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Data.Filters;
using System.Collections.Generic;

namespace Consumer.Common.Filters
{
    public class DisplayFilterColumn: IDisplayFilterColumn
    {
        public string Id { get; set; }

        public string Text { get; set; }

        public string Description { get; set; }

        public ITableColumn Column { get; set; }

        public IEnumerable<KeyValuePair<object, string>> Options { get; set; }

        public DisplayFilterColumn(ITableColumn column, string text)
        {
            // Read once at construction, so column must not be null, and a later rename of the
            // column does not change Id.
            Id = column.ColumnName;
            Column = column;
            Text = text;
        }

        public DisplayFilterColumn(ITableColumn column, string text, string description) : this(column, text)
        {
            Description = description;
        }

        public override string ToString()
        {
            // Falls back to the column name when no label is set.
            return Text ?? Column?.ColumnName;
        }
    }
}
