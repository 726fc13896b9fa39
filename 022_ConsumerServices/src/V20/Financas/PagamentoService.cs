/*
 * Reads, saves and deletes the payments of orders through Options.Unit.Pagamento, and builds
 * per-order lists, sums, checks and views from the same repository. Every public method catches
 * its exceptions, logs them through Logger when it is set, and returns a failed response instead
 * of throwing. Salvar writes the payment and then reloads it through SelecionarInternal, so
 * callers get the stored row with its related data. Excluir and ExcluirPedido share
 * ExcluirInternal, which also writes to Options.Unit.Caixa and Options.Unit.CaixaOperacao when the
 * payment is tied to a register. The last-register queries only return
 * Options.Unit.Pagamento.SelecionarUltimoCaixaPedido in different shapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.Common.Db;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;

namespace Consumer.Services.V20.Financas
{
    /// <summary>
    /// Payments (PAGAMENTOS) of orders. A payment is never removed: deleting sets DATADELETE and,
    /// when the payment went through a cash register, posts the matching outflow there.
    /// </summary>
    public class PagamentoService : ServiceUnit, IPagamentoService
    {
        /// <summary>
        /// Loads one payment together with its register, that register's user and the user's
        /// contacts, and its payment method. A missing code throws DBKeyNotFoundException, which
        /// Selecionar turns into a not-found message and Salvar lets reach its catches.
        /// </summary>
        private PAGAMENTOS SelecionarInternal(int codPagamento, bool track = false)
        {
            var opcoes = new EFSelectOptions<PAGAMENTOS>(track);
            opcoes.IncludeProperties.Add("CAIXA.USUARIOS.CONTATOS");
            opcoes.IncludeProperties.Add("FORMASPAGAMENTO");
            return Options.Unit.Pagamento.Find(codPagamento, opcoes) ?? throw new DBKeyNotFoundException(codPagamento);
        }

        public SingleResponse<PagamentoDto> Novo()
        {
            return new SingleResponse<PagamentoDto>(new PagamentoDto());
        }

        public SingleResponse<PagamentoDto> Selecionar(int codPagamento)
        {
            try
            {
                return new SingleResponse<PagamentoDto>(SelecionarInternal(codPagamento).Map());
            }
            catch (DBKeyNotFoundException ex)
            {
                // A missing code is logged as a plain error rather than an exception. It is
                // answered with PadraoRes.NaoLocalizado formatted with the requested code.
                Logger?.WriteError(ex.Message);
                return new SingleResponse<PagamentoDto>(false, string.Format(PadraoRes.NaoLocalizado, codPagamento));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<PagamentoDto>(ex);
            }
        }

        /// <summary>
        /// Inserts the payment when its code is 0 (dated now when no date is given), otherwise
        /// updates it; returns it as stored.
        /// </summary>
        public SingleResponse<PagamentoDto> Salvar(PagamentoDto dto)
        {
            try
            {
                // Validation runs before any read or write. A ResponseException raised here is
                // returned by the first catch, carrying its own messages.
                dto.GetValidationResponse().ThrowWhenFalse();

                int codigo;
                // A code of 0 means a new payment. Any other code must already exist; Salvar has
                // no separate not-found answer, so a missing code ends in the generic catch with
                // PadraoRes.ErroAoSalvar.
                if (dto.Codigo == 0)
                {
                    var novo = new PAGAMENTOS();
                    dto.Map(novo);
                    // Only a new payment gets a default date, read from
                    // Options.CmdUnit.DbCmd.ObterDataHora, the same clock ExcluirInternal uses. An
                    // update keeps whatever the dto maps.
                    if (novo.DATAPAGAMENTO == null)
                        novo.DATAPAGAMENTO = Options.CmdUnit.DbCmd.ObterDataHora();
                    codigo = Options.Unit.Pagamento.Add(novo);
                }
                else
                {
                    // The row is loaded tracked so that the values mapped from the dto are on the
                    // entity that Modify receives.
                    var atual = Options.Unit.Pagamento.Find(dto.Codigo, true) ?? throw new DBKeyNotFoundException(dto.Codigo);
                    dto.Map(atual);
                    Options.Unit.Pagamento.Modify(atual);
                    codigo = atual.CODIGO;
                }

                // The row is reloaded instead of the dto being echoed back, so the response shows
                // the stored values plus the register and payment method included by
                // SelecionarInternal.
                return new SingleResponse<PagamentoDto>(SelecionarInternal(codigo).Map());
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<PagamentoDto>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<PagamentoDto>(ex, PadraoRes.ErroAoSalvar);
            }
        }

        /// <summary>
        /// Marks the payment deleted. When it was taken in a cash register with a payment method,
        /// an outflow of its value is posted there; a register already closed also has its final
        /// balance lowered.
        /// </summary>
        private void ExcluirInternal(PAGAMENTOS pagamento, ExclusaoPagamentoParam param)
        {
            // One timestamp serves both the register operation date and DATADELETE, so the outflow
            // and the deletion carry the same moment.
            var agora = Options.CmdUnit.DbCmd.ObterDataHora();

            // Both codes must be above zero, and a null code fails the comparison. A payment
            // without a register or without a method is only marked deleted, with no register
            // entry.
            if (pagamento.CODIGOCAIXA > 0 && pagamento.CODIGOFORMAPAGAMENTO > 0)
            {
                // The caller's ObsMovimentacaoCaixa wins. Otherwise the text comes from
                // CriarObsCaixa with the caller's user code, or 0 when param or its user code is
                // null.
                var observacao = param?.ObsMovimentacaoCaixa
                    ?? pagamento.CriarObsCaixa(param?.CodigoUsuario ?? 0);

                // If the register is not found, caixa is null and the ?. treats it as open: no
                // balance change is made, but the outflow below is still added.
                var caixa = Options.Unit.Caixa.Find(pagamento.CODIGOCAIXA.Value, true);
                // Only a closed register has its final balance lowered, by the absolute payment
                // value, with a null value counting as 0. For example, SALDOFINAL 500 and VALOR
                // 120 give 380.
                if (caixa?.DATAFECHAMENTO != null)
                {
                    observacao += " O valor final do caixa foi atualizado.";
                    caixa.SALDOFINAL -= Math.Abs(pagamento.VALOR ?? 0);
                    Options.Unit.Caixa.Modify(caixa);
                }

                // The outflow goes to the same register and payment method as the payment, dated
                // with agora, with the payment's VALOR as VALORSAIDA and the observation built
                // above.
                Options.Unit.CaixaOperacao.Add(new CAIXAOPERACAO
                {
                    CODIGOCAIXA = pagamento.CODIGOCAIXA.Value,
                    CODIGOFORMAPAGAMENTO = pagamento.CODIGOFORMAPAGAMENTO.Value,
                    DATAOPERACAO = agora,
                    TIPO = "E",
                    VALORSAIDA = pagamento.VALOR,
                    OBSERVACAO = observacao
                });
            }

            // The row is kept and only stamped; Excluir relies on a non-null DATADELETE to refuse
            // a second deletion and the second register outflow it would cause.
            pagamento.DATADELETE = agora;
            Options.Unit.Pagamento.Modify(pagamento);
        }

        public IExecutionResponse Excluir(int codPagamento, ExclusaoPagamentoParam param)
        {
            try
            {
                // The payment is loaded tracked because ExcluirInternal modifies it. A missing
                // code is logged and returned as a failed response by the generic catch.
                var pagamento = Options.Unit.Pagamento.Find(codPagamento, true) ?? throw new DBKeyNotFoundException(codPagamento);
                if (pagamento.DATADELETE != null)
                    throw new RuleValidationException($"O pagamento {codPagamento} já foi excluído.");

                ExcluirInternal(pagamento, param);
                return new ExecutionResponse(true, PadraoRes.ExcluidoComSucesso);
            }
            catch (RuleValidationException ex)
            {
                // Rule failures, such as a repeated deletion, are returned with their message and
                // are not logged.
                return new ExecutionResponse(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Deletes every active payment of the order, each as Excluir does.
        /// </summary>
        public IExecutionResponse ExcluirPedido(int codPedido, ExclusaoPagamentoParam param)
        {
            try
            {
                // The payments are listed with the active-only flag, so ones already deleted are
                // skipped without the check Excluir makes. ToList materialises the query before
                // the loop begins modifying the rows.
                foreach (var pagamento in Options.Unit.Pagamento.ListarPedido(codPedido, true).ToList())
                    ExcluirInternal(pagamento, param);

                // An order with no active payment returns the same response as one whose payments
                // were all deleted.
                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        public ListResponse<PagamentoDto> ListarPedido(int codPedido, bool apenasAtivos)
        {
            try
            {
                return new ListResponse<PagamentoDto>(Options.Unit.Pagamento.ListarPedido(codPedido, apenasAtivos).Select(r => r.Map()).ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<PagamentoDto>(ex);
            }
        }

        /// <summary>
        /// Reports, as error messages, the active payments of the order that have no payment
        /// method or no positive value.
        /// </summary>
        public IExecutionResponse ValidarPagamentos(int codPedido)
        {
            try
            {
                var erros = new List<string>();
                foreach (var pagamento in Options.Unit.Pagamento.ListarPedido(codPedido, true))
                {
                    // The two checks are independent, so one payment can add both messages.
                    if (pagamento.CODIGOFORMAPAGAMENTO == null)
                        erros.Add($"O pagamento {pagamento.CODIGO} do pedido {codPedido} não possui forma de pagamento.");
                    // A null value counts as 0, so a null, zero or negative value fails.
                    if ((pagamento.VALOR ?? 0) <= 0)
                        erros.Add($"O pagamento {pagamento.CODIGO} do pedido {codPedido} não possui valor.");
                }

                if (erros.Count == 0)
                    return new ExecutionResponse();

                // The summary message names the order, and ErrorMessages carries one line per
                // fault found.
                return new ExecutionResponse(false, $"O pedido {codPedido} possui pagamentos inválidos.") { ErrorMessages = erros };
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        public SingleResponse<decimal> SomarPagamentoPedido(int codPedido)
        {
            try
            {
                // Null values count as 0, and an order with no active payment sums to 0. For
                // example, values 50, null and 25.5 give 75.5.
                var soma = Options.Unit.Pagamento.ListarPedido(codPedido, true).Sum(r => r.VALOR ?? 0);
                return new SingleResponse<decimal>(soma);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<decimal>(ex);
            }
        }

        public ListResponse<int> SelecionarCodigosPedido(int codPedido, bool apenasAtivos)
        {
            try
            {
                return new ListResponse<int>(Options.Unit.Pagamento.ListarCodigoPedido(codPedido, apenasAtivos).ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<int>(ex);
            }
        }

        /// <summary>
        /// Moves every active payment of the source order to the destination order.
        /// </summary>
        public IExecutionResponse TransferirPedido(int codPedidoOrigem, int codPedidoDestino)
        {
            try
            {
                // The list is materialised first because the query filters on the source order,
                // which each iteration changes. Only CODIGOPEDIDO moves; register operations are
                // untouched.
                foreach (var pagamento in Options.Unit.Pagamento.ListarPedido(codPedidoOrigem, true).ToList())
                {
                    pagamento.CODIGOPEDIDO = codPedidoDestino;
                    Options.Unit.Pagamento.Modify(pagamento);
                }

                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// The order's active payments as shown in its summary: method, amount paid, change and
        /// the account posting they went to.
        /// </summary>
        public ListResponse<PedidoPagamentoVisaoModel> SelecionarListaResumo(int codPedido)
        {
            try
            {
                // ValorContaCorrente repeats VALOR only when the payment is linked to an account.
                // For example, a payment of 40 with CODIGOCONTACORRENTE 7 gives 40, and the same
                // payment without an account gives null.
                var lista = Options.Unit.Pagamento.ListarPedido(codPedido, true)
                    .Select(r => new PedidoPagamentoVisaoModel
                    {
                        FormaPagamento = r.FormaPagamentoOperadoraCartao,
                        ValorPago = r.VALOR,
                        Observacao = r.OBSERVACAO,
                        ValorTroco = r.VALORTROCO,
                        CodigoContaCorrente = r.CODIGOCONTACORRENTE,
                        ValorContaCorrente = r.CODIGOCONTACORRENTE != null ? r.VALOR : null
                    })
                    .ToList();
                return new ListResponse<PedidoPagamentoVisaoModel>(lista);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<PedidoPagamentoVisaoModel>(ex);
            }
        }

        public ListResponse<PagamentoVisaoModel> SelecionarVisao(int codPedido)
        {
            try
            {
                var lista = Options.Unit.Pagamento.ListarPedido(codPedido, true)
                    .Select(r =>
                    {
                        var visao = r.MapToPagamentoVisaoModel();
                        // The mapped Valor is overwritten so that a null VALOR shows as 0 in the
                        // view.
                        visao.Valor = r.VALOR ?? 0;
                        return visao;
                    })
                    .ToList();
                return new ListResponse<PagamentoVisaoModel>(lista);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<PagamentoVisaoModel>(ex);
            }
        }

        /// <summary>
        /// True when the register of the order's last payment is still open; an order with no
        /// payment in a register counts as open.
        /// </summary>
        public SingleResponse<bool> VerificarCaixaAbertoPedido(int codPedido)
        {
            try
            {
                var caixa = Options.Unit.Pagamento.SelecionarUltimoCaixaPedido(codPedido);
                // A missing register counts as open, so an order that never went through a
                // register is reported as open.
                return new SingleResponse<bool>(caixa == null || caixa.DATAFECHAMENTO == null);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }
        }

        /// <summary>
        /// The register of the order's last payment; null data when none of its payments went
        /// through a register.
        /// </summary>
        public SingleResponse<CaixaPedidoModel> SelecionarUltimoCaixaPedido(int codPedido)
        {
            try
            {
                var caixa = Options.Unit.Pagamento.SelecionarUltimoCaixaPedido(codPedido);
                // The data is null, not an empty model, when the order has no register.
                return new SingleResponse<CaixaPedidoModel>(caixa == null ? null : new CaixaPedidoModel
                {
                    Codigo = caixa.CODIGO,
                    DataAbertura = caixa.DATAABERTURA,
                    DataFechamento = caixa.DATAFECHAMENTO
                });
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<CaixaPedidoModel>(ex);
            }
        }
    }
}
