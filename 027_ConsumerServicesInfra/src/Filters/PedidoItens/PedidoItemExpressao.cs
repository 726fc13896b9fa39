/*
 * Converts one filter item into a LINQ expression predicate over ITENSPEDIDO, one method per
 * filterable column. Each method casts the item to its typed subclass, reads Value, and picks a
 * comparison from the item's Operator. The caller must choose the method that matches the column.
 * A filter whose runtime type does not match fails at the cast.
 */
using Consumer.Abstractions.Data.Filters;
using Consumer.Common.Filters.Values;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Linq.Expressions;

namespace Consumer.Services.Infra.Filters.PedidoItens
{
    public class PedidoItemExpressao
    {
        public Expression<Func<ITENSPEDIDO, bool>> CriarCodigo(IFilterItem filtro)
        {
            // Stays null for any operator outside the six handled cases, so callers must check for
            // null before composing or applying the result.
            Expression<Func<ITENSPEDIDO, bool>> expressao = null;

            // Throws InvalidCastException unless filtro is an Int32FilterItem. The value is read
            // once here and captured by each lambda below.
            var valor = ((Int32FilterItem)filtro).Value;

            // For example, an item with Value 10 and Operator SmallerOrEqual yields item =>
            // item.CODIGO <= 10.
            switch (filtro.Operator)
            {
                case FilterOperators.Equal:
                    expressao = item => item.CODIGO == valor;
                    break;
                case FilterOperators.NotEqual:
                    expressao = item => item.CODIGO != valor;
                    break;
                case FilterOperators.SmallerThan:
                    expressao = item => item.CODIGO < valor;
                    break;
                case FilterOperators.SmallerOrEqual:
                    expressao = item => item.CODIGO <= valor;
                    break;
                case FilterOperators.GreaterThan:
                    expressao = item => item.CODIGO > valor;
                    break;
                case FilterOperators.GreaterOrEqual:
                    expressao = item => item.CODIGO >= valor;
                    break;
            }
            return expressao;
        }

        public Expression<Func<ITENSPEDIDO, bool>> CriarCodigoPedido(IFilterItem filtro)
        {
            Expression<Func<ITENSPEDIDO, bool>> expressao = null;

            // Same contract as CriarCodigo. The filter must be an Int32FilterItem, and it compares
            // against CODIGOPEDIDO instead of CODIGO.
            var valor = ((Int32FilterItem)filtro).Value;

            switch (filtro.Operator)
            {
                case FilterOperators.Equal:
                    expressao = item => item.CODIGOPEDIDO == valor;
                    break;
                case FilterOperators.NotEqual:
                    expressao = item => item.CODIGOPEDIDO != valor;
                    break;
                case FilterOperators.SmallerThan:
                    expressao = item => item.CODIGOPEDIDO < valor;
                    break;
                case FilterOperators.SmallerOrEqual:
                    expressao = item => item.CODIGOPEDIDO <= valor;
                    break;
                case FilterOperators.GreaterThan:
                    expressao = item => item.CODIGOPEDIDO > valor;
                    break;
                case FilterOperators.GreaterOrEqual:
                    expressao = item => item.CODIGOPEDIDO >= valor;
                    break;
            }
            return expressao;
        }

        /// <summary>
        /// Builds predicates for the DATADELETE column, the one PedidoItemColunas.ExcluidoEm names.
        /// </summary>
        public Expression<Func<ITENSPEDIDO, bool>> CriarExcluidoEm(IFilterItem filtro)
        {
            Expression<Func<ITENSPEDIDO, bool>> expressao = null;

            // Throws InvalidCastException unless filtro is a DateTimeFilterItem, so a date filter
            // passed to an integer method, or the reverse, fails here.
            var valor = ((DateTimeFilterItem)filtro).Value;

            // Operators compare DATADELETE with the captured value. SmallerThan keeps rows deleted
            // strictly before it, and GreaterOrEqual keeps rows deleted at or after it.
            switch (filtro.Operator)
            {
                case FilterOperators.Equal:
                    expressao = item => item.DATADELETE == valor;
                    break;
                case FilterOperators.NotEqual:
                    expressao = item => item.DATADELETE != valor;
                    break;
                case FilterOperators.SmallerThan:
                    expressao = item => item.DATADELETE < valor;
                    break;
                case FilterOperators.SmallerOrEqual:
                    expressao = item => item.DATADELETE <= valor;
                    break;
                case FilterOperators.GreaterThan:
                    expressao = item => item.DATADELETE > valor;
                    break;
                case FilterOperators.GreaterOrEqual:
                    expressao = item => item.DATADELETE >= valor;
                    break;
            }
            return expressao;
        }
    }
}
