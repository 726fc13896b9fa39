/*
 * Reads single values and short lists about orders. Each method builds an ISqlCmd from
 * PedidoQuery, maps rows through PedidoMap via ExecutarSelectInterno, and most reduce the result
 * with FirstOrDefault. What an empty result becomes depends on the element type: null for strings
 * and objects, 0 for int, and null for int?.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Consumer.Abstractions.Data.Sql;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
using Consumer.Services.Infra.RepositoriesCmd.Queries;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;

namespace Consumer.Services.Infra.RepositoriesCmd
{
	public class PedidoCmdRepository : CmdRepositoryModel, IPedidoCmdRepository
	{
		public PedidoCmdRepository(IDbConnection connection) : base(connection) { }

		
		/// <summary>
		/// Null comes back both when the base select returns null and when it returns no rows.
		/// </summary>
		public string SelecionarTag(int codPedido)
		{
			ISqlCmd sqlCmd = PedidoQuery.CreateSelecaoTag(codPedido);

			IEnumerable<string> list = ExecutarSelectInterno(sqlCmd, PedidoMap.MapToPedidoTag);

			if (list == null)
			{
				return null;
			}

			return list.FirstOrDefault();
		}

		/// <summary>
		/// This shares PedidoMap.MapToPedidoTag with SelecionarTag, so each row is turned into a
		/// string by that same mapper.
		/// </summary>
		public string SelecionarContaSolicitada(int codPedido)
		{
			ISqlCmd sqlCmd = PedidoQuery.CreateSelecaoContaSolicitada(codPedido);

			IEnumerable<string> list = ExecutarSelectInterno(sqlCmd, PedidoMap.MapToPedidoTag);
			
			if (list == null)
			{
				return null;
			}

			return list.FirstOrDefault();
		}
		
		public PedidoFechamentoInfo SelecionarEstadoFechamento(int codPedido)
		{
			ISqlCmd sqlCmd = PedidoQuery.CreateSelecaoEstadoFechamento(codPedido);

			IEnumerable<PedidoFechamentoInfo> list = ExecutarSelectInterno(sqlCmd, PedidoMap.MapToPedidoFechamentoInfo);

			if (list == null)
			{
				return null;
			}

			return list.FirstOrDefault();
		}

		/// <summary>
		/// The element type is int, so an empty result yields 0 rather than null.
		/// </summary>
		public int SelecionarSenhaUnica()
		{
			ISqlCmd sqlCmd = PedidoQuery.CreateSelecaoSenhaUnica();

			return ExecutarSelectInterno(sqlCmd, PedidoMap.MapToSenhaUnica).FirstOrDefault();
		}

		
		/// <summary>
		/// Passes 1 as the row count to the same builder SelecionarProdutosMaisComprados uses. Null
		/// comes back both for no rows and for a row the mapper turned into null.
		/// </summary>
		public int? SelecionarProdutoMaisComprado(int codCliente, DateTime inicioEm)
		{
			ISqlCmd sqlCmd = PedidoQuery.CreateSelecaoMaisComprado(codCliente, inicioEm, 1);

			return ExecutarSelectInterno(sqlCmd, PedidoMap.MapToCodigoProdutoDetalhe).FirstOrDefault();
		}

		/// <summary>
		/// primeiros is forwarded as the row count. The mapped sequence is returned whole.
		/// </summary>
		public IEnumerable<int?> SelecionarProdutosMaisComprados(int codCliente, DateTime inicioEm, int primeiros)
		{
			ISqlCmd sqlCmd = PedidoQuery.CreateSelecaoMaisComprado(codCliente, inicioEm, primeiros);

			return ExecutarSelectInterno(sqlCmd, PedidoMap.MapToCodigoProdutoDetalhe);
		}
	}
}
