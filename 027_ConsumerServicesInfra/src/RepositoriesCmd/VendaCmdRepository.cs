/*
 * Reads and clears order data. The select methods build a CommandQuery from PedidoQuery or
 * ItemPedidoQuery with no arguments. They pass it with the caller's ISelectParam to the
 * three-argument ExecutarSelectInterno overload, so what each select returns depends on how the
 * base applies selParam. The three RemoverJson methods instead build a Firebird SqlExecData for
 * one codPedido and run it through ExecutarUpdateInterno, returning its nullable int unchanged.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Consumer.Abstractions.Data.Sql;
using Consumer.Abstractions.Data.V2;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
using Consumer.Services.Infra.RepositoriesCmd.Queries;
using CALVONO.Common.Data.Command;
using CALVONO.Common.Data.Command.Sql;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;

namespace Consumer.Services.Infra.RepositoriesCmd
{
	public class VendaCmdRepository : CmdRepositoryModel, IVendaCmdRepository
	{
		public VendaCmdRepository(IDbConnection connection) : base(connection) { }


		/// <summary>
		/// The mapped sequence is returned as produced. Callers receive every row the base yields
		/// for selParam.
		/// </summary>
		public IEnumerable<PedidoInfo> SelecionarPedido(ISelectParam selParam)
		{
			CommandQuery sqlCmd = PedidoQuery.CreateSelecaoPedido();

			return ExecutarSelectInterno(selParam, sqlCmd, PedidoMap.MapToPedidoInfo);
		}

		public IEnumerable<PedidoDeliveryInfo> SelecionarPedidoDelivery(ISelectParam selParam)
		{
			CommandQuery sqlCmd = PedidoQuery.CreateSelecaoPedidoDelivery();

			return ExecutarSelectInterno(selParam, sqlCmd, PedidoMap.MapToPedidoDeliveryInfo);
		}

		public IEnumerable<PedidoJsonInfo> SelecionarPedidosRemoverJson(ISelectParam selParam)
		{
			CommandQuery sqlCmd = PedidoQuery.CreateSelecaoPedidoRemoverJson();

			return ExecutarSelectInterno(selParam, sqlCmd, PedidoMap.MapToPedidoJsonInfo);
		}
		
		/// <summary>
		/// This is the only select here that reduces to one row. It keeps the first mapped item, or
		/// the type's default when none comes back.
		/// </summary>
		public ItemPedidoValidacaoPromocao SelecionarItemPedidoValidacao(ISelectParam selParam)
		{
			CommandQuery sqlCmd = ItemPedidoQuery.CreateSelecaoItemPedidoValidacaoPromocao();

			return ExecutarSelectInterno(selParam, sqlCmd, ItemPedidoMap.MapToItemPedidoValidacaoPromocao).FirstOrDefault();
		}

		/// <summary>
		/// The three RemoverJson methods differ only in which PedidoQuery builder supplies the
		/// command. Each takes the order code and nothing else.
		/// </summary>
		public int? RemoverJsonPedidoOrderIntegration(int codPedido)
		{
			SqlExecData<FirebirdSql.Data.FirebirdClient.FbParameter> sqlCmd = PedidoQuery.ObterLimpezaJsonOrderIntegration(codPedido);

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? RemoverJsonPedidoMeldaNia(int codPedido)
		{
			SqlExecData<FirebirdSql.Data.FirebirdClient.FbParameter> sqlCmd = PedidoQuery.ObterLimpezaJsonMeldaNia(codPedido);

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? RemoverJsonPedidoIFood(int codPedido)
		{
			SqlExecData<FirebirdSql.Data.FirebirdClient.FbParameter> sqlCmd = PedidoQuery.ObterLimpezaJsonIFood(codPedido);

			return ExecutarUpdateInterno(sqlCmd);
		}


		/// <summary>
		/// The three code selects share MapToPedidoCodigo, so every row becomes one int. They
		/// differ only in the CommandQuery builder.
		/// </summary>
		public IEnumerable<int> SelecionarPedidoCodigo(ISelectParam selParam)
		{
			CommandQuery sqlCmd = PedidoQuery.CreateSelecaoPedidoCodigo();

			return ExecutarSelectInterno(selParam, sqlCmd, PedidoMap.MapToPedidoCodigo);
		}

		public IEnumerable<int> SelecionarPedidoCodigoPrimeiro(ISelectParam selParam)
		{
			CommandQuery sqlCmd = PedidoQuery.CreateSelecaoPedidoCodigoPrimeiro();

			return ExecutarSelectInterno(selParam, sqlCmd, PedidoMap.MapToPedidoCodigo);
		}

		/// <summary>
		/// This uses the same order-code mapper as the two selects above, even though the query
		/// comes from CreateSelecaoItensPedido.
		/// </summary>
		public IEnumerable<int> SelecionarItensLancados(ISelectParam selParam)
		{
			CommandQuery sqlCmd = PedidoQuery.CreateSelecaoItensPedido();

			return ExecutarSelectInterno(selParam, sqlCmd, PedidoMap.MapToPedidoCodigo);
		}
	}
}
