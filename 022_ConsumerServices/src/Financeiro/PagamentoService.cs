/*
 * Turns payment models into PAGAMENTOS or PAGAMENTOSPREVISTOS entities, stamps each with the
 * current local time, adds it to the shared Db context and saves at once so its CODIGO can be
 * returned. Both methods catch any exception, log it when a Logger is set and return it inside a
 * failed response instead of throwing, so callers must check the response rather than rely on
 * try/catch.
 */
using System;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Financeiro
{
    /// <summary>
    /// Legacy payment writer over the shared context: the TEF, online-order and mobile paths add
    /// their payments (and the expected payments of delivery orders) through it.
    /// </summary>
    public class PagamentoService : ServiceContext
    {
        public PagamentoService() { }

        public PagamentoService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        /// <summary>Saves a PAGAMENTOS row and returns its code.</summary>
        public SingleResponse<int> AdicionarPagamento(PagamentoInfoModel model)
        {
            try
            {
                // CODIGOCATEGORIACONTAS is fixed at 1 for every payment, and the two boolean flags
                // are stored as text codes: PrePago as "S"/"N" and IntegradoAutomacao as "1"/"0".
                var entity = new PAGAMENTOS
                {
                    CODIGOPEDIDO = model.CodigoPedido,
                    CODIGOCAIXA = model.CodigoCaixa,
                    CODIGOFORMAPAGAMENTO = model.CodigoFormaPagamento,
                    CODIGOCATEGORIACONTAS = 1,
                    VALOR = model.Valor,
                    VALORTROCO = model.ValorTroco,
                    DATAPAGAMENTO = DateTime.Now,
                    OPERADORACARTAO = model.OperadoraCartao,
                    NUMEROAUTORIZACAOCARTAO = model.NumeroAutorizacao,
                    NSUTRANSACAO = model.NsuTransacao,
                    NROPARCELA = model.NroParcelas,
                    CODSOLICPAGAMENTOFISCAL = model.CodSolicPagtoFiscal,
                    CODTEFTRANPAYGO = model.CodTefTranPayGo,
                    OBSERVACAO = model.Observacao,
                    ADQUIRENTEMFE = model.Adquirente,
                    BANDEIRAMFE = model.Bandeira,
                    PREPAGO = model.PrePago ? "S" : "N",
                    INTEGRADOAUTOMACAO = model.IntegradoAutomacao ? "1" : "0",
                };

                Db.PAGAMENTOS.Add(entity);
                // SaveChanges commits every pending change tracked by this context, not only this
                // row; CODIGO is read after it so a key set by the store is included.
                Db.SaveChanges();

                return new SingleResponse<int>(entity.CODIGO);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // The exception is returned as the response and not rethrown, so a failed save
                // surfaces only through the response's status.
                return new SingleResponse<int>(ex);
            }
        }

        /// <summary>Saves a PAGAMENTOSPREVISTOS row (a payment announced by the order, made later) and returns its code.</summary>
        public SingleResponse<int> AdicionarPagamentoPrevisto(Consumer.ServiceAbstractions.Services.Financas.PagamentoModels.PagamentoPrevistoInfoModel model)
        {
            try
            {
                // Unlike a payment, no cash register, account category or card authorization is
                // set; the user who registered it is stored instead.
                var entity = new PAGAMENTOSPREVISTOS
                {
                    CODIGOPEDIDO = model.CodigoPedido,
                    CODIGOFORMAPAGAMENTO = model.CodigoFormaPagamento,
                    VALOR = model.Valor,
                    VALORTROCO = model.ValorTroco,
                    DATAPAGAMENTO = DateTime.Now,
                    OPERADORACARTAO = model.OperadoraCartao,
                    OBSERVACAO = model.Observacao,
                    CODIGOUSUARIOCADASTRO = model.CodigoUsuarioCadastro,
                };

                Db.PAGAMENTOSPREVISTOS.Add(entity);
                Db.SaveChanges();

                return new SingleResponse<int>(entity.CODIGO);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int>(ex);
            }
        }
    }
}
