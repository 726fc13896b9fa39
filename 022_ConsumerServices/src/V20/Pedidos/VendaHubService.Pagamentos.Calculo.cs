/*
 * Computes how much of an order has been paid, decides whether the order can take another payment,
 * and reports a few payment traits. Each public method opens its own unit with UnitUtils.Create.
 * It works through services from Factory or through options.Unit, and disconnects the unit in
 * finally, so no unit outlives a call. The amount paid is the sum of the order's payment records
 * and current-account entries, computed by CalcularTotalPagoInternal on the caller's unit. Errors
 * are not thrown to callers: they are logged and returned as failed responses, and a
 * ResponseException passes its own response back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Pedidos
{
    partial class VendaHubService
    {
        /// <summary>
        /// Adds the order's payment sum to its current-account entry sum; for example, 80.00 in
        /// payments plus 20.00 in entries gives 100.00. It uses the unit it is given and leaves
        /// disconnecting to the caller. A failed sum response stops the method at ThrowWhenFalse,
        /// so the error reaches the calling method's catch blocks.
        /// </summary>
        private decimal CalcularTotalPagoInternal(IUnitOptions options, int codPedido)
        {
            var ps = Factory.CriarPagamentoService(options);
            var cs = Factory.CriarContaCorrenteService(options);

            var somaPagamentos = ps.SomarPagamentoPedido(codPedido);
            somaPagamentos.ThrowWhenFalse();

            var totalPagamentos = somaPagamentos.Model;

            var somaLancamentoCC = cs.SomarLancamentoPedido(codPedido);
            somaLancamentoCC.ThrowWhenFalse();

            var totalLancamentos = somaLancamentoCC.Model;

            return totalPagamentos + totalLancamentos;
        }

        /// <summary>
        /// Wraps CalcularTotalPagoInternal in its own unit, so any exception, including a failed
        /// sum, comes back as a failed response instead of propagating.
        /// </summary>
        public SingleResponse<decimal> CalcularTotalPago(int codPedido)
        {
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                return new SingleResponse<decimal>(CalcularTotalPagoInternal(options, codPedido));
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);

                return new SingleResponse<decimal>(exception);
            }
            finally
            {
                // Runs on success and on failure alike; options stays null if UnitUtils.Create
                // threw, which is why the call is null-checked.
                options?.Disconnect();
            }
        }

        /// <summary>
        /// Gives true only when the order has at least one payment and every listed payment has
        /// Online set. A null or empty list gives false, which the count check is needed for, since
        /// All returns true on an empty sequence.
        /// </summary>
        public SingleResponse<bool> VerificarPagamentoOnline(int codPedido)
        {
            var reponse = new SingleResponse<bool>
            {
                Success = false,
            };

            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                var pagSvc = Factory.CriarPagamentoService(options);
                var cCorrenteSvc = Factory.CriarContaCorrenteService(options);

                var pagamentos = pagSvc.ListarPedido(codPedido, true);
                pagamentos.ThrowWhenFalse();

                if (pagamentos.Model != null && pagamentos.Model.Count() > 0)
                {
                    reponse.Model = pagamentos.Model.All(x => x.Online);
                }
                else
                {
                    reponse.Model = false;
                }
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);

                return new SingleResponse<bool>(exception);
            }
            finally
            {
                options?.Disconnect();
            }

            return reponse;
        }
        public SingleResponse<string> ObterMetodoPagamentoOpenDelivery(int codPedido)
        {
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                // The repository result is used directly as a sequence, so there is no response to
                // check here.
                var pagamentos = options.Unit.Pagamento.ListarPedido(codPedido, true);
                
                string metodoPagamento = "OTHER";
                
                // Only the first payment that carries a form code decides the result, and later
                // payments are ignored. With no such payment, the method returns OTHER.
                var primeiroPagamento = pagamentos.FirstOrDefault(p => p.CODIGOFORMAPAGAMENTO.HasValue);
                
                if (primeiroPagamento != null && primeiroPagamento.CODIGOFORMAPAGAMENTO.HasValue)
                {
                    metodoPagamento = MapearFormaPagamentoOpenDelivery(primeiroPagamento.CODIGOFORMAPAGAMENTO.Value);
                }

                return new SingleResponse<string>(metodoPagamento);
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);

                return new SingleResponse<string>(exception);
            }
            finally
            {
                options?.Disconnect();
            }
        }
        
        /// <summary>
        /// Casts the stored code to FormasPagamento and maps six of its members to fixed labels.
        /// Any other code, including one the enum does not define, falls to the default and yields
        /// OTHER.
        /// </summary>
        private static string MapearFormaPagamentoOpenDelivery(int codigoFormaPagamento)
        {
            var formaPagamento = (FormasPagamento)codigoFormaPagamento;
            
            switch (formaPagamento)
            {
                case FormasPagamento.Dinheiro:
                    return "CASH";

                case FormasPagamento.CartaoCredito:
                    return "CREDIT";

                case FormasPagamento.CartaoDebito:
                    return "DEBIT";

                case FormasPagamento.ValeAlimentacao:
                    return "FOOD_VOUCHER";

                case FormasPagamento.ValeRefeicao:
                    return "MEAL_VOUCHER";
                    
                case FormasPagamento.PixPagtoInstantaneo:
                    return "PIX";
                    
                default:
                    return "OTHER";
            }
        }

        /// <summary>
        /// Builds a summary of the total, paid and remaining amounts after the order passes
        /// ValidarEdicao. The summary is attached in every non-exception outcome, but the response
        /// is a failure when nothing remains to pay.
        /// </summary>
        public SingleResponse<ResumoPagamentoInfo> ResumirPagamento(int codPedido)
        {
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                var advertencias = new List<string>();

                var pedidoSvc = Factory.CriarPedidoService(options);

                pedidoSvc.ValidarEdicao(codPedido, new ValidarEdicaoPedidoParam(false)).ThrowWhenFalse();

                var pedido = pedidoSvc.Selecionar(codPedido);
                pedido.ThrowWhenFalse();

                var total = pedido.Model.ValorTotal.GetValueOrDefault();

                var totalPago = CalcularTotalPagoInternal(options, codPedido);

                var falta = total - totalPago;

                SingleResponse<ResumoPagamentoInfo> resposta;
                // Example: a total of 50.00 with 60.00 paid gives falta -10.00, so an alert is
                // logged and the failed response still carries ValorRestantePagar -10.00.
                if (falta <= 0)
                {
                    if (falta < 0)
                    {
                        Logger?.WriteAlert($"Pedido {codPedido} com pagamento superior ao total: {total} x {totalPago}");
                    }

                    resposta = new SingleResponse<ResumoPagamentoInfo>(false, "O valor pago para o pedido já foi atingido.");
                }
                else
                {
                    resposta = new SingleResponse<ResumoPagamentoInfo>();
                }

                var info = new ResumoPagamentoInfo()
                {
                    QuantidadePessoas   = pedido.Model.QuantidadePessoas,
                    ValorTotal          = total,
                    ValorPago           = totalPago,
                    ValorRestantePagar  = falta,
                };

                resposta.Model = info;

                return resposta;
            }
            catch (ResponseException exception)
            {
                Logger?.WriteResponse(exception.Response);

                return exception.Response.ToSingleResponse<ResumoPagamentoInfo>();
            }
            catch (RuleValidationException exception)
            {
                Logger?.WriteError(exception.Message);

                return new SingleResponse<ResumoPagamentoInfo>(exception);
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);

                return new SingleResponse<ResumoPagamentoInfo>(exception);
            }
            finally
            {
                options?.Disconnect();
            }
        }

        /// <summary>
        /// Checks whether a payment of valorPagamento may be added. The order must pass edit
        /// validation and have no pending processing, and the amount must not exceed what remains
        /// to pay. Model carries the remaining amount in every non-exception outcome, so callers
        /// can show it even when the payment is refused.
        /// </summary>
        public SingleResponse<decimal?> PermitirPagamento(int codPedido, decimal valorPagamento)
        {
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                var pedidoSvc = Factory.CriarPedidoService(options);

                pedidoSvc.ValidarEdicao(codPedido, new ValidarEdicaoPedidoParam(false)).ThrowWhenFalse();

                var executando = pedidoSvc.VerificarProcessamentoPendente(codPedido);
                executando.ThrowWhenFalse();

                // Pending processing becomes a RuleValidationException, which the catch below logs
                // as an error and returns with its message.
                if (executando.Model == true)
                {
                    throw new RuleValidationException(executando.Message!);
                }

                var pedido = pedidoSvc.Selecionar(codPedido);
                pedido.ThrowWhenFalse();

                var total = pedido.Model.ValorTotal.GetValueOrDefault();

                var totalPago = CalcularTotalPagoInternal(options, codPedido);

                var falta = total - totalPago;
                
                SingleResponse<decimal?> resposta;
                // Example: a total of 100.00 with 70.00 paid gives falta 30.00. A payment of 40.00
                // is refused, while exactly 30.00 passes, because only falta < valorPagamento
                // rejects.
                if (falta <= 0)
                {
                    if (falta < 0)
                    {
                        Logger?.WriteAlert($"Pedido {codPedido} com pagamento superior ao total: {total} x {totalPago}");
                    }

                    resposta = new SingleResponse<decimal?>(false, "O pedido não permite mais pagamentos.");
                }
                else if (falta < valorPagamento)
                {
                    resposta = new SingleResponse<decimal?>(false, $"O valor do pagamento ({valorPagamento:n2}) excede o saldo à pagar o pedido ({falta:n2}).");
                }
                else
                {
                    resposta = new SingleResponse<decimal?>();
                }

                resposta.Model = falta;

                return resposta;
            }
            catch (ResponseException exception)
            {
                Logger?.WriteResponse(exception.Response);

                return exception.Response.ToSingleResponse<decimal?>();
            }
            catch (RuleValidationException exception)
            {
                Logger?.WriteError(exception.Message);

                return new SingleResponse<decimal?>(exception);
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);

                return new SingleResponse<decimal?>(exception);
            }
            finally
            {
                options?.Disconnect();
            }
        }

        /// <summary>
        /// Passes the payment's value, note, authorization number and transaction NSU to the
        /// repository check and returns its boolean result as the model.
        /// </summary>
        public SingleResponse<bool> VerificarPagamentoIntegrado(int codPedido, PagamentoInfoModel info)
        {
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                return new SingleResponse<bool>(options.Unit.Pagamento.VerificarPagamentoIntegrado(
                    info.Valor,
                    info.Observacao,
                    info.NumeroAutorizacao,
                    info.NsuTransacao));
            }
            catch (ResponseException exception)
            {
                Logger?.WriteResponse(exception.Response);

                return exception.Response.ToSingleResponse<bool>();
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);

                return new SingleResponse<bool>(exception);
            }
            finally
            {
                options?.Disconnect();
            }
        }
    }
}
