/*
 * Turns a column, an operator and a raw value into typed filter items, choosing the item class
 * from the column's data type. Single values go through Convert and are wrapped in one item,
 * except that a date equality becomes a pair of range items. Collections are cast element by
 * element into a typed list. A data type outside the four handled groups gives an empty list from
 * Create and null from CreateCollection.
 */
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Data.Filters;
using CALVONO.Common.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Common.Filters.Values
{
    public static class FilterItemFactory
    {
        /// <summary>
        /// Returns a list because a date equality expands into two items.
        /// </summary>
        public static List<IFilterItem> Create(ITableColumn filterColumn, FilterOperators filterOperator, object value)
        {
            List<IFilterItem> itens = new List<IFilterItem>();

            if (FilterHelper.VerifyIntegerType(filterColumn.Type))
            {
                int? valor = null;
                // A null value stays null and gives an item with no value; otherwise
                // Convert.ToInt32 throws for text that is not a number or for values outside the
                // int range.
                if (value != null)
                {
                    valor = Convert.ToInt32(value);
                }

                itens.Add(new Int32FilterItem(filterColumn, filterOperator, valor));
            }
            else if (filterColumn.Type == ColumnDataTypes.Decimal)
            {
                decimal? valor = null;
                if (value != null)
                {
                    valor = Convert.ToDecimal(value);
                }

                itens.Add(new DecimalFilterItem(filterColumn, filterOperator, valor));
            }
            else if (filterColumn.Type == ColumnDataTypes.DateTime)
            {
                DateTime? valor = null;
                // Records whether the equality split already added items, so the single fallback
                // item is not added as well.
                bool add = false;

                if (value != null)
                {
                    valor = Convert.ToDateTime(value);

                    // Equals on a date becomes two items, >= the given value and <= the value
                    // returned by RetornarUltimoMinutoDoDia, replacing the operator the caller
                    // passed.
                    if (filterOperator == FilterOperators.Equals)
                    {
                        add = true;
                        filterOperator = FilterOperators.GreaterThanOrEqualTo;
                        itens.Add(new DateTimeFilterItem(filterColumn, filterOperator, valor));

                        valor = valor.Value.RetornarUltimoMinutoDoDia();
                        filterOperator = FilterOperators.LessThanOrEqualTo;
                        itens.Add(new DateTimeFilterItem(filterColumn, filterOperator, valor));
                    }
                }

                // Covers a null value and every operator other than Equals; a null date with
                // Equals stays a single Equals item.
                if (!add)
                {
                    itens.Add(new DateTimeFilterItem(filterColumn, filterOperator, valor));
                }
            }
            else if (filterColumn.Type == ColumnDataTypes.String)
            {
                string valor = null;
                if (value != null)
                {
                    // Any non-null object is turned into text with Convert.ToString.
                    valor = Convert.ToString(value);
                }
                itens.Add(new StringFilterItem(filterColumn, filterOperator, valor));
            }

            return itens;
        }

        /// <summary>
        /// Returns one item, or null for an unhandled type. values must not be null, and each
        /// element must already be of the target type, because Cast unboxes without converting: a
        /// long in an int column throws InvalidCastException.
        /// </summary>
        public static IFilterItem CreateCollection(ITableColumn filterColumn, ICollection values)
        {
            IFilterItem itens = null;

            if (FilterHelper.VerifyIntegerType(filterColumn.Type))
            {
                List<int> valores = new List<int>();
                valores.AddRange(values.Cast<int>());

                itens = new Int32CollectionFilterItem(filterColumn, valores);
            }
            else if (filterColumn.Type == ColumnDataTypes.Decimal)
            {
                List<decimal> valores = new List<decimal>();
                valores.AddRange(values.Cast<decimal>());

                itens = new DecimalCollectionFilterItem(filterColumn, valores);
            }
            else if (filterColumn.Type == ColumnDataTypes.DateTime)
            {
                List<DateTime> valores = new List<DateTime>();
                valores.AddRange(values.Cast<DateTime>());

                itens = new DateTimeCollectionFilterItem(filterColumn, valores);
            }
            else if (filterColumn.Type == ColumnDataTypes.String)
            {
                List<string> valores = new List<string>();
                valores.AddRange(values.Cast<string>());

                itens = new StringCollectionFilterItem(filterColumn, valores);
            }

            return itens;
        }
    }
}
