/*
 * Payment, cash register and cashback operations for a sale order all follow one pattern: create a
 * unit of work, build the needed services from Factory on that unit, do the work, and disconnect
 * in finally. Methods that write, such as adding or deleting a payment or using or reversing
 * cashback, start a transaction. They commit it in finally only when the response is non-null and
 * successful, and roll back otherwise. Read-only queries skip the transaction and map any
 * exception to a failed response of their own type. Cashback changes go through the fidelity
 * service first and then into the order's discount and totals, in that order.
 */
using System;
using System.Linq;
using Consumer.Abstractions.Data.V2;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.Common.Misc.Sequences;
using Consumer.ServiceAbstractions.RepositoriesCmd.PedidoItem;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.ServiceAbstractions.Services.Geral.LogGeralModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Promocoes.FidelidadeModels;
using Consumer.CommonObjects.Logging;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService
    {
        /// <inheritdoc />
        public SingleResponse<int?> VerificarCaixaAberto(int codUsuario)
        {
            SingleResponse<int?> response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                // The caixa service's response is returned unchanged; its Model is a nullable int,
                // so whatever that service reports for a user with no open caixa is passed
                // through.
                response = Factory.CriarCaixaService(options)
                    .PesquisarCaixaAberto(codUsuario);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<int?>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return response;
        }
        /// <inheritdoc />
        public SingleResponse<int?> VerificarCaixaAberto(string login)
        {
            SingleResponse<int?> response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                // Only an active user whose login matches exactly qualifies, so an inactive user
                // is handled the same way as a missing one.
                EFFilterParam<USUARIOS> filtrosUsuario = new EFFilterParam<USUARIOS> {
                    Filter = r => r.LOGIN == login && r.ATIVO == OpcoesSN.Sim,
                };

                var usuario = options.Unit.Usuario.FindFirst(filtrosUsuario);
                // When there is no match, DBKeyNotFoundException is thrown. The generic catch logs
                // it and turns it into a failed response, so a bad login never reaches the caixa
                // lookup.
                if (usuario is null)
                    throw new DBKeyNotFoundException(login);

                // The user's CODIGO feeds the same lookup that the integer overload uses.
                response = Factory.CriarCaixaService(options)
                    .PesquisarCaixaAberto(usuario.CODIGO);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<int?>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return response;
        }

        /// <inheritdoc />
        public SingleResponse<PagamentoDto> AdicionarPagamento(PagamentoDto dto)
        {
            SingleResponse<PagamentoDto> response = null;
            IUnitOptions options = null;
            string transactionId = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var pagamentoService = Factory.CriarPagamentoService(options);
                // Salvar runs inside this transaction. Its response is not thrown, so an
                // unsuccessful result reaches finally as is and causes a rollback.
                transactionId = options.Unit.StartTransaction();
                response = pagamentoService.Salvar(dto);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                // The failed response carried by the exception is converted to the method's
                // declared return type.
                response = ex.Response.ToSingleResponse<PagamentoDto>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<PagamentoDto>(ex);
            }
            finally
            {
                if (transactionId is not null)
                {
                    // This test is false for both a null response and a failed one, so either case
                    // rolls back.
                    if (response?.Success == true)
                        options.Unit.CommitTransaction(transactionId);
                    else
                        options.Unit.RollbackTransaction(transactionId);
                }
                options?.Disconnect();
            }

            return response;
        }

        /// <inheritdoc />
        public IExecutionResponse ProcessarPosPagamento(int codPedido)
        {
            IExecutionResponse response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var pedidoService = Factory.CriarComumPedidoService(options);
                // No transaction is opened here. If GerenciarFilaEnvio reports failure, the
                // exception from ThrowWhenFalse is caught below and replaced by a new failed
                // response built from it.
                pedidoService.GerenciarFilaEnvio(codPedido).ThrowWhenFalse();
                response = new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return response;
        }

        /// <inheritdoc />
        public IExecutionResponse ExcluirPagamento(int codPagamento, ExclusaoPagamentoParam param)
        {
            IExecutionResponse response = null;
            IUnitOptions options = null;
            string transactionId = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var itemService = Factory.CriarItemPedidoService(options);
                var pagamentoService = Factory.CriarPagamentoService(options);

                // The payment exclusion and the RemoverPagamento call on the order items share one
                // transaction, so they are committed together or not at all.
                transactionId = options.Unit.StartTransaction();

                // The payment is excluded first and is then removed from the items. If either step
                // fails, the finally block rolls back both.
                pagamentoService.Excluir(codPagamento, param).ThrowWhenFalse();
                itemService.RemoverPagamento(codPagamento).ThrowWhenFalse();
                response = new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                // The error response is built as a SingleResponse<PagamentoDto> and returned
                // through the IExecutionResponse signature.
                response = ex.Response.ToSingleResponse<PagamentoDto>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<PagamentoDto>(ex);
            }
            finally
            {
                if (transactionId is not null)
                {
                    if (response is not null && response.Success)
                        options.Unit.CommitTransaction(transactionId);
                    else
                        options.Unit.RollbackTransaction(transactionId);
                }
                options?.Disconnect();
            }

            return response;
        }

        /// <inheritdoc />
        public ListResponse<PagamentoDto> ListarPagamentos(int codPedido, bool apenasAtivos)
        {
            ListResponse<PagamentoDto> response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                // apenasAtivos is passed through unchanged, so the payment service decides how
                // active payments are filtered.
                response = Factory.CriarPagamentoService(options).ListarPedido(codPedido, apenasAtivos);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ListResponse<PagamentoDto>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return response;
        }

        /// <inheritdoc />
        public SingleResponse<bool> VerificarPagamento(int codPedido)
        {
            SingleResponse<bool> response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                var pagamentoService = Factory.CriarPagamentoService(options);
                // Only active payment codes are looked up here, whatever the caller wants.
                var codigosResponse = pagamentoService.SelecionarCodigosPedido(codPedido, apenasAtivos: true);

                // A failed lookup is returned after conversion to bool; this early return still
                // runs finally, so the unit is disconnected.
                if (!codigosResponse.Success)
                {
                    response = codigosResponse.ToSingleResponse<bool>();
                    return response;
                }

                bool contemPagamento = false;

                // Any code at all means a payment exists. For example, codes 12 and 15 give true,
                // while an empty sequence gives false.
                if (codigosResponse.Model.Count() > 0)
                    contemPagamento = true;

                response = new SingleResponse<bool>(contemPagamento);
            }
            catch (System.Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<bool>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return response;
        }

        /// <inheritdoc />
        public SingleResponse<bool> VerificarPagamentoItem(int codPedidoItem)
        {
            SingleResponse<bool> response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var itemService = Factory.CriarItemPedidoService(options);
                // The check for a single order item is delegated to the item service, and its
                // answer is returned unchanged.
                response = itemService.VerificarItemComPagamento(codPedidoItem);
            }
            catch (System.Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<bool>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return response;
        }

        /// <inheritdoc />
        public IExecutionResponse UtilizarCashback(int codPedido, UtilizacaoCashbackParam param)
        {
            IExecutionResponse response = null;
            IUnitOptions options = null;
            string transactionId = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var pedidoService = Factory.CriarPedidoService(options);
                var fidelidadeService = Factory.CriarFidelidadeService(options);

                transactionId = options.Unit.StartTransaction();

                // The fidelity service consumes the cashback entries in param.Lista. Its Model is
                // the value that then becomes the order discount.
                var descontoResponse = fidelidadeService.UtilizarCashback(codPedido, param.Lista);
                descontoResponse.ThrowWhenFalse();

                ModificacaoDescontoParam modificacaoDescontoParam =
                    new ModificacaoDescontoParam {
                        Opcao = OpcoesDesconto.Aplicar,
                        Valor = descontoResponse.Model
                    };

                // The value is applied as a discount first, and only then are the order totals
                // recalculated, so AtualizarValores sees the new discount. A failure in either
                // step also rolls back the cashback use.
                pedidoService.ModificarDesconto(codPedido, modificacaoDescontoParam).ThrowWhenFalse();
                pedidoService.AtualizarValores(codPedido).ThrowWhenFalse();

                response = new ExecutionResponse();
            }
            catch (Exception ex)
            {
                // Every exception here, including a ResponseException raised by ThrowWhenFalse, is
                // wrapped into a failed response without a Logger call.
                response = new ExecutionResponse(ex);
            }
            finally
            {
                if (transactionId is not null)
                {
                    if (response is not null && response.Success)
                        options.Unit.CommitTransaction(transactionId);
                    else
                        options.Unit.RollbackTransaction(transactionId);
                }
                options?.Disconnect();
            }

            return response;
        }

        /// <inheritdoc />
        public IExecutionResponse EstornarCashback(int codPedido, EstornoExtratoParam param)
        {
            IExecutionResponse response = null;
            IUnitOptions options = null;
            string transactionId = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var pedidoService = Factory.CriarPedidoService(options);
                var fidelidadeService = Factory.CriarFidelidadeService(options);

                transactionId = options.Unit.StartTransaction();

                // This mirrors UtilizarCashback. The fidelity service reverses the cashback and
                // returns a value, which is removed from the order discount before the totals are
                // recalculated.
                var estornoResponse = fidelidadeService.EstornarCashback(codPedido, param);
                estornoResponse.ThrowWhenFalse();

                ModificacaoDescontoParam modificacaoDescontoParam =
                    new ModificacaoDescontoParam {
                        Opcao = OpcoesDesconto.Remover,
                        Valor = estornoResponse.Model
                    };

                pedidoService.ModificarDesconto(codPedido, modificacaoDescontoParam).ThrowWhenFalse();
                pedidoService.AtualizarValores(codPedido).ThrowWhenFalse();

                response = new ExecutionResponse();
            }
            catch (Exception ex)
            {
                response = new ExecutionResponse(ex);
            }
            finally
            {
                if (transactionId is not null)
                {
                    if (response is not null && response.Success)
                        options.Unit.CommitTransaction(transactionId);
                    else
                        options.Unit.RollbackTransaction(transactionId);
                }
                options?.Disconnect();
            }

            return response;
        }

        /// <inheritdoc />
        public SingleResponse<ResumoCashbackPedido> RetornarUsoCashbackPedido(int codPedido)
        {
            SingleResponse<ResumoCashbackPedido> response;
            SingleResponse<decimal> saldoAtualResponse;
            ResumoCashbackPedido resumo = new ResumoCashbackPedido();

            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                var fidelidadeService = Factory.CriarFidelidadeService(options);

                // The order is read only for its client contact code, which the balance lookup
                // needs.
                var pedido = options.Unit.Pedido.Find(codPedido, new EFSelectOptions<PEDIDOS>(false));

                // An order with no client cannot be matched to a cashback balance, so a rule error
                // is thrown and handled by its own catch below.
                if (!pedido.CODIGOCONTATOCLIENTE.HasValue)
                    throw new RuleValidationException("Pedido não possui cliente atribuído");

                saldoAtualResponse = fidelidadeService.RetornarSaldoCashback(pedido.CODIGOCONTATOCLIENTE.Value);
                saldoAtualResponse.ThrowWhenFalse();
                resumo.SaldoAtual = saldoAtualResponse.Model;

                // The same response variable is reused for the second query; the first Model has
                // already been copied into resumo.
                saldoAtualResponse = fidelidadeService.RetornarUsoCashbackPedido(codPedido);
                saldoAtualResponse.ThrowWhenFalse();
                resumo.UsadoNoPedido = saldoAtualResponse.Model;

                // For example, a client balance of 40.00 and 10.00 used on this order give
                // SaldoAtual 40.00 and UsadoNoPedido 10.00.
                response = new(resumo);
            }
            catch (RuleValidationException)
            {
                // An order without a client yields a response from the parameterless constructor
                // instead of one carrying the exception, and nothing is logged.
                response = new();
            }
            catch (Exception ex)
            {
                response = new SingleResponse<ResumoCashbackPedido>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return response;
        }

        /// <inheritdoc />
        public SingleResponse<bool> VerificarPagamentoItemCaixaFechado(int codPedidoItem)
        {
            SingleResponse<bool> response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var itemService = Factory.CriarItemPedidoService(options);
                // This works like VerificarPagamentoItem, but it asks the item service about
                // payments tied to a closed caixa.
                response = itemService.VerificarItemComPagamentoCaixaFechado(codPedidoItem);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<bool>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return response;
        }
    }
}
