/*
 * Maps item-total rows. MapToResumoItens reads the QUANTIDADE count and the SOMATOTAL sum into
 * ResumoItens, while MapToSoma reads that same SOMATOTAL column alone for queries that need only
 * the decimal total.
 */
using CALVONO.Common;
using System.Data;
using Consumer.ServiceAbstractions.RepositoriesCmd.PedidoItem;

namespace Consumer.Services.Infra.RepositoriesCmd.Mapping
{
    public static class PedidoItemMap
    {
        public static ResumoItens MapToResumoItens(IDataReader reader)
        {
            var retorno = new ResumoItens();
            retorno.Quantidade = Helper.ToInt32(reader["QUANTIDADE"]);
            retorno.SomaValorTotal = Helper.ToDecimal(reader["SOMATOTAL"]);

            return retorno;
        }

        public static decimal MapToSoma(IDataReader reader)
        {
            return Helper.ToDecimal(reader["SOMATOTAL"]);
        }
    }
}
