/*
 * Manages campaign types with the same rules as segments. Lists hide types with EXCLUIDOEM set and
 * are ordered by name, lookups by code include deleted types, and types whose SISTEMA is Sim can
 * be neither renamed nor deleted. Saving inserts or renames, deleting stamps EXCLUIDOEM, and
 * VerificarAtivo reports a three-state status. Errors come back inside the responses, and rule
 * violations return their message without logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using Consumer.Common.Db;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Crm;
using Consumer.ServiceAbstractions.Services.Crm.TipoCampanha;
using Consumer.Services.V20.Crm.Mappers;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;

namespace Consumer.Services.V20.Crm
{
    /// <summary>
    /// Campaign types (CRMTIPOCAMPANHA). The system's own types cannot be changed or deleted;
    /// deleting sets EXCLUIDOEM.
    /// </summary>
    public class CrmTipoCampanhaService : ServiceUnit, ICrmTipoCampanhaService
    {
        public ListResponse<TipoCampanhaModel> Listar()
        {
            try
            {
                // Soft-deleted types are excluded; both list methods use the same filter and the
                // same name order.
                var param = new EFSelectParam<CRMTIPOCAMPANHA>
                {
                    Filter = r => r.EXCLUIDOEM == null,
                    Order = q => q.OrderBy(r => r.NOME)
                };
                return new ListResponse<TipoCampanhaModel>(Options.Unit.CrmTipoCampanha.Select(param).Select(r => r.Map()).ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<TipoCampanhaModel>(ex);
            }
        }

        public ListResponse<KeyValuePair<short, string>> ListarChaveValor()
        {
            try
            {
                var param = new EFSelectParam<CRMTIPOCAMPANHA>
                {
                    Filter = r => r.EXCLUIDOEM == null,
                    Order = q => q.OrderBy(r => r.NOME)
                };
                return new ListResponse<KeyValuePair<short, string>>(Options.Unit.CrmTipoCampanha.Select(param).Select(r => r.MapKV()).ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<KeyValuePair<short, string>>(ex);
            }
        }

        public SingleResponse<TipoCampanhaDto> Selecionar(short codTipoCampanha)
        {
            try
            {
                // Find ignores EXCLUIDOEM, so deleted types are still returned by code.
                var tipo = Options.Unit.CrmTipoCampanha.Find(codTipoCampanha) ?? throw new DBKeyNotFoundException(codTipoCampanha);
                return new SingleResponse<TipoCampanhaDto>(tipo.MapDto());
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                // A missing type is logged as an error and returned as a failure carrying
                // NaoLocalizado with the code.
                return new SingleResponse<TipoCampanhaDto>(false, string.Format(PadraoRes.NaoLocalizado, codTipoCampanha));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<TipoCampanhaDto>(ex);
            }
        }

        /// <summary>
        /// Inserts the type when its code is 0, otherwise renames it; returns its code.
        /// </summary>
        public SingleResponse<short?> Salvar(TipoCampanhaDto dto)
        {
            try
            {
                // The dto is validated and a non-blank name is required before the database is
                // touched.
                dto.GetValidationResponse().ThrowWhenFalse();
                if (string.IsNullOrWhiteSpace(dto.Nome))
                    throw new RuleValidationException("Informe o nome do tipo de campanha.");

                // Code 0 inserts: Sistema is forced to false before mapping, and the value Add
                // returns becomes the response's code.
                if (dto.Codigo == 0)
                {
                    var novo = new CRMTIPOCAMPANHA();
                    dto.Sistema = false;
                    dto.Map(novo);
                    return new SingleResponse<short?>(Options.Unit.CrmTipoCampanha.Add(novo));
                }

                // Updating a system type is refused before any change; otherwise only NOME is
                // copied from the dto.
                var atual = Options.Unit.CrmTipoCampanha.Find(dto.Codigo, true) ?? throw new DBKeyNotFoundException(dto.Codigo);
                if (atual.SISTEMA == OpcoesSN.Sim)
                    throw new RuleValidationException("Tipos de campanha do sistema não podem ser alterados.");
                atual.NOME = dto.Nome;
                Options.Unit.CrmTipoCampanha.Modify(atual);
                return new SingleResponse<short?>(atual.CODIGO);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<short?>();
            }
            catch (RuleValidationException ex)
            {
                // A rule violation returns its message as a failed response and is not logged.
                return new SingleResponse<short?>(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<short?>(ex, PadraoRes.ErroAoSalvar);
            }
        }

        public IExecutionResponse Excluir(short codTipoCampanha)
        {
            try
            {
                // System types are refused. Other types keep their row and get EXCLUIDOEM from
                // ObterDataHora, so they drop out of both lists but stay reachable by code.
                var tipo = Options.Unit.CrmTipoCampanha.Find(codTipoCampanha, true) ?? throw new DBKeyNotFoundException(codTipoCampanha);
                if (tipo.SISTEMA == OpcoesSN.Sim)
                    throw new RuleValidationException("Tipos de campanha do sistema não podem ser excluídos.");
                tipo.EXCLUIDOEM = Options.CmdUnit.DbCmd.ObterDataHora();
                Options.Unit.CrmTipoCampanha.Modify(tipo);
                return new ExecutionResponse(true, PadraoRes.ExcluidoComSucesso);
            }
            catch (RuleValidationException ex)
            {
                return new ExecutionResponse(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// True while the type is not deleted; null when it does not exist.
        /// </summary>
        public SingleResponse<bool?> VerificarAtivo(short codTipoCampanha)
        {
            try
            {
                // Find also returns deleted rows, which is what lets this method tell a deleted
                // type (false) from a missing one (null).
                var tipo = Options.Unit.CrmTipoCampanha.Find(codTipoCampanha);
                // A type with EXCLUIDOEM set gives false and one without it gives true. An unknown
                // code gives null data in a successful response.
                return new SingleResponse<bool?>(tipo == null ? (bool?)null : tipo.EXCLUIDOEM == null);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool?>(ex);
            }
        }
    }
}
