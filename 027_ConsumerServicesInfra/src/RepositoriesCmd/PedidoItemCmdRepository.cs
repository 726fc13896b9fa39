/*
 * Summarises the items of one order. Both methods build an ISqlCmd from PedidoItemQuery for the
 * given codPedido, map rows through PedidoItemMap, and keep only the first mapped value, or null
 * when the base select returns null.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Consumer.Abstractions.Data.Sql;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.ServiceAbstractions.RepositoriesCmd.PedidoItem;
using Consumer.Services.Infra.RepositoriesCmd.Queries;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;

namespace Consumer.Services.Infra.RepositoriesCmd
{
	public class PedidoItemCmdRepository : CmdRepositoryModel, IPedidoItemCmdRepository
	{
		public PedidoItemCmdRepository(IDbConnection connection) : base(connection) { }


		public ResumoItens SelecionarResumo(int codPedido)
		{
			ISqlCmd sqlCmd = PedidoItemQuery.CreateSelecaoResumoItens(codPedido);

			IEnumerable<ResumoItens> list = ExecutarSelectInterno(sqlCmd, PedidoItemMap.MapToResumoItens);

			if (list == null)
			{
				return null;
			}

			return list.FirstOrDefault();
		}

		/// <summary>
		/// The element type is decimal, so null comes back only when the select itself returns
		/// null. An empty result becomes 0m, so an order with no matching rows sums to 0 rather
		/// than null.
		/// </summary>
		public decimal? SomarItensPrincipais(int codPedido)
		{
			ISqlCmd sqlCmd = PedidoItemQuery.CreateSomarItensPrincipais(codPedido);

			IEnumerable<decimal> list = ExecutarSelectInterno(sqlCmd, PedidoItemMap.MapToSoma);

			if (list == null)
			{
				return null;
			}

			return list.FirstOrDefault();
		}
	}
}
