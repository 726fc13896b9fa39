/*
 * Turns one row of consolidated order figures into InfoPedidoGeral or InfoPedidoConsolidado. Each
 * column is tested against DBNull before it is converted, so a NULL leaves that property at the
 * value the new object was built with. Money columns go through Helper.ToDecimal and then
 * TruncarValor; counts and day averages go through Helper.ToInt32.
 */
using CALVONO.Common;
using CALVONO.Common.Extensions;
using Consumer.ServiceAbstractions.RepositoriesCmd.ConsolidadoCmd;
using ServiceAbstractions = Consumer.ServiceAbstractions;
using System;
using System.Data;

namespace Consumer.Services.Infra.RepositoriesCmd.Mapping
{
    public static class ConsolidadoMap
    {
        public static InfoPedidoGeral MapToInfoGeralPedido(IDataReader reader)
        {
            var retorno = new InfoPedidoGeral();
            // The DBNull checks decide the result for empty figures: a row whose three columns are
            // all NULL yields an object still holding its initial property values, and no DBNull
            // is ever passed to a conversion.
            if (reader["UltimoPedidoEm"] != DBNull.Value)
            {
                retorno.UltimaDataEm = Helper.ToDateTime(reader["UltimoPedidoEm"]);
            }
            if (reader["QtdPedidos"] != DBNull.Value)
            {
                retorno.Quantidade = Helper.ToInt32(reader["QtdPedidos"]);
            }
            if (reader["ValorTotal"] != DBNull.Value)
            {
                retorno.SomaValores = Helper.ToDecimal(reader["ValorTotal"]).TruncarValor();
            }

            return retorno;
        }

        public static InfoPedidoConsolidado MapToPedidoConsolidado(IDataReader reader)
        {
            var retorno = new InfoPedidoConsolidado();
            if (reader["QuantidadePedido"] != DBNull.Value)
            {
                retorno.QuantidadePedido = Helper.ToInt32(reader["QuantidadePedido"]);
            }
            if (reader["ValorTicketMedio"] != DBNull.Value)
            {
                retorno.ValorTicketMedio = Helper.ToDecimal(reader["ValorTicketMedio"]).TruncarValor();
            }
            if (reader["MediaDiasEntrePedido"] != DBNull.Value)
            {
                retorno.MediaDiasEntrePedido = Helper.ToInt32(reader["MediaDiasEntrePedido"]);
            }
            return retorno;
        }
    }

}
