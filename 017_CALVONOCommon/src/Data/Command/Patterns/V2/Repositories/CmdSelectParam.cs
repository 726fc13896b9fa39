using System;
using System.Collections.Generic;
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Data.Filters;
using Consumer.Abstractions.Data.V2;

namespace CALVONO.Common.Data.Command.Patterns.V2.Repositories
{
    /// <summary>
    /// Filters, orders and page of a command repository's select; filters and orders name
    /// columns by table and column, which the query maps to its aliases.
    /// </summary>
    public class CmdSelectParam : ISelectParam
    {
        public IList<IFilterItem> Filters { get; set; } = new List<IFilterItem>();

        public IList<CmdSortOption> Orders { get; set; } = new List<CmdSortOption>();

        public int? Skip { get; set; }

        public int? Take { get; set; }
    }

    /// <summary>Order by one table column; ColumnName reads "Tabela.Coluna".</summary>
    public class CmdSortOption : SortOption
    {
        public CmdSortOption(ITableColumn column, SortDirections direction)
        {
            Column = column ?? throw new ArgumentNullException(nameof(column));
            ColumnName = column.TableName + "." + column.ColumnName;
            SortDirection = direction;
        }

        public ITableColumn Column { get; }
    }
}
