/*
 * Works on PEDIDOS records linked to a CODIGOCONTATOFIADO contact, plus a headcount change.
 * ListarFiado lists such records that are not deleted and have no PAGAMENTOS row yet.
 * RegistrarPagamentoFiado closes a record if it is still open and adds a PAGAMENTOS row, which
 * takes the record off that list. SelecionarFiado returns the contact's NOME for one record.
 * AlterarQuantidadePessoas rewrites QUANTIDADEPESSOAS on a record from
 * SelecionarValidacaoInternal. Errors are logged through the optional Logger and returned as
 * failed responses.
 */
using Consumer.ServiceAbstractions.Services.Pedidos;
using System;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects.Responses;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.Utils.Extensions.Logging;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.Common.Db;
using System.Linq;
using Consumer.Resources.Services;
using Consumer.Utils.Extensions.Responses;

namespace Consumer.Services.V20.Pedidos
{
	public partial class PedidoService : ServiceUnit, IPedidoService
	{
		public IExecutionResponse AlterarQuantidadePessoas(int codPedido, int qtd)
		{
			try
			{
				// qtd is stored as given, with no range check in this method, and the change is
				// persisted with Modify.
				PEDIDOS entity = SelecionarValidacaoInternal(codPedido);
				entity.QUANTIDADEPESSOAS = qtd;

				Options.Unit.Pedido.Modify(entity);

				return new ExecutionResponse();
			}
			catch (ResponseException ex)
			{
				// A ResponseException logs its response rather than the exception, and that
				// response is returned unchanged.
				Logger?.WriteResponse(ex.Response);
				return ex.Response;
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
				return new ExecutionResponse(ex);
			}
		}
		public ListResponse<PedidoFiadoModel> ListarFiado()
		{
			try
			{
				// Unpaid here means no PAGAMENTOS rows at all, so a single partial payment is
				// enough to drop the record from this list.
				var param = new EFSelectParam<PEDIDOS>()
				{
					Filter = r => r.CODIGOCONTATOFIADO != null && r.DATADELETE == null && !r.PAGAMENTOS.Any()
				};

				param.Order = r => r.OrderBy(s => s.DATAFECHAMENTO);

				// The ?. operators cannot appear in an expression tree, so this projection runs on
				// loaded objects. A null CONTATOSFIADO yields empty strings for Nome, the phone
				// fields and Endereco.
				var data = Options.Unit.Pedido.Select(param)
												.Select(p => new PedidoFiadoModel
												{
													Codigo = p.CODIGO,
													DataAbertura = p.DATAABERTURA,
													DataFechamento = p.DATAFECHAMENTO,
													Numero = p.NUMERO,
													TotalServico = p.TOTALSERVICO,
													TotalDesconto = p.TOTALDESCONTO,
													ValorTotalItens = p.VALORTOTALITENS,
													ValorEntrega = p.VALORENTREGA,
													CodigoContatoFiado = p.CODIGOCONTATOFIADO,
													Nome = p.CONTATOSFIADO?.NOME ?? string.Empty,
													FonePrincipal = p.CONTATOSFIADO?.FONEPRINCIPAL ?? string.Empty,
													FoneCelular = p.CONTATOSFIADO?.FONECELULAR ?? string.Empty,
													Endereco = p.CONTATOSFIADO?.ENDERECO ?? string.Empty,
												})
												.ToList();

				return new ListResponse<PedidoFiadoModel>(data);
			}
			catch (Exception ex)
			{
				// This method has only the general catch, so a ResponseException is wrapped as a
				// plain exception rather than converted to its own response.
				Logger?.WriteException(ex);
				return new ListResponse<PedidoFiadoModel>(ex);
			}
		}
		public IExecutionResponse RegistrarPagamentoFiado(PagamentoFiadoParam param)
		{
			try
			{
				PEDIDOS pedido = Options.Unit.Pedido.Find(param.CodigoPedido);
				if (pedido == null) throw new DBKeyNotFoundException(param.CodigoPedido.ToString());

				// An open record is closed at the server time, with totals taken from param and
				// the discount forced to 0. A record that is already closed keeps its stored
				// totals and close date.
				if (pedido.DATAFECHAMENTO == null)
				{
					pedido.DATAFECHAMENTO = Options.Unit.Db.ObterDataHoraServidor();

					pedido.TOTALSERVICO = param.TotalServico;
					pedido.VALORTOTALITENS = param.ValorTotalItens;
					pedido.TOTALDESCONTO = 0;

					Options.Unit.Pedido.Modify(pedido);
				}

				// The payment row is added in both cases. Its time comes from a second server-time
				// call, which may differ slightly from the close time set above.
				PAGAMENTOS pagamento = new PAGAMENTOS
				{
					CODIGOPEDIDO = param.CodigoPedido,
					CODIGOFORMAPAGAMENTO = param.CodigoFormaPagamento,
					VALOR = param.Valor,
					DATAPAGAMENTO = Options.Unit.Db.ObterDataHoraServidor(),
					CODIGOCAIXA = param.CodigoCaixa,
					CODIGOCATEGORIACONTAS = 1
				};

				Options.Unit.Pagamento.Add(pagamento);

				return new ExecutionResponse();
			}
			catch (ResponseException ex)
			{
				Logger?.WriteResponse(ex.Response);
				return ex.Response;
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
				return new ExecutionResponse(ex);
			}
		}
		public SingleResponse<string> SelecionarFiado(int codPedido)
		{
			try
			{
				EFSelectOptions<PEDIDOS> options = new EFSelectOptions<PEDIDOS>(false);
				// CONTATOSFIADO is requested as an include so NOME can be read from the returned
				// record. A record without a contact returns an empty string.
				options.Includes.Add(r => r.CONTATOSFIADO);

				PEDIDOS entity = Options.Unit.Pedido.Find(codPedido, options);
				if (entity == null) throw new DBKeyNotFoundException(codPedido);

				string nome = entity.CONTATOSFIADO?.NOME ?? string.Empty;

				return new SingleResponse<string>(nome);
			}
			catch (ResponseException ex)
			{
				Logger?.WriteResponse(ex.Response);
				return ex.Response.ToSingleResponse<string>();
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
				return new SingleResponse<string>(ex);
			}
		}
	}
}
