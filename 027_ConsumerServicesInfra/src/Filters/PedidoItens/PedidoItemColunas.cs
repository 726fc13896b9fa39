/*
 * Describes the three order-item columns (Codigo, CodigoPedido and DataDelete in table
 * ItensPedido) as filter columns with their data types. PedidoItemExpressao turns filters on these
 * columns into LINQ predicates.
 */
using Consumer.Abstractions.Data;
using Consumer.Common.Filters;

namespace Consumer.Services.Infra.Filters.PedidoItens
{
    public class PedidoItemColunas
    {
        /// <summary>
        /// Each getter builds a new FilterColumn on every access, so callers never share one
        /// instance.
        /// </summary>
        public static ITableColumn Codigo
        {
            get
            {
                return new FilterColumn("ItensPedido", "Codigo", ColumnDataTypes.Int);
            }
        }

        public static ITableColumn CodigoPedido
        {
            get
            {
                return new FilterColumn("ItensPedido", "CodigoPedido", ColumnDataTypes.Int);
            }
        }

        /// <summary>
        /// The property name differs from the stored column name, DataDelete, which maps to the
        /// entity's DATADELETE property.
        /// </summary>
        public static ITableColumn ExcluidoEm
        {
            get
            {
                return new FilterColumn("ItensPedido", "DataDelete", ColumnDataTypes.DateTime);
            }
        }
    }
}
