/*
 * Manages customer segments and the parameter rules attached to them. Segment lists hide rows with
 * EXCLUIDOEM set, while lookups by code go through Find with no such filter. Segment saves and
 * deletes follow one pattern: validate, load the row, refuse when SISTEMA is Sim, then Modify.
 * Rules are inserted and updated without that restriction but need their segment to exist, and
 * they are removed outright. Each method turns exceptions into a failed response, and rule
 * violations return their message without being logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.Filters;
using Consumer.Common.Db;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Crm;
using Consumer.ServiceAbstractions.Services.Crm.Segmentos;
using Consumer.Services.V20.Crm.Mappers;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;

namespace Consumer.Services.V20.Crm
{
    /// <summary>
    /// Customer segments (CRMSEGMENTO) and the parameter rules that define them
    /// (CRMSEGMENTOCONFIG). The system's own segments cannot be changed or deleted; deleting a
    /// segment sets EXCLUIDOEM, deleting a rule removes it.
    /// </summary>
    public class CrmSegmentoService : ServiceUnit, ICrmSegmentoService
    {
        public ListResponse<SegmentoModel> Listar()
        {
            try
            {
                // Soft-deleted segments are left out, and the rest are ordered by name;
                // ListarChaveValor uses the same filter and order.
                var param = new EFSelectParam<CRMSEGMENTO>
                {
                    Filter = r => r.EXCLUIDOEM == null,
                    Order = q => q.OrderBy(r => r.NOME)
                };
                return new ListResponse<SegmentoModel>(Options.Unit.CrmSegmento.Select(param).Select(r => r.Map()).ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<SegmentoModel>(ex);
            }
        }

        public ListResponse<KeyValuePair<short, string>> ListarChaveValor()
        {
            try
            {
                var param = new EFSelectParam<CRMSEGMENTO>
                {
                    Filter = r => r.EXCLUIDOEM == null,
                    Order = q => q.OrderBy(r => r.NOME)
                };
                return new ListResponse<KeyValuePair<short, string>>(Options.Unit.CrmSegmento.Select(param).Select(r => r.MapKV()).ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<KeyValuePair<short, string>>(ex);
            }
        }

        public SingleResponse<SegmentoDto> Selecionar(short codSegmento)
        {
            try
            {
                // Find is not limited to live segments, so a soft-deleted segment is still
                // returned by its code.
                var segmento = Options.Unit.CrmSegmento.Find(codSegmento) ?? throw new DBKeyNotFoundException(codSegmento);
                return new SingleResponse<SegmentoDto>(segmento.MapDto());
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                // A missing segment becomes a failed response carrying NaoLocalizado with the
                // code, logged only as an error.
                return new SingleResponse<SegmentoDto>(false, string.Format(PadraoRes.NaoLocalizado, codSegmento));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<SegmentoDto>(ex);
            }
        }

        /// <summary>
        /// Inserts the segment when its code is 0, otherwise renames it; returns its code.
        /// </summary>
        public SingleResponse<short?> Salvar(SegmentoDto dto)
        {
            try
            {
                // Validation of the dto runs before the name check and before any database work.
                dto.GetValidationResponse().ThrowWhenFalse();
                if (string.IsNullOrWhiteSpace(dto.Nome))
                    throw new RuleValidationException("Informe o nome do segmento.");

                // Code 0 means a new segment, and the value Add returns is passed back as its
                // code.
                if (dto.Codigo == 0)
                {
                    var novo = new CRMSEGMENTO();
                    // Sistema is forced to false before mapping, whatever the caller sent.
                    dto.Sistema = false;
                    dto.Map(novo);
                    return new SingleResponse<short?>(Options.Unit.CrmSegmento.Add(novo));
                }

                // An update loads the row with Find(..., true) and checks SISTEMA before changing
                // anything.
                var atual = Options.Unit.CrmSegmento.Find(dto.Codigo, true) ?? throw new DBKeyNotFoundException(dto.Codigo);
                if (atual.SISTEMA == OpcoesSN.Sim)
                    throw new RuleValidationException("Segmentos do sistema não podem ser alterados.");
                // Only the name is copied on update; the other dto fields, Sistema included, are
                // ignored.
                atual.NOME = dto.Nome;
                Options.Unit.CrmSegmento.Modify(atual);
                return new SingleResponse<short?>(atual.CODIGO);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<short?>();
            }
            catch (RuleValidationException ex)
            {
                return new SingleResponse<short?>(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<short?>(ex, PadraoRes.ErroAoSalvar);
            }
        }

        public IExecutionResponse Excluir(short codSegmento)
        {
            try
            {
                // System segments are refused. Other segments are soft-deleted by stamping
                // EXCLUIDOEM with ObterDataHora, which drops them from Listar and ListarChaveValor
                // but not from Selecionar.
                var segmento = Options.Unit.CrmSegmento.Find(codSegmento, true) ?? throw new DBKeyNotFoundException(codSegmento);
                if (segmento.SISTEMA == OpcoesSN.Sim)
                    throw new RuleValidationException("Segmentos do sistema não podem ser excluídos.");
                segmento.EXCLUIDOEM = Options.CmdUnit.DbCmd.ObterDataHora();
                Options.Unit.CrmSegmento.Modify(segmento);
                return new ExecutionResponse(true, PadraoRes.ExcluidoComSucesso);
            }
            catch (RuleValidationException ex)
            {
                // A refusal returns its message without being logged as an exception.
                return new ExecutionResponse(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        public ListResponse<SegmentoConfigModel> ListarConfig(short codSegmento)
        {
            try
            {
                // No existence check is made on the segment here, and rules come back in the order
                // SelecionarPorSegmento returns them.
                var configs = Options.Unit.CrmSegmentoConfig.SelecionarPorSegmento(codSegmento);
                return new ListResponse<SegmentoConfigModel>(configs.Select(r => r.Map()).ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<SegmentoConfigModel>(ex);
            }
        }

        public SingleResponse<SegmentoConfigDto> SelecionarConfig(int codSegmentoConfig)
        {
            try
            {
                // Looks up a rule by its own code, unlike the overloads below, which search within
                // a segment.
                var config = Options.Unit.CrmSegmentoConfig.Find(codSegmentoConfig) ?? throw new DBKeyNotFoundException(codSegmentoConfig);
                return new SingleResponse<SegmentoConfigDto>(config.MapDto());
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new SingleResponse<SegmentoConfigDto>(false, string.Format(PadraoRes.NaoLocalizado, codSegmentoConfig));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<SegmentoConfigDto>(ex);
            }
        }

        /// <summary>
        /// The segment's rule for the parameter (any operator); null data when there is none.
        /// </summary>
        public SingleResponse<SegmentoConfigDto> SelecionarConfig(short codSegmento, string nomeParametro)
        {
            // A null operator makes the search accept a matching parameter with any operator.
            return SelecionarConfigInternal(codSegmento, nomeParametro, null);
        }

        /// <summary>
        /// The segment's rule for the parameter with that operator; null data when there is none.
        /// </summary>
        public SingleResponse<SegmentoConfigDto> SelecionarConfig(short codSegmento, string nomeParametro, FilterOperators filerOp)
        {
            return SelecionarConfigInternal(codSegmento, nomeParametro, filerOp);
        }

        private SingleResponse<SegmentoConfigDto> SelecionarConfigInternal(short codSegmento, string nomeParametro, FilterOperators? operador)
        {
            try
            {
                // Parameter names match ignoring case, and the operator test runs on the mapped
                // dto. Take two rules for the same parameter and a request with no operator: the
                // one SelecionarPorSegmento lists first is returned. When nothing matches, the
                // response succeeds with null data.
                var config = Options.Unit.CrmSegmentoConfig.SelecionarPorSegmento(codSegmento)
                    .Where(r => string.Equals(r.PARAMETRO, nomeParametro, StringComparison.OrdinalIgnoreCase))
                    .Select(r => r.MapDto())
                    .FirstOrDefault(r => operador == null || r.Operador == operador.Value);
                return new SingleResponse<SegmentoConfigDto>(config);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<SegmentoConfigDto>(ex);
            }
        }

        /// <summary>
        /// Inserts the rule when its code is 0, otherwise updates it; the segment must exist.
        /// Returns the rule's code.
        /// </summary>
        public SingleResponse<int?> SalvarConfig(SegmentoConfigDto dto)
        {
            try
            {
                // A valid dto, a non-blank Parametro and an existing segment are all required
                // before anything is written.
                dto.GetValidationResponse().ThrowWhenFalse();
                if (string.IsNullOrWhiteSpace(dto.Parametro))
                    throw new RuleValidationException("Informe o parâmetro do segmento.");
                // Find does not filter on EXCLUIDOEM, so a soft-deleted segment still passes this
                // check.
                if (Options.Unit.CrmSegmento.Find(dto.CodigoSegmento) == null)
                    throw new DBKeyNotFoundException(dto.CodigoSegmento);

                if (dto.Codigo == 0)
                {
                    var novo = new CRMSEGMENTOCONFIG();
                    dto.Map(novo);
                    // The value Add returns is the new rule's code.
                    return new SingleResponse<int?>(Options.Unit.CrmSegmentoConfig.Add(novo));
                }

                var atual = Options.Unit.CrmSegmentoConfig.Find(dto.Codigo, true) ?? throw new DBKeyNotFoundException(dto.Codigo);
                // On update, the dto is mapped in full onto the loaded row, unlike segment saves,
                // which only rename.
                dto.Map(atual);
                Options.Unit.CrmSegmentoConfig.Modify(atual);
                return new SingleResponse<int?>(atual.CODIGO);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<int?>();
            }
            catch (RuleValidationException ex)
            {
                return new SingleResponse<int?>(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int?>(ex, PadraoRes.ErroAoSalvar);
            }
        }

        public IExecutionResponse ExcluirConfig(int codSegmentoConfig)
        {
            try
            {
                // Existence is checked first, so an unknown code fails with DBKeyNotFoundException
                // instead of reaching Remove.
                if (Options.Unit.CrmSegmentoConfig.Find(codSegmentoConfig) == null)
                    throw new DBKeyNotFoundException(codSegmentoConfig);
                // Rules are removed outright, not soft-deleted.
                Options.Unit.CrmSegmentoConfig.Remove(codSegmentoConfig);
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
