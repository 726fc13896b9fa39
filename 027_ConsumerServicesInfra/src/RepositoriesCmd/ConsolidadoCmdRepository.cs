/*
 * Reads per-client order figures. Each method builds an ISqlCmd from ConsolidadoQuery with the
 * caller's arguments and passes it, with a ConsolidadoMap row mapper, to the base
 * ExecutarSelectInterno. The sequence is returned exactly as the base produces it, with no
 * reduction to one row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Consumer.Abstractions.Data.Sql;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.ServiceAbstractions.RepositoriesCmd.ConsolidadoCmd;
using Consumer.Services.Infra.RepositoriesCmd.Queries;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;

namespace Consumer.Services.Infra.RepositoriesCmd
{
	public class ConsolidadoCmdRepository : CmdRepositoryModel, IConsolidadoCmdRepository
	{
		public ConsolidadoCmdRepository(IDbConnection connection) : base(connection) { }


		public IEnumerable<InfoPedidoGeral> SelecionarInfoGeralPedido(int codCliente)
		{
			ISqlCmd sqlCmd = ConsolidadoQuery.CreateSelecaoInfoGeralPedido(codCliente);

			return ExecutarSelectInterno(sqlCmd, ConsolidadoMap.MapToInfoGeralPedido);
		}

		/// <summary>
		/// This follows the same flow as SelecionarInfoGeralPedido, but inicioEm is also passed to
		/// the query builder, so the rows depend on that date as well as on codCliente.
		/// </summary>
		public IEnumerable<InfoPedidoConsolidado> SelecionarConsolidadoPedido(int codCliente, DateTime inicioEm)
		{
			ISqlCmd sqlCmd = ConsolidadoQuery.CreateSelecaoConsolidadoPedido(codCliente, inicioEm);

			return ExecutarSelectInterno(sqlCmd, ConsolidadoMap.MapToPedidoConsolidado);
		}
	}
}
