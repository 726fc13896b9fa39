/*
 * Answers read-only queries about payments and ledger entries: one payment by code, all payments
 * of an order, and the net of an order's ledger credits and debits. Each method reads through
 * Options.Unit repositories. Payments are mapped with MapperPagamento. Exceptions are logged and
 * returned as error responses.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.V20.Financas
{
    public partial class ContaCorrenteService : ServiceUnit, IContaCorrenteService
    {
        #region INTERFACE
        public SingleResponse<PagamentoDto> Selecionar(int codPagamento)
        {
            try
            {
                // A missing payment raises a RuleValidationException whose not-found message is
                // formatted with the code. The catch blocks turn it into an error response.
                var model = Options.Unit.Pagamento.Find(codPagamento, new EFSelectOptions<PAGAMENTOS>(false));
                if (model is null)
                    throw new RuleValidationException(string.Format(Resources.Services.PadraoRes.NaoLocalizado, codPagamento));

                var dto = MapperPagamento.Map(model);
                return new SingleResponse<PagamentoDto>(dto);
            }
            catch (ResponseException ex)
            {
                this.Logger?.WriteException(ex);
                return ex.Response.ToSingleResponse<PagamentoDto>();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                return new SingleResponse<PagamentoDto>(ex);
            }
        }

        public ListResponse<PagamentoDto> PesquisarPagamentos(int codPedido, bool apenasAtivos)
        {
            try
            {
                // apenasAtivos is passed straight to ListarPedido. An order with no payments
                // produces an empty, successful list.
                var lstPagtos = Options.Unit.Pagamento.ListarPedido(codPedido, apenasAtivos);

                var lista = new List<PagamentoDto>();
                lstPagtos.ForEach(r =>
                {
                    var elto = MapperPagamento.Map(r);
                    lista.Add(elto);
                });

                return new ListResponse<PagamentoDto>(lista);
            }
            catch (ResponseException ex)
            {
                this.Logger?.WriteException(ex);
                return ex.Response.ToListResponse<PagamentoDto>();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                return new ListResponse<PagamentoDto>(ex);
            }
        }

        public SingleResponse<decimal> SomarLancamentoPedido(int codPedido)
        {
            try
            {
                var lst = Options.Unit.ContaCorrente.ListarPorPedido(codPedido);

                // Returns the net of the order's entries. A positive debit sum is negated, so
                // debits stored as 30 or as -30 give the same result. Example: credits 100 and 50
                // with debit -30 give 150 + (-30) = 120. An order with no entries gives 0.
                System.Decimal credito = lst.Sum(r => r.CREDITO ?? 0);
                System.Decimal debito = lst.Sum(r => r.DEBITO ?? 0);
                if (debito > 0)
                    debito *= -1;

                return new SingleResponse<decimal>(credito + debito);
            }
            catch (ResponseException ex)
            {
                this.Logger?.WriteException(ex);
                return ex.Response.ToSingleResponse<decimal>();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                return new SingleResponse<decimal>(ex);
            }
        }
        #endregion INTERFACE
    }
}
