using System;
using System.Collections.Generic;
using CALVONO.Common;
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Data.Filters;
using Consumer.Common.Filters.Values;

namespace Consumer.Common.Filters
{
    /// <summary>
    /// Adds typed filter items to a filter list through <see cref="FilterItemFactory"/>.
    /// </summary>
    public static class FilterListExtensions
    {
        public static void AddFilter(this IList<IFilterItem> filtros, ITableColumn coluna, FilterOperators operador, object valor = null)
        {
            foreach (var item in FilterItemFactory.Create(coluna, operador, valor))
                filtros.Add(item);
        }

        /// <summary>The column within the period: from its start to its end, both included.</summary>
        public static void AddFilter(this IList<IFilterItem> filtros, ITableColumn coluna, Intervalo<DateTime> periodo)
        {
            if (periodo == null) return;
            AddFilter(filtros, coluna, FilterOperators.GreaterThanOrEqualTo, periodo.Inicio);
            AddFilter(filtros, coluna, FilterOperators.LessThanOrEqualTo, periodo.Termino);
        }
    }
}
