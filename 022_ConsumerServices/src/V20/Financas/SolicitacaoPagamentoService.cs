/*
 * Saves and searches payment requests through Options.Unit.SolicitacaoPagamento. Salvar picks
 * Inserir or Atualizar by the dto's code; each validates the dto and returns only the stored code,
 * and Salvar then reads the row back through Selecionar. Every method except Novo and Salvar
 * catches its exceptions, logs them when Logger is set and returns a failed response. Pesquisar
 * filters by period and by optional provider, transaction type and situation.
 */
using System;
using System.Linq;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using Consumer.Common.Db;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.SolicitacaoPagamentoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;

namespace Consumer.Services.V20.Financas
{
    /// <summary>
    /// Payment requests sent to terminals and payment providers (SOLICITACAOPAGAMENTO).
    /// </summary>
    public class SolicitacaoPagamentoService : ServiceUnit, ISolicitacaoPagamentoService
    {
        public SingleResponse<SolicitacaoPagamentoDto> Novo()
        {
            return new SingleResponse<SolicitacaoPagamentoDto>(new SolicitacaoPagamentoDto());
        }

        public SingleResponse<SolicitacaoPagamentoDto> Selecionar(int codPagamento)
        {
            try
            {
                // The parameter holds the request's own code. The row is read untracked since it
                // is only mapped.
                var solicitacao = Options.Unit.SolicitacaoPagamento.Find(codPagamento) ?? throw new DBKeyNotFoundException(codPagamento);
                return new SingleResponse<SolicitacaoPagamentoDto>(solicitacao.Map());
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new SingleResponse<SolicitacaoPagamentoDto>(false, string.Format(PadraoRes.NaoLocalizado, codPagamento));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<SolicitacaoPagamentoDto>(ex);
            }
        }

        /// <summary>
        /// Inserts the request when its code is 0, otherwise updates it; returns it as stored.
        /// </summary>
        public SingleResponse<SolicitacaoPagamentoDto> Salvar(SolicitacaoPagamentoDto dto)
        {
            // A null dto makes dto?.Codigo null, which is not 0, so it goes to Atualizar.
            var resposta = dto?.Codigo == 0 ? Inserir(dto) : Atualizar(dto);
            // A failed insert or update is returned converted, without a reload.
            if (!resposta.Success)
                return resposta.ToSingleResponse<SolicitacaoPagamentoDto>();
            // Model holds the saved code. The reload returns the row as stored, or the
            // NaoLocalizado message if it cannot be found.
            return Selecionar(resposta.Model);
        }

        /// <summary>
        /// Inserts the request, dated now when no date is given; returns its code.
        /// </summary>
        public SingleResponse<int> Inserir(SolicitacaoPagamentoDto solic)
        {
            try
            {
                solic.GetValidationResponse().ThrowWhenFalse();
                var entidade = new SOLICITACAOPAGAMENTO();
                solic.Map(entidade);
                // The key is reset after mapping so that Add assigns it, even when a caller passes
                // Inserir a dto with a non-zero code.
                entidade.CODIGO = 0;
                // An unset DATAHORA, still at its default value, is filled from
                // Options.CmdUnit.DbCmd.ObterDataHora.
                if (entidade.DATAHORA == default)
                    entidade.DATAHORA = Options.CmdUnit.DbCmd.ObterDataHora();
                // Add's result, the new key, is the response's model.
                return new SingleResponse<int>(Options.Unit.SolicitacaoPagamento.Add(entidade));
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int>(ex, PadraoRes.ErroAoSalvar);
            }
        }

        /// <summary>
        /// Updates the stored request with the given one; returns its code.
        /// </summary>
        public SingleResponse<int> Atualizar(SolicitacaoPagamentoDto solic)
        {
            try
            {
                solic.GetValidationResponse().ThrowWhenFalse();
                // The row is tracked so that the mapped values reach Modify. A missing code ends
                // in the generic catch with PadraoRes.ErroAoSalvar.
                var entidade = Options.Unit.SolicitacaoPagamento.Find(solic.Codigo, true) ?? throw new DBKeyNotFoundException(solic.Codigo);
                solic.Map(entidade);
                Options.Unit.SolicitacaoPagamento.Modify(entidade);
                return new SingleResponse<int>(entidade.CODIGO);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int>(ex, PadraoRes.ErroAoSalvar);
            }
        }

        /// <summary>
        /// Requests made in the period, newest first; the capture point (provider), transaction
        /// type and situation filter only when given.
        /// </summary>
        public ListResponse<SolicitacaoPagamentoDto> Pesquisar(string pontoCaptura, Intervalo<DateTime> periodo, string tipoTransacao, string situacao)
        {
            try
            {
                // A null period widens the search to every date. Both bounds are inclusive, so a
                // request stamped exactly at termino is included.
                var inicio = periodo?.Inicio ?? DateTime.MinValue;
                var termino = periodo?.Termino ?? DateTime.MaxValue;
                // Each null or empty criterion drops out of the filter; a given one must match
                // exactly, with pontoCaptura compared against PROVEDOR.
                var param = new EFSelectParam<SOLICITACAOPAGAMENTO>
                {
                    Filter = r => r.DATAHORA >= inicio && r.DATAHORA <= termino
                                  && (string.IsNullOrEmpty(pontoCaptura) || r.PROVEDOR == pontoCaptura)
                                  && (string.IsNullOrEmpty(tipoTransacao) || r.TIPOTRANSACAO == tipoTransacao)
                                  && (string.IsNullOrEmpty(situacao) || r.SITUACAO == situacao),
                    Order = q => q.OrderByDescending(r => r.DATAHORA)
                };
                // The order set in param returns the newest requests first, and each row is mapped
                // to a dto.
                return new ListResponse<SolicitacaoPagamentoDto>(Options.Unit.SolicitacaoPagamento.Select(param).Select(r => r.Map()).ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<SolicitacaoPagamentoDto>(ex);
            }
        }
    }
}
