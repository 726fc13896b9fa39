/*
 * Builds one display operator per comparison at construction, each captioned from the given labels
 * or from the enum description, and then hands out subsets of these shared instances. Which subset
 * is returned depends on the column's data type and on the listing method called. Every list is
 * new, but the operator objects in it are the same ones each time, so a change to one's Text shows
 * in all lists.
 */
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Data.Filters;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Common.Filters.Lists
{
    public class DisplayFilterOperatorList
    {
        /// <summary>
        /// One cached operator per comparison, set by Initialize and reused by every list returned.
        /// </summary>
        private IDisplayFilterOperator displayEquals;
        private IDisplayFilterOperator displayNotEqualTo;
        private IDisplayFilterOperator displayContains;
        private IDisplayFilterOperator displayLessThan;
        private IDisplayFilterOperator displayLessThanOrEqualTo;
        private IDisplayFilterOperator displayGreaterThan;
        private IDisplayFilterOperator displayGreaterThanOrEqualTo;

        /// <summary>
        /// Runs from each constructor before any list is requested; label must not be null.
        /// </summary>
        private void Initialize(DisplayFilterOperatorLabels label)
        {
            displayEquals = new DisplayFilterOperator(FilterOperators.Equals, label.EqualsText);
            displayNotEqualTo = new DisplayFilterOperator(FilterOperators.NotEqualTo, label.NotEqualToText);
            displayContains = new DisplayFilterOperator(FilterOperators.Contains, label.ContainsText);
            displayLessThan = new DisplayFilterOperator(FilterOperators.LessThan, label.LessThanText);
            displayLessThanOrEqualTo = new DisplayFilterOperator(FilterOperators.LessThanOrEqualTo, label.LessThanOrEqualToText);
            displayGreaterThan = new DisplayFilterOperator(FilterOperators.GreaterThan, label.GreaterThanText);
            displayGreaterThanOrEqualTo = new DisplayFilterOperator(FilterOperators.GreaterThanOrEqualTo, label.GreaterThanOrEqualToText);
        }

        public DisplayFilterOperatorList()
        {
            // Empty labels mean every caption comes from the enum description.
            DisplayFilterOperatorLabels label = new DisplayFilterOperatorLabels();
            Initialize(label);
        }

        public DisplayFilterOperatorList(DisplayFilterOperatorLabels label)
        {
            Initialize(label);
        }

        /// <summary>
        /// Builds a fresh list on each call, so callers may reorder or trim it without affecting
        /// later calls.
        /// </summary>
        private List<IDisplayFilterOperator> ListInternal()
        {
            List<IDisplayFilterOperator> lista = new List<IDisplayFilterOperator>()
            {
                displayEquals,
                displayNotEqualTo,
                displayContains,
                displayLessThan,
                displayLessThanOrEqualTo,
                displayGreaterThan,
                displayGreaterThanOrEqualTo
            };

            return lista;
        }

        public IDisplayFilterOperator GetByOperator(FilterOperators filterOperator)
        {
            // Linear search over the seven operators; returns null for an operator not among them.
            return ListInternal().Where(r => r.Operator == filterOperator).FirstOrDefault();
        }

        public List<IDisplayFilterOperator> List()
        {
            return ListInternal();
        }

        /// <summary>
        /// Equals and NotEqualTo always lead; strings add Contains and every other type adds the
        /// four ordering comparisons, so a date column gets six entries and a string column three.
        /// </summary>
        public List<IDisplayFilterOperator> List(ColumnDataTypes type)
        {
            List<IDisplayFilterOperator> list = new List<IDisplayFilterOperator>()
            {
                displayEquals,
                displayNotEqualTo,
            };

            // Se for VARCHAR considera operador "CONTEM"
            if (type == ColumnDataTypes.String)
            {
                list.Add(displayContains);
            }
            // Caso contrário considera comparrativos aritméticos "MAIOR QUE", "MENOR QUE", ...
            else
            {
                list.Add(displayLessThan);
                list.Add(displayLessThanOrEqualTo);
                list.Add(displayGreaterThan);
                list.Add(displayGreaterThanOrEqualTo);
            }

            return list;
        }

        public List<IDisplayFilterOperator> ListForDelivery(ColumnDataTypes type, bool onlyEquaAndNotEqual = false)
        {
            List<IDisplayFilterOperator> list = new List<IDisplayFilterOperator>();
            
            // The flag overrides the data type and gives only Equals and NotEqualTo.
            if (onlyEquaAndNotEqual)
            {
                list.Add(displayEquals);
                list.Add(displayNotEqualTo);
            }
            else if (type == ColumnDataTypes.String)
            {
                // Strings get Contains first, then Equals, with no NotEqualTo.
                list.Add(displayContains);
                list.Add(displayEquals);
            }
            else
            {
                // Other types get equality plus only the inclusive bounds, >= before <=; strict <
                // and > are not offered.
                list.Add(displayEquals);
                list.Add(displayNotEqualTo);
                list.Add(displayGreaterThanOrEqualTo);
                list.Add(displayLessThanOrEqualTo);
            }

            return list;
        }
    }
}
