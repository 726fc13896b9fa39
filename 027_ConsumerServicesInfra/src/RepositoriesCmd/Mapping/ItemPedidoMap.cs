/*
 * Builds an ItemPedidoValidacaoPromocao from one order-item row. The columns that may be empty,
 * which are the delete date, the promotion code and the promotion type, go through the OrNull
 * helpers, while ITEMPORKG is converted by Helper.ToBooleanSN.
 */
using CALVONO.Common;
using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
using System.Data;

namespace Consumer.Services.Infra.RepositoriesCmd.Mapping
{
    public static class ItemPedidoMap
    {
        public static ItemPedidoValidacaoPromocao MapToItemPedidoValidacaoPromocao(IDataReader reader)
        {
            var retorno = new ItemPedidoValidacaoPromocao()
            {
                Codigo = Helper.ToInt32(reader["CODIGO"]),
                CodigoProdutoDetalhe = Helper.ToInt32(reader["CODIGOPRODUTODETALHE"]),
                Quantidade = Helper.ToDecimal(reader["QUANTIDADE"]),
                DataExclusao = Helper.ToDateTimeOrNull(reader["DATADELETE"]),
                PorKilo = Helper.ToBooleanSN(reader["ITEMPORKG"]),
                CodigoPromocao = Helper.ToInt32OrNull(reader["CODIGOPROMOCAO"]),
                TipoPromocao = Helper.ToStringOrNull(reader["TIPO"])
            };

            return retorno;
        }
    }
}
