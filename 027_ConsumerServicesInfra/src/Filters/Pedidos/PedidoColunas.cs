/*
 * Defines the order columns that filters can target as static FilterColumn instances. Each
 * instance is built from a table label, a column name and a ColumnDataTypes value. The first group
 * points at the Pedidos label and the second at Delivery. The data type marks each column as
 * integer, date-time or text for the filter code.
 */
using Consumer.Abstractions.Data;
using Consumer.Common.Filters;

namespace Consumer.Services.Infra.Filters.Pedidos
{
    /// <summary>
    /// The filterable columns of an order, by table and column as the order queries name them
    /// (PEDIDOS and its DELIVERY row). Each column is one shared instance, because the services
    /// pick the expression for a filter by comparing its Column reference with these.
    /// </summary>
    public static class PedidoColunas
    {
        /// <summary>
        /// Table labels shared by every column in a group; changing one points the whole group at
        /// another table name.
        /// </summary>
        private const string Pedidos = "Pedidos";
        private const string Delivery = "Delivery";

        public static readonly ITableColumn Codigo = new FilterColumn(Pedidos, "Codigo", ColumnDataTypes.Int);
        public static readonly ITableColumn Numero = new FilterColumn(Pedidos, "Numero", ColumnDataTypes.Int);
        /// <summary>The order's password (SENHA), shown as its custom code.</summary>
        public static readonly ITableColumn CodigoPersonalizado = new FilterColumn(Pedidos, "Senha", ColumnDataTypes.Int);
        public static readonly ITableColumn CodigoColaborador = new FilterColumn(Pedidos, "CodigoColaborador", ColumnDataTypes.Int);
        /// <summary>
        /// Here the property names differ from the stored column names: AbertoEm is DataAbertura,
        /// FechadoEm is DataFechamento and ExcluidoEm is DataDelete.
        /// </summary>
        public static readonly ITableColumn AbertoEm = new FilterColumn(Pedidos, "DataAbertura", ColumnDataTypes.DateTime);
        public static readonly ITableColumn FechadoEm = new FilterColumn(Pedidos, "DataFechamento", ColumnDataTypes.DateTime);
        public static readonly ITableColumn ExcluidoEm = new FilterColumn(Pedidos, "DataDelete", ColumnDataTypes.DateTime);

        /// <summary>
        /// Status is typed as String, unlike the integer columns above, so its filter values are
        /// text.
        /// </summary>
        public static readonly ITableColumn Status = new FilterColumn(Delivery, "Status", ColumnDataTypes.String);
        /// <summary>
        /// NomeCliente, Logradouro and Bairro map to Nome, Endereco and Bairro under the Delivery
        /// label.
        /// </summary>
        public static readonly ITableColumn NomeCliente = new FilterColumn(Delivery, "Nome", ColumnDataTypes.String);
        public static readonly ITableColumn Logradouro = new FilterColumn(Delivery, "Endereco", ColumnDataTypes.String);
        public static readonly ITableColumn Bairro = new FilterColumn(Delivery, "Bairro", ColumnDataTypes.String);
        /// <summary>
        /// Delivery milestone timestamps, all DateTime. From here down, each property name equals
        /// its column name.
        /// </summary>
        public static readonly ITableColumn PreparoPrevistoEm = new FilterColumn(Delivery, "PreparoPrevistoEm", ColumnDataTypes.DateTime);
        public static readonly ITableColumn PreparoIniciadoEm = new FilterColumn(Delivery, "PreparoIniciadoEm", ColumnDataTypes.DateTime);
        public static readonly ITableColumn SaiuEntregaEm = new FilterColumn(Delivery, "SaiuEntregaEm", ColumnDataTypes.DateTime);
        public static readonly ITableColumn ProntoParaRetiradaEm = new FilterColumn(Delivery, "ProntoParaRetiradaEm", ColumnDataTypes.DateTime);
        public static readonly ITableColumn EntregaPrevistaEm = new FilterColumn(Delivery, "EntregaPrevistaEm", ColumnDataTypes.DateTime);
        public static readonly ITableColumn EntregueEm = new FilterColumn(Delivery, "EntregueEm", ColumnDataTypes.DateTime);
        public static readonly ITableColumn RetiradaPrevistaEm = new FilterColumn(Delivery, "RetiradaPrevistaEm", ColumnDataTypes.DateTime);
        public static readonly ITableColumn RetiradoEm = new FilterColumn(Delivery, "RetiradoEm", ColumnDataTypes.DateTime);
    }
}
