/*
 * Describes a filterable column for display: its id, text and description, the backing
 * ITableColumn, and options that pair each value with a label.
 */
using System.Collections.Generic;

namespace Consumer.Abstractions.Data.Filters
{
    public interface IDisplayFilterColumn
    {
        string Id { get; set; }
        string Text { get; set; }
        string Description { get; set; }
        ITableColumn Column { get; set; }
        IEnumerable<KeyValuePair<object, string>> Options { get; set; }
    }
}
