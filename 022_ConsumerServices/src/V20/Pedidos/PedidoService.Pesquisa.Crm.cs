/*
 * Two read paths over PEDIDOS. PesquisarInfoCrm returns CODIGO and CODIGOCONTATOCLIENTE pairs for
 * non-deleted records, narrowed by the optional filters in PesquisaCrmParam. SelecionarNumero
 * fetches an InfoPedidoNumero for one key through the repository. Both log failures through the
 * optional Logger and return them inside the response.
 */
using Consumer.ServiceAbstractions.Services.Pedidos;
using System;
using System.Linq;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories.PedidoModels;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Responses;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.Utils.Extensions.Logging;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.CommonObjects.Logging;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.Resources.Services;

namespace Consumer.Services.V20.Pedidos
{
	public partial class PedidoService : ServiceUnit, IPedidoService
	{
		/// <summary>
		///     Pesquisa alguns dados dos pedidos para o CRM.
		/// </summary>
		public ListResponse<PedidoCrmModel> PesquisarInfoCrm(PesquisaCrmParam param)
		{
			try
			{
				EFSelectParam<PEDIDOS> selectParam = new EFSelectParam<PEDIDOS>
				{
					Filter = x => x.DATADELETE == null
				};

				if (param.Abertura != null)
				{
					// Filters are chained with And, so every supplied range must match. Both
					// bounds are inclusive, so a record opened exactly at Abertura.Termino is
					// kept.
					selectParam.Filter = selectParam.Filter.And(x => x.DATAABERTURA >= param.Abertura.Inicio && x.DATAABERTURA <= param.Abertura.Termino);
				}

				if (param.Fechamento != null)
				{
					// A null DATAFECHAMENTO never satisfies these comparisons, so supplying
					// Fechamento leaves out records that are still open.
					selectParam.Filter = selectParam.Filter.And(x => x.DATAFECHAMENTO >= param.Fechamento.Inicio && x.DATAFECHAMENTO <= param.Fechamento.Termino);
				}

				if (param.SomenteComClientes)
				{
					// When SomenteComClientes is false, records without a client contact are kept
					// and their CodigoCliente comes back null.
					selectParam.Filter = selectParam.Filter.And(x => x.CODIGOCONTATOCLIENTE != null);
				}

				var data = Options.Unit.Pedido.Select(selectParam)
										.Select(r => new PedidoCrmModel
										{
											CodigoPedido = r.CODIGO,
											CodigoCliente = r.CODIGOCONTATOCLIENTE
										})
										.ToList();

				// The pairs keep whatever order the repository returns, since no Order is set on
				// selectParam.
				return new ListResponse<PedidoCrmModel>(data);
			}
			catch (ResponseException ex)
			{
				Logger?.WriteResponse(ex.Response);
				return ex.Response.ToListResponse<PedidoCrmModel>();
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
				return new ListResponse<PedidoCrmModel>(ex);
			}
		}
		public SingleResponse<InfoPedidoNumero> SelecionarNumero(int codPedido)
		{
			try
			{
				InfoPedidoNumero entity = Options.Unit.Pedido.SelecionarNumero(codPedido);
				// A null result becomes DBKeyNotFoundException. The first catch turns it into a
				// failed response and logs only its message.
				if (entity == null) throw new Consumer.Common.Db.DBKeyNotFoundException(codPedido);

				return new SingleResponse<InfoPedidoNumero>(entity);
			}
			catch (Consumer.Common.Db.DBKeyNotFoundException ex)
			{
				Logger?.WriteError(ex.Message);
				return new SingleResponse<InfoPedidoNumero>(ex);
			}
			catch (ResponseException ex)
			{
				Logger?.WriteResponse(ex.Response);
				return ex.Response.ToSingleResponse<InfoPedidoNumero>();
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
				return new SingleResponse<InfoPedidoNumero>(ex);
			}
		}
	}
}
