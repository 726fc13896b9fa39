/*
 * Posts and reverses entries in a customer's running-balance credit account and copies the newest
 * balance onto the customer record. Each entry stores SALDOINICIAL, CREDITO, DEBITO and
 * SALDOFINAL. Credits are treated as positive and debits are stored negative, so a closing balance
 * is the opening balance plus both amounts. Order postings and order reversals go through
 * AdicionarInternal, which chains from the customer's last entry and then calls
 * AtualizarSalcoContaCorrenteInternal. Manual payments and manual reversals instead read the
 * balance from the highest-CODIGO entry and repeat the customer update inline. A payment on
 * account can create a PAGAMENTOS row linked both ways to its entry, and a manual reversal can
 * undo that payment.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.ContaCorrenteModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Consumer.Services.V20.Financas
{
    public partial class ContaCorrenteService : ServiceUnit, IContaCorrenteService
    {
        /// <summary>
        /// Copies saldo onto the customer's cached balance and fills an empty archive flag with
        /// OpcoesSN.Nao before saving. The result of Find is used directly, so the customer must
        /// exist.
        /// </summary>
        private void AtualizarSalcoContaCorrenteInternal(int codCliente, decimal saldo)
        {
            var cliente = Options.Unit.Contato;
            var entity = cliente.Find(codCliente);
            entity.SALDOATUALCONTACORRENTE = saldo;

            if (string.IsNullOrEmpty(entity.ARQUIVARFIADO))
            {
                entity.ARQUIVARFIADO = CommonObjects.OpcoesSN.Nao;
            }

            cliente.Modify(entity);
        }

        /// <summary>
        /// Validates the model, then chains the new entry's opening balance from the customer's
        /// last entry and saves it. It then updates the cached balance. It returns the result of
        /// Add, and callers treat 0 as a failure.
        /// </summary>
        private int AdicionarInternal(NovoContaCorrenteModel model)
        {
            // Validation failures throw here, before anything is read or written.
            model.GetValidationResponse().ThrowWhenFalse();

            System.Decimal? saldoInicial = null;
            var ultimoLancamento = Options.Unit.ContaCorrente.SelecionarUltimoCliente(model.CodigoCliente);
            if (ultimoLancamento is not null)
            {
                saldoInicial = ultimoLancamento.SALDOFINAL;
            }
            // A customer with no entries, or whose last entry has a null closing balance, starts
            // from 0.
            saldoInicial ??= 0;

            var entity = new CONTACORRENTE()
            {
                CODIGOCLIENTE = model.CodigoCliente,
                CODIGOPEDIDO = model.CodigoPedido,
                SALDOINICIAL = saldoInicial,
                CREDITO = model.Credito,
                DEBITO = model.Debito,
                CODIGOPAGAMENTO = model.CodigoPagamento,
                DATAHORA = Options.Unit.Db.ObterDataHoraServidor(),
                IMPORTADO = CommonObjects.OpcoesSN.Nao,
                CODIGOUSUARIO = model.CodigoUsuario,
                OBSERVACAO = model.Observacao,
                CODIGOCONTAESTORNADA = model.CodigoContaEstornada,
            };
            // Debits arrive already negative, so both amounts are simply added. Example: opening
            // 200 plus credit 50 closes at 250, and opening 250 with debit -80 closes at 170.
            entity.SALDOFINAL = saldoInicial + (entity.DEBITO ?? 0) + (entity.CREDITO ?? 0);

            var ret = Options.Unit.ContaCorrente.Add(entity);

            // Runs after Add and uses the closing balance just computed. That balance is non-null
            // because saldoInicial was defaulted to 0.
            AtualizarSalcoContaCorrenteInternal(model.CodigoCliente, entity.SALDOFINAL.Value);

            return ret;
        }

        /// <summary>
        /// Posts the unpaid part of an order, param.ValorFaltante, as a credit that raises the
        /// customer's balance by that amount. The observation embeds the order code and the amount
        /// formatted with n2 in the current culture.
        /// </summary>
        public IExecutionResponse LancarPedido(int codPedido, LancamentoParam param)
        {
            try
            {
                var model = new NovoContaCorrenteModel()
                {
                    CodigoCliente = param.CodigoCliente,
                    CodigoPedido = codPedido,
                    Credito = param.ValorFaltante,
                    Debito = null,
                    CodigoPagamento = null,
                    CodigoUsuario = param.CodigoUsuario,
                    Observacao = $"Fiado - pedido nº {codPedido} no valor de R$ {param.ValorFaltante.ToString("n2")}",
                };

                var ret = AdicionarInternal(model);

                // A zero result from AdicionarInternal is reported as a save error rather than
                // thrown.
                if (ret == 0)
                {
                    return new ExecutionResponse(false, Resources.Services.PadraoRes.ErroAoSalvar);
                }

                return new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                // ResponseException is logged through its response rather than as an exception.
                // Every handler in this file follows this pattern.
                this.Logger?.WriteResponse(ex.Response);
                return ex.Response.ToExecutionResponse();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Undoes an order's posting when the order is reopened. Only the newest credit for the
        /// order that is not itself a reversal is reversed, and only when no entry already points
        /// to it. Repeated calls therefore post at most one reversal per credit.
        /// </summary>
        public IExecutionResponse EstornarPedido(int codPedido, OrigemBaseParam param)
        {
            try
            {
                // Ascending order plus LastOrDefault picks the matching credit with the highest
                // CODIGO. Entries that are themselves reversals are excluded by the null
                // CODIGOCONTAESTORNADA filter.
                var ultimoExtrato = Options.Unit.ContaCorrente.Select(new EFSelectParam<CONTACORRENTE>
                {
                    Filter = r => r.CODIGOPEDIDO == codPedido && r.CREDITO != null && r.CODIGOCONTAESTORNADA == null,
                    Order = r => r.OrderBy(s => s.CODIGO)
                }).LastOrDefault();

                if (ultimoExtrato is not null)
                {
                    var possuiEstorno = Options.Unit.ContaCorrente.FindFirst(
                        new EFSelectParam<CONTACORRENTE>
                        {
                            Filter = r => r.CODIGOCONTAESTORNADA == ultimoExtrato.CODIGO
                        }
                    ) != null;

                    if (!possuiEstorno)
                    {
                        // CREDITO.Value cannot fail because the filter required a non-null credit.
                        // A credit of 150 becomes a debit of -150, which lowers the balance by 150
                        // through AdicionarInternal.
                        var valorAEstornar = ultimoExtrato.CREDITO.Value;

                        var model = new NovoContaCorrenteModel()
                        {
                            CodigoCliente = ultimoExtrato.CODIGOCLIENTE,
                            CodigoPedido = codPedido,
                            Credito = null,
                            Debito = valorAEstornar * -1,
                            CodigoPagamento = null,
                            CodigoUsuario = param.CodigoUsuario,
                            CodigoContaEstornada = ultimoExtrato.CODIGO,
                            Observacao = $"Estorno automático - reabertura do pedido nº {codPedido} no valor de R$ {valorAEstornar.ToString("n2")}",
                        };

                        var ret = AdicionarInternal(model);

                        if (ret == 0)
                        {
                            return new ExecutionResponse(false, Resources.Services.PadraoRes.ErroAoSalvar);
                        }
                    }
                }

                // When there is no matching credit, or it was already reversed, the method still
                // succeeds without writing.
                return new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                this.Logger?.WriteResponse(ex.Response);
                return ex.Response.ToExecutionResponse();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Loads one entry for the edit form and reports its amount as a positive Valor. When the
        /// entry is a debit linked to a payment, it also returns the form of payment and the card
        /// operator.
        /// </summary>
        public SingleResponse<LancamentoFiadoDto> SelecionarLancamento(int codContaCorrente)
        {
            try
            {
                var model = Options.Unit.ContaCorrente.Find(codContaCorrente);
                if (model is null)
                    throw new Common.Db.DBKeyNotFoundException(codContaCorrente.ToString());

                var dto = new LancamentoFiadoDto()
                {
                    Observacao = model.OBSERVACAO,
                    CodigoFormaPagamento = null,
                    OperadoraCartao = null,
                    Valor = 0,
                };

                // Debits are stored negative, so negating gives the positive amount: DEBITO -80
                // yields Valor 80. A debit without a payment link falls through to the credit
                // branch. If there is no credit either, Valor stays 0.
                if (model.DEBITO != null && model.CODIGOPAGAMENTO != null)
                {
                    dto.Valor = model.DEBITO.Value * -1;
                    // If the linked payment is not found, Valor is still set but the form and
                    // operator stay null.
                    var pagto = Options.Unit.Pagamento.Find(model.CODIGOPAGAMENTO.Value);
                    if (pagto != null)
                    {
                        dto.CodigoFormaPagamento = pagto.CODIGOFORMAPAGAMENTO;
                        dto.OperadoraCartao = pagto.OPERADORACARTAO;
                    }
                }
                else if (model.CREDITO != null)
                {
                    dto.Valor = model.CREDITO.Value;
                }

                return new SingleResponse<LancamentoFiadoDto>(dto);
            }
            catch (ResponseException ex)
            {
                this.Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<LancamentoFiadoDto>();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                return new SingleResponse<LancamentoFiadoDto>(ex);
            }
        }

        /// <summary>
        /// Records on the customer's account either a payment received as a debit or, when
        /// LancarValorNegativo is set, a charge as a credit. It then updates the cached balance.
        /// For payments with a form of payment, it also creates the linked PAGAMENTOS row.
        /// </summary>
        public SingleResponse<LancamentoFiadoResultado> LancarPagamentoFiado(LancamentoFiadoParam param)
        {
            try
            {
                // The current balance is the SALDOFINAL of the entry with the highest CODIGO. It
                // is 0 when the customer has no entries or that value is null.
                var saldoAtualCliente = Options.Unit.ContaCorrente.Select(new EFSelectParam<CONTACORRENTE>
                {
                    Filter = c => c.CODIGOCLIENTE == param.CodigoCliente,
                    Order = c => c.OrderByDescending(x => x.CODIGO),
                }).Select(x => x.SALDOFINAL).FirstOrDefault() ?? 0;

                System.Decimal? credito = null;
                System.Decimal? debito = default;

                System.Decimal novoSaldo;
                // A payment lowers the balance: balance 300 with Valor 100 gives debit -100 and a
                // new balance of 200. With LancarValorNegativo, the same Valor is a credit and the
                // balance becomes 400.
                if (!param.LancarValorNegativo)
                {
                    debito = param.Valor * -1;
                    novoSaldo = saldoAtualCliente + debito.Value;
                }
                else
                {
                    credito = param.Valor;
                    novoSaldo = saldoAtualCliente + credito.Value;
                }

                // Built directly instead of through AdicionarInternal, so no
                // NovoContaCorrenteModel validation runs and IMPORTADO is not set here.
                var entity = new CONTACORRENTE
                {
                    CODIGOCLIENTE = param.CodigoCliente,
                    CODIGOPEDIDO = null,
                    CODIGOPAGAMENTO = null,
                    OBSERVACAO = param.Observacao,
                    DATAHORA = Options.Unit.Db.ObterDataHoraServidor(),
                    SALDOINICIAL = saldoAtualCliente,
                    CREDITO = credito,
                    DEBITO = debito,
                    SALDOFINAL = novoSaldo,
                    CODIGOUSUARIO = param.CodigoUsuario,
                };

                Options.Unit.ContaCorrente.Add(entity);

                // A missing customer is tolerated: the entry stays posted, the cached balance
                // update is skipped and NomeCliente is empty.
                var cliente = Options.Unit.Contato.Find(param.CodigoCliente);
                if (cliente is not null)
                {
                    cliente.SALDOATUALCONTACORRENTE = novoSaldo;
                    if (string.IsNullOrEmpty(cliente.ARQUIVARFIADO))
                    {
                        cliente.ARQUIVARFIADO = CommonObjects.OpcoesSN.Nao;
                    }
                    Options.Unit.Contato.Modify(cliente);
                }

                var ret = new LancamentoFiadoResultado
                {
                    SaldoAtualCliente = novoSaldo,
                    NomeCliente = cliente?.NOME ?? ""
                };

                // Only a payment (not a charge) that has a form of payment creates a PAGAMENTOS
                // row. debito.Value is safe here because the non-negative branch set it.
                if (!param.LancarValorNegativo && param.CodigoFormaPagamento is int codFormaPagamento)
                {
                    var agora = Options.Unit.Db.ObterDataHoraServidor();
                    var dataCredito = agora.Date;
                    // With no card operator, or no active term row, the fee is 0 and the funds
                    // count as credited today.
                    var percentualTaxa = 0m;

                    if (param.OperadoraCartao.HasValue)
                    {
                        // Only term rows with a null DATADELETE match, and the first match wins if
                        // there are several.
                        var formaPrazo = Options.Unit.FormaPagamentoPrazo.Select(
                            new EFSelectParam<FORMAPAGAMENTOPRAZO>
                            {
                                Filter = r => r.CODIGOFORMAPAGAMENTO == param.CodigoFormaPagamento.Value
                                    && r.CODIGOOPERADORACARTAO == param.OperadoraCartao.Value
                                    && r.DATADELETE == null
                            }).FirstOrDefault();

                        if (formaPrazo is not null)
                        {
                            percentualTaxa = formaPrazo.PERCENTUALTAXA;
                            // A 30-day term gives today plus 30, passed through NextWorkDay. A
                            // term of 0 keeps today.
                            if (formaPrazo.PRAZODIAS > 0)
                            {
                                dataCredito = CALVONO.Common.Helper.NextWorkDay(agora.Date.AddDays(formaPrazo.PRAZODIAS));
                            }
                        }
                    }

                    // VALOR flips the negative debit back to the positive amount paid.
                    // CODIGOCONTACORRENTE reads entity.CODIGO after the entry's Add, so the entry
                    // must be added first for the link to carry its key.
                    var pagto = new PAGAMENTOS
                    {
                        CODIGOFORMAPAGAMENTO = codFormaPagamento,
                        CODIGOPEDIDO = null,
                        VALOR = debito.Value * -1,
                        DATAPAGAMENTO = agora,
                        CODIGOCAIXA = param.CodigoCaixa,
                        CODIGOCATEGORIACONTAS = 2,
                        CODIGOCONTACORRENTE = entity.CODIGO,
                        DATACREDITO = dataCredito,
                        PERCENTUALTAXA = percentualTaxa,
                        OPERADORACARTAO = param.OperadoraCartao,
                    };

                    Options.Unit.Pagamento.Add(pagto);

                    // The reverse link needs pagto.CODIGO from the payment's Add, which is why the
                    // entry is modified again afterwards.
                    entity.CODIGOPAGAMENTO = pagto.CODIGO;
                    Options.Unit.ContaCorrente.Modify(entity);

                    // DataPagamento and Valor are filled only when a payment row was created.
                    // Otherwise only the balance and the name are returned.
                    ret.DataPagamento = agora;
                    ret.Valor = pagto.VALOR.Value;
                }

                return new(ret);
            }
            catch (ResponseException ex)
            {
                this.Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<LancamentoFiadoResultado>();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                return new SingleResponse<LancamentoFiadoResultado>(ex);
            }
        }

        /// <summary>
        /// Gathers what the reversal screen needs: the entry's amounts, whether any entry already
        /// references it as reversed, and the customer's current balance (0 when null).
        /// </summary>
        public SingleResponse<EstornoFiadoInfo> SelecionarParaEstorno(int codContaCorrente)
        {
            try
            {
                var conta = Options.Unit.ContaCorrente.Find(codContaCorrente);
                if (conta is null)
                    throw new Common.Db.DBKeyNotFoundException(codContaCorrente.ToString());

                var jaFoiEstornado = Options.Unit.ContaCorrente.Exists(new EFSelectParam<CONTACORRENTE>
                {
                    Filter = c => c.CODIGOCONTAESTORNADA == conta.CODIGO
                });

                // Calcula saldo atual do cliente
                var dto = new EFSelectParam<CONTACORRENTE>
                {
                    Filter = c => c.CODIGOCLIENTE == conta.CODIGOCLIENTE,
                    Order = c => c.OrderByDescending(x => x.CODIGO),
                    Take = 1,
                };
                var saldoAtualCliente = Options.Unit.ContaCorrente.Select(dto).Select(c => c.SALDOFINAL).FirstOrDefault() ?? 0;

                return new SingleResponse<EstornoFiadoInfo>(new EstornoFiadoInfo()
                {
                    CodigoCliente = conta.CODIGOCLIENTE,
                    Observacao = conta.OBSERVACAO,
                    Credito = conta.CREDITO,
                    Debito = conta.DEBITO,
                    CodigoPagamento = conta.CODIGOPAGAMENTO,
                    JaFoiEstornado = jaFoiEstornado,
                    SaldoAtualCliente = saldoAtualCliente,
                });
            }
            catch (ResponseException ex)
            {
                this.Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<EstornoFiadoInfo>();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                return new SingleResponse<EstornoFiadoInfo>(ex);
            }
        }

        /// <summary>
        /// Posts a manual reversal entry that cancels one entry's credit and/or debit and updates
        /// the customer's cached balance. When RemoverRecebimento is set, it also undoes the linked
        /// payment.
        /// </summary>
        public IExecutionResponse Estornar(int codContaCorrente, EstornoParam param)
        {
            // dia is only a sign multiplier used to flip amounts.
            var dia = -1;
            try
            {
                var contaEstornar = Options.Unit.ContaCorrente.Find(codContaCorrente);
                if (contaEstornar is null)
                    throw new Common.Db.DBKeyNotFoundException(codContaCorrente.ToString());

                // An entry with neither a credit nor a debit has nothing to reverse, so it is
                // rejected with a rule message.
                if (contaEstornar.CREDITO is null && contaEstornar.DEBITO is null)
                    throw new CommonObjects.RuleValidationException(Resources.Services.ContaCorrenteServiceRes.ImpossivelEstornarEsteLancamento);

                // Calcula saldo atual do cliente
                var dto = new EFSelectParam<CONTACORRENTE>
                {
                    Filter = c => c.CODIGOCLIENTE == contaEstornar.CODIGOCLIENTE,
                    Order = c => c.OrderByDescending(x => x.CODIGO),
                    Take = 1,
                };
                // A null SALDOFINAL on the latest entry stays null as the new SALDOINICIAL. The
                // running saldoFinal treats it as 0 through GetValueOrDefault.
                var saldoAtualCliente = Options.Unit.ContaCorrente.Select(dto).FirstOrDefault()?.SALDOFINAL;
                System.Decimal? saldoFinal = saldoAtualCliente;

                System.Decimal? credito = null;
                // A positive credit is negated and applied: balance 400 reversing credit 150 gives
                // -150 and a new balance of 250.
                if (contaEstornar.CREDITO != null)
                {
                    credito = contaEstornar.CREDITO;
                    if (credito > 0)
                    {
                        credito = credito * dia;
                    }

                    saldoFinal = saldoFinal.GetValueOrDefault() + credito.Value;
                }

                System.Decimal? debito = null;
                // A negative debit is made positive: balance 250 reversing debit -80 gives 80 and
                // a new balance of 330. An entry with both amounts has both reversed.
                if (contaEstornar.DEBITO != null)
                {
                    debito = contaEstornar.DEBITO;
                    if (debito < 0)
                    {
                        debito = debito * dia;
                    }

                    saldoFinal = saldoFinal.GetValueOrDefault() + debito.Value;
                }

                var obs = string.Format(
                    Resources.Services.ContaCorrenteServiceRes.ObsLancamento,
                    "Estorno manual",
                    contaEstornar.DATAHORA.ToString("dd/MM/yyyy HH:mm"),
                    contaEstornar.CODIGO,
                    param.Observacao ?? ""
                ).Trim();

                // The negated credit is stored as DEBITO and the negated debit as CREDITO, so the
                // reversal entry keeps credits positive and debits negative.
                var evx = new CONTACORRENTE()
                {
                     DATAHORA = Options.Unit.Db.ObterDataHoraServidor(),
                     CODIGOCLIENTE = contaEstornar.CODIGOCLIENTE,
                     CODIGOUSUARIO = param.CodigoUsuario,
                     CODIGOCONTAESTORNADA = contaEstornar.CODIGO,
                     OBSERVACAO = obs,
                     SALDOINICIAL = saldoAtualCliente,
                     CREDITO = debito,
                     DEBITO = credito,
                     SALDOFINAL = saldoFinal,
                };

                Options.Unit.ContaCorrente.Add(evx);

                // Copies the new balance onto the customer, applying the same empty-flag default
                // as AtualizarSalcoContaCorrenteInternal. A missing customer is skipped.
                var cliente = Options.Unit.Contato.Find(contaEstornar.CODIGOCLIENTE);
                if (cliente is not null)
                {
                    cliente.SALDOATUALCONTACORRENTE = saldoFinal.GetValueOrDefault();
                    if (string.IsNullOrEmpty(cliente.ARQUIVARFIADO))
                    {
                        cliente.ARQUIVARFIADO = CommonObjects.OpcoesSN.Nao;
                    }
                    Options.Unit.Contato.Modify(cliente);
                }

                if (param.RemoverRecebimento)
                {
                    if (contaEstornar.CODIGOPAGAMENTO is not null)
                    {
                        var pagto = Options.Unit.Pagamento.Find(contaEstornar.CODIGOPAGAMENTO.Value);
                        if (pagto is not null)
                        {
                            var itensDoPagto = new EFSelectParam<ITENSPEDIDO>
                            {
                                Filter = i => i.CODIGOPAGAMENTO == pagto.CODIGO
                            };

                            // ToList loads all items before any is modified, so the query is not
                            // enumerated while entities change. Each item loses its link to the
                            // payment.
                            foreach(var itemPedido in Options.Unit.PedidoItem.Select(itensDoPagto).ToList())
                            {
                                itemPedido.CODIGOPAGAMENTO = null;
                                Options.Unit.PedidoItem.Modify(itemPedido);
                            }

                            if (pagto.CODIGOCAIXA is not null)
                            {
                                var caixa = Options.Unit.Caixa.Find(pagto.CODIGOCAIXA.Value);
                                if (caixa is not null)
                                {
                                    // Records money leaving the register for the payment's value.
                                    // A payment without a form of payment is recorded with form 0.
                                    var caixaOper = new CAIXAOPERACAO()
                                    {
                                        CODIGOCAIXA = caixa.CODIGO,
                                        CODIGOFORMAPAGAMENTO = pagto.CODIGOFORMAPAGAMENTO ?? 0,
                                        DATAOPERACAO = Options.Unit.Db.ObterDataHoraServidor(),
                                        TIPO = "E",
                                        VALORSAIDA = pagto.VALOR,
                                        OBSERVACAO = $"Estorno de pagamento - fiado cliente {contaEstornar.CODIGOCLIENTE}",
                                    };
                                    Options.Unit.CaixaOperacao.Add(caixaOper);

                                    // Only a register that already has a closing date gets its
                                    // SALDOFINAL reduced; an open register just receives the
                                    // operation. Example: a closed balance of 500 with an 80
                                    // payment leaves 420.
                                    if (caixa.DATAFECHAMENTO.HasValue)
                                    {
                                        caixa.SALDOFINAL -= pagto.VALOR.GetValueOrDefault();
                                        Options.Unit.Caixa.Modify(caixa);
                                    }
                                }
                            }

                            // The payment is soft-deleted by stamping DATADELETE, and then the
                            // reversed entry drops its link to it.
                            pagto.DATADELETE = Options.Unit.Db.ObterDataHoraServidor();
                            Options.Unit.Pagamento.Modify(pagto);

                            contaEstornar.CODIGOPAGAMENTO = null;
                            Options.Unit.ContaCorrente.Modify(contaEstornar);
                        }
                    }
                }

                return new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                this.Logger?.WriteResponse(ex.Response);
                return ex.Response.ToExecutionResponse();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }
    }
}
