/*
 * Maintains discount coupons and their weekly validity slots. ListarAgendaInternal is the one
 * query for a coupon's live slots, ordered by weekday and start time, and it feeds both listings
 * and coupon deletion. Saves validate, insert when the code is 0 or update otherwise, keep the
 * original insert date and stamp the time from ObterDataHora. Deletes only set DATADELETE;
 * deleting a coupon also stamps each of its live slots and clears ATIVO. Coupon names must be
 * unique per origin, ignoring case and deleted coupons.
 */
using System;
using System.Linq;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using Consumer.Common.Db;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Cupons;
using Consumer.ServiceAbstractions.Services.Financas.CupomModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;

namespace Consumer.Services.V20.Financas
{
    /// <summary>
    /// Discount coupons (CUPOM) and the weekly slots they are valid in (CUPOMAGENDA). Deleting
    /// sets DATADELETE; deleting a coupon also deletes its slots.
    /// </summary>
    public class CupomService : ServiceUnit, ICupomService
    {
        public SingleResponse<CupomModel> Selecionar(int codCupom)
        {
            try
            {
                // Find is not limited to live coupons, so a deleted coupon is still returned by
                // its code.
                var cupom = Options.Unit.Cupom.Find(codCupom) ?? throw new DBKeyNotFoundException(codCupom);
                return new SingleResponse<CupomModel>(cupom.Map());
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new SingleResponse<CupomModel>(false, string.Format(PadraoRes.NaoLocalizado, codCupom));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<CupomModel>(ex);
            }
        }

        private IQueryable<CUPOMAGENDA> ListarAgendaInternal(int codCupom)
        {
            // Only the coupon's live slots count, ordered by weekday first and then by start hour
            // within the day.
            var param = new EFSelectParam<CUPOMAGENDA>
            {
                Filter = r => r.CODIGOCUPOM == codCupom && r.DATADELETE == null,
                Order = q => q.OrderBy(r => r.DIASEMANA).ThenBy(r => r.HORAINICIO)
            };
            return Options.Unit.CupomAgenda.Select(param).AsQueryable();
        }

