/*
 * Pairs a column name with a value and a predicate expression over TExpression; the value is set
 * by the constructor and is visible only to this class and its subclasses.
 */
using System;
using System.Linq.Expressions;

namespace Consumer.Services.Infra.Filters
{
    public class ColumnExpression<TExpression, TValue> where TExpression : class
    {
        protected TValue Value { get; set; }

        public string ColumnName { get; set; }

        public Expression<Func<TExpression, bool>> Expression { get; set; }

        public ColumnExpression(string columnName, TValue value) 
        {
            ColumnName = columnName;
            Value = value;
        }
    }
}
