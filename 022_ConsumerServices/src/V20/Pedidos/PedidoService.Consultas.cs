/*
 * Read-only queries over PEDIDOS records: one reports the state flags of a single record by key,
 * and two list records that are still open, either all of them by NUMERO or those with one
 * NUMEROMESA. Each method builds its filter, runs it through Options.Unit.Pedido and wraps the
 * result in a response object. Failures are logged through the optional Logger and returned inside
 * the response instead of being thrown, with a ResponseException turned back into its own
 * response.
 */
using Consumer.ServiceAbstractions.Services.Pedidos;
using System;
using System.Linq;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.Logging;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.Common.Db;
using Consumer.Resources.Services;
using Consumer.Services.V20.Pedidos.Mappers;

namespace Consumer.Services.V20.Pedidos
{
	public partial class PedidoService : ServiceUnit, IPedidoService
	{
		public SingleResponse<PedidoStatusOperacao> SelecionarStatusOperacao(int codPedido)
		{
			try
			{
				EFSelectOptions<PEDIDOS> options = new EFSelectOptions<PEDIDOS>(false);

				PEDIDOS entity = Options.Unit.Pedido.Find(codPedido, options);
				// A missing key becomes a validation error that carries the key in its message,
				// and the catches below turn it into a failed response.
				if (entity == null) throw new RuleValidationException(String.Format(PadraoRes.NaoLocalizado, codPedido));

				// Each flag reads one column: a set DATADELETE gives Excluido, a set
				// DATAFECHAMENTO gives Finalizado, and only the exact value "S" in CONTASOLICITADA
				// sets FechamentoSolicitado. For example, a record with DATADELETE set and
				// DATAFECHAMENTO null gives Excluido true and Finalizado false.
				PedidoStatusOperacao operacao = new PedidoStatusOperacao()
				{
					Excluido = entity.DATADELETE.HasValue,
					Finalizado = entity.DATAFECHAMENTO.HasValue,
					FechamentoSolicitado = entity.CONTASOLICITADA == "S"
				};

				return new SingleResponse<PedidoStatusOperacao>(operacao);
			}
			catch (ResponseException ex)
			{
				Logger?.WriteException(ex);
				// A ResponseException already holds a response, so it is converted to the typed
				// response and the caller sees its original outcome.
				return ex.Response.ToSingleResponse<PedidoStatusOperacao>();
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
				return new SingleResponse<PedidoStatusOperacao>(ex);
			}
		}
		public ListResponse<PedidoAbertoView> ListarAbertos()
		{
			try
			{
				// Open means no close date, no delete date and a positive NUMERO. The NUMERO > 0
				// test also drops null numbers, which keeps the NUMERO.Value read below from
				// failing.
				EFSelectParam<PEDIDOS> param = new EFSelectParam<PEDIDOS>()
				{
					Filter = p => p.DATAFECHAMENTO == null && p.DATADELETE == null && p.NUMERO > 0
				};

				var data = Options.Unit.Pedido.Select(param)
					.Select(s => new PedidoAbertoView()
					{
						Codigo = s.CODIGO,
						Numero = s.NUMERO.Value
					})
					.OrderBy(s => s.Numero)
					.ToList();

				return new ListResponse<PedidoAbertoView>(data);
			}
			catch (ResponseException ex)
			{
				Logger?.WriteException(ex);
				return ex.Response.ToListResponse<PedidoAbertoView>();
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
				return new ListResponse<PedidoAbertoView>(ex);
			}
		}
		public ListResponse<ComandaInfo> SelecionarComandas(short numeroMesa)
		{
			try
			{
				// This uses the same open-record rule as ListarAbertos, narrowed to one NUMEROMESA
				// and ordered by CODIGO before MapperPedido.MapToComandaInfo shapes each row.
				var param = new EFSelectParam<PEDIDOS>()
				{
					Filter = r => r.NUMEROMESA == numeroMesa && r.NUMERO > 0 && r.DATAFECHAMENTO == null && r.DATADELETE == null,
					Order = r => r.OrderBy(s => s.CODIGO)
				};

				var response = new ListResponse<ComandaInfo>(Options.Unit.Pedido.Select(param, MapperPedido.MapToComandaInfo));
				return response;
			}
			catch (ResponseException ex)
			{
				Logger?.WriteException(ex);
				return ex.Response.ToListResponse<ComandaInfo>();
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
				return new ListResponse<ComandaInfo>(ex);
			}
		}
	}
}