        public ListResponse<CupomAgendaModel> ListarAgenda(int codCupom)
        {
            try
            {
                // ToList runs the query before Map, so mapping happens on rows already loaded.
                return new ListResponse<CupomAgendaModel>(ListarAgendaInternal(codCupom).ToList().Select(r => r.Map()).ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<CupomAgendaModel>(ex);
            }
        }

        public ListResponse<CupomAgendaExibicaoModel> ListarAgendaExibicao(int codCupom)
        {
            try
            {
                // Returns the same slots as ListarAgenda, mapped with MapExibicao instead.
                return new ListResponse<CupomAgendaExibicaoModel>(ListarAgendaInternal(codCupom).ToList().Select(r => r.MapExibicao()).ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<CupomAgendaExibicaoModel>(ex);
            }
        }

        /// <summary>
        /// True when no other live coupon of the same origin uses the name (case ignored).
        /// </summary>
        public SingleResponse<bool> ValidarNome(int codCupom, string nome, string origem)
        {
            try
            {
                // Inverts the existence check, so true means the name is free.
                return new SingleResponse<bool>(!ExisteNomeInternal(codCupom, nome, origem));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }
        }

        private bool ExisteNomeInternal(int codCupom, string nome, string origem)
        {
            // A null name becomes empty. The search name is trimmed and uppercased, while stored
            // names are only uppercased, so "promo " matches a stored "Promo".
            var nomeBusca = (nome ?? string.Empty).Trim().ToUpper();
            return Options.Unit.Cupom.Exists(new EFFilterParam<CUPOM>
            {
                Filter = r => r.CODIGO != codCupom && r.DATADELETE == null && r.NOME.ToUpper() == nomeBusca
                              && (origem == null || r.ORIGEM == origem)
            });
        }

        /// <summary>
        /// Inserts the coupon when its code is 0, otherwise updates it; the name must be free and
        /// the validity must end after it starts. Returns the coupon as stored.
        /// </summary>
        public SingleResponse<CupomModel> Salvar(CupomModel dto)
        {
            try
            {
                dto.GetValidationResponse().ThrowWhenFalse();
                // An end equal to the start passes; only an end earlier than the start is refused.
                if (dto.ValidadeFim < dto.ValidadeInicio)
                    throw new RuleValidationException("O fim da validade deve ser posterior ao início.");
                if (ExisteNomeInternal(dto.Codigo, dto.Nome, dto.Origem))
                    throw new RuleValidationException($"Já existe um cupom com o nome '{dto.Nome}'.");

                // One timestamp serves every date written by this save.
                var agora = Options.CmdUnit.DbCmd.ObterDataHora();
                CUPOM cupom;
                if (dto.Codigo == 0)
                {
                    cupom = new CUPOM();
                    dto.DataInsert = agora;
                    dto.DataUpdate = null;
                    dto.DataDelete = null;
                    dto.Map(cupom);
                    // The value Add returns is stored as CODIGO, so the returned model carries the
                    // new code.
                    cupom.CODIGO = Options.Unit.Cupom.Add(cupom);
                }
                else
                {
                    cupom = Options.Unit.Cupom.Find(dto.Codigo, true) ?? throw new DBKeyNotFoundException(dto.Codigo);
                    // DATAINSERT is saved before mapping and restored after it, so a date carried
                    // by the dto cannot overwrite the original insert date.
                    var inseridoEm = cupom.DATAINSERT;
                    dto.Map(cupom);
                    cupom.DATAINSERT = inseridoEm;
                    cupom.DATAUPDATE = agora;
                    Options.Unit.Cupom.Modify(cupom);
                }

                // The response maps the entity back, so it reflects the stored codes and dates
                // rather than the input dto.
                return new SingleResponse<CupomModel>(cupom.Map());
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<CupomModel>();
            }
            catch (RuleValidationException ex)
            {
                return new SingleResponse<CupomModel>(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<CupomModel>(ex, PadraoRes.ErroAoSalvar);
            }
        }

        /// <summary>
        /// Inserts the slot when its code is 0, otherwise updates it; the start must come before
        /// the end. Returns the slot as stored.
        /// </summary>
        public SingleResponse<CupomAgendaModel> SalvarAgenda(CupomAgendaModel dto)
        {
            try
            {
                dto.GetValidationResponse().ThrowWhenFalse();
                // Equal hours are refused as well: a slot whose start equals its end fails.
                if (dto.HoraInicio >= dto.HoraFim)
                    throw new RuleValidationException("A hora de início deve ser anterior à hora de término.");
                // The coupon is looked up with Find, which does not exclude deleted coupons.
                if (Options.Unit.Cupom.Find(dto.CodigoCupom) == null)
                    throw new DBKeyNotFoundException(dto.CodigoCupom);

                var agora = Options.CmdUnit.DbCmd.ObterDataHora();
                CUPOMAGENDA agenda;
                if (dto.Codigo == 0)
                {
                    agenda = new CUPOMAGENDA();
                    dto.DataInsert = agora;
                    dto.DataUpdate = null;
                    dto.DataDelete = null;
                    dto.Map(agenda);
                    // As with coupons, the code from Add is written back so that the response
                    // carries it.
                    agenda.CODIGO = Options.Unit.CupomAgenda.Add(agenda);
                }
                else
                {
                    agenda = Options.Unit.CupomAgenda.Find(dto.Codigo, true) ?? throw new DBKeyNotFoundException(dto.Codigo);
                    // The original insert date survives the mapping, and DATAUPDATE takes the
                    // current stamp.
                    var inseridoEm = agenda.DATAINSERT;
                    dto.Map(agenda);
                    agenda.DATAINSERT = inseridoEm;
                    agenda.DATAUPDATE = agora;
                    Options.Unit.CupomAgenda.Modify(agenda);
                }

                return new SingleResponse<CupomAgendaModel>(agenda.Map());
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<CupomAgendaModel>();
            }
            catch (RuleValidationException ex)
            {
                return new SingleResponse<CupomAgendaModel>(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<CupomAgendaModel>(ex, PadraoRes.ErroAoSalvar);
            }
        }

        public IExecutionResponse Excluir(int codCupom)
        {
            try
            {
                var cupom = Options.Unit.Cupom.Find(codCupom, true) ?? throw new DBKeyNotFoundException(codCupom);
                var agora = Options.CmdUnit.DbCmd.ObterDataHora();

                // Only the live slots from ListarAgendaInternal are touched, and each is stamped
                // with the same time as the coupon before the coupon itself is modified.
                foreach (var agenda in ListarAgendaInternal(codCupom).ToList())
                {
                    agenda.DATADELETE = agora;
                    Options.Unit.CupomAgenda.Modify(agenda);
                }

                cupom.DATADELETE = agora;
                // Besides getting the deletion date, the coupon is also marked inactive.
                cupom.ATIVO = false;
                Options.Unit.Cupom.Modify(cupom);
                return new ExecutionResponse(true, PadraoRes.ExcluidoComSucesso);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        public IExecutionResponse ExcluirAgenda(int codCupomAgenda)
        {
            try
            {
                var agenda = Options.Unit.CupomAgenda.Find(codCupomAgenda, true) ?? throw new DBKeyNotFoundException(codCupomAgenda);
                // Only this slot is stamped; its coupon is left unchanged.
                agenda.DATADELETE = Options.CmdUnit.DbCmd.ObterDataHora();
                Options.Unit.CupomAgenda.Modify(agenda);
                return new ExecutionResponse(true, PadraoRes.ExcluidoComSucesso);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }
    }
}
