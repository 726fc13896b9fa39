/*
 * Manages notifications and their per-station readings: creating them without duplicating an
 * active tag, marking them read, deleting them, expiring them by tag and listing those a station
 * has not read. Every timestamp comes from Options.CmdUnit.DbCmd.ObterDataHora, so expiry checks
 * use that clock. A notification counts as active while EXPIRAEM is not earlier than that time.
 * Public methods catch exceptions and map them to responses, while the private helpers throw and
 * leave that to their callers.
 */
using System;
using System.Data;
using System.Linq;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Geral.NotificacaoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Geral;

public class NotificacaoService : ServiceUnit, INotificacaoService, ILoggable
{
    /// <summary>
    /// True when a notification with this tag is unexpired and has no reading from any station. One
    /// that a single station has already read no longer blocks a new insert.
    /// </summary>
    private bool ExisteNotificacaoAtivaPorTag(string tag)
    {
        DateTime agora = Options.CmdUnit.DbCmd.ObterDataHora();
        var param = new EFFilterParam<NOTIFICACAO>
        {
            Filter = r => r.TAG == tag &&
                         r.EXPIRAEM >= agora &&
                         !r.NOTIFICACAOLEITURA.Any()
        };
        return Options.Unit.Notificacao.Exists(param);
    }

    /// <summary>
    /// Validates the input, maps it, stamps INSERIDAEM with the database time and then validates
    /// the entity. Validation failures throw and are turned into responses by Inserir.
    /// </summary>
    private int InserirInternal(NovaNotificacaoInfo dto)
    {
        dto.GetValidationResponse().ThrowWhenFalse();
        NOTIFICACAO db = new NOTIFICACAO();
        Mappers.MapperNotificacao.Map(dto, db);
        db.INSERIDAEM = Options.CmdUnit.DbCmd.ObterDataHora();
        db.GetValidationResponse().ThrowWhenFalse();
        return Options.Unit.Notificacao.Add(db);
    }

    public IExecutionResponse Inserir(NovaNotificacaoInfo info)
    {
        IExecutionResponse resp;
        try
        {
            // With a non-empty tag, an active notification with the same tag makes the call return
            // success without inserting, so repeated inserts for one tag leave a single active
            // notification. A null or empty tag always inserts.
            if (!string.IsNullOrEmpty(info.Tag) && ExisteNotificacaoAtivaPorTag(info.Tag))
            {
                return new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
            }

            InserirInternal(info);
            resp = new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
        }
        catch (ResponseException rex)
        {
            Logger?.WriteResponse(rex.Response);
            resp = rex.Response;
        }
        catch (DataException dex)
        {
            Logger?.WriteException(dex);
            resp = DbErrorHandler.HandleException(dex);
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            resp = new ExecutionResponse(ex);
        }

        return resp;
    }

    /// <summary>
    /// Builds one reading for a notification and station, stamped with the database time.
    /// MarcarComoLida checks for an existing reading before calling it.
    /// </summary>
    private int MarcarLidaInternal(int codNotificacao, LeituraNotificacaoParam param)
    {
        NOTIFICACAOLEITURA db = new NOTIFICACAOLEITURA
        {
            CODIGONOTIFICACAO = codNotificacao,
            CODIGOESTACAO = param.CodigoEstacao,
            CODIGOUSUARIO = param.CodigoUsuario
        };
        db.INSERIDAEM = Options.CmdUnit.DbCmd.ObterDataHora();
        db.GetValidationResponse().ThrowWhenFalse();
        return Options.Unit.NotificacaoLeitura.Add(db);
    }

    public IExecutionResponse MarcarComoLida(int codNotificacao, LeituraNotificacaoParam param)
    {
        IExecutionResponse resp;
        try
        {
            // Both keys are checked before any reading is written. A missing one raises
            // DBKeyNotFoundException, which the catch blocks below turn into a response.
            NOTIFICACAO dbNotificacao = Options.Unit.Notificacao.Find(codNotificacao, false);
            if (dbNotificacao == null)
            {
                throw new DBKeyNotFoundException(codNotificacao);
            }

            ESTACAO dbEstacao = Options.Unit.Estacao.Find(param.CodigoEstacao, false);
            if (dbEstacao == null)
            {
                throw new DBKeyNotFoundException(param.CodigoEstacao);
            }

            EFFilterParam<NOTIFICACAOLEITURA> filtro = new EFFilterParam<NOTIFICACAOLEITURA>
            {
                Filter = r => r.CODIGONOTIFICACAO == codNotificacao &&
                              r.CODIGOESTACAO == param.CodigoEstacao
            };

            // At most one reading per notification and station is added here, whatever the user. A
            // repeat returns success with a message instead of adding a second row.
            if (Options.Unit.NotificacaoLeitura.Exists(filtro))
            {
                resp = new ExecutionResponse(true, "Leitura já realizada para esta estação.");
                return resp;
            }

            MarcarLidaInternal(codNotificacao, param);
            resp = new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
        }
        catch (ResponseException rex)
        {
            Logger?.WriteResponse(rex.Response);
            resp = rex.Response;
        }
        catch (DataException dex)
        {
            Logger?.WriteException(dex);
            resp = DbErrorHandler.HandleException(dex);
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            resp = new ExecutionResponse(ex);
        }

        return resp;
    }

    public IExecutionResponse Excluir(int codigo)
    {
        IExecutionResponse resp;
        try
        {
            // Readings are removed one by one before the notification itself, so none is left
            // pointing through CODIGONOTIFICACAO to a removed code.
            var codsLeitura = Options.Unit.NotificacaoLeitura.ListarCodigosPorNotificacao(codigo);
            foreach (int codEntidade in codsLeitura)
            {
                Options.Unit.NotificacaoLeitura.Remove(codEntidade);
            }

            Options.Unit.Notificacao.Remove(codigo);
            resp = new ExecutionResponse(true, PadraoRes.ExcluidoComSucesso);
        }
        catch (Exception ex)
        {
            // Any failure becomes an error response with ErroAoExcluir and, unlike the other
            // methods, is not logged.
            resp = new ExecutionResponse(ex, PadraoRes.ErroAoExcluir);
        }

        return resp;
    }

    public IExecutionResponse ExpirarPorTag(string tag)
    {
        // A null or empty tag is rejected before the database is touched.
        if (string.IsNullOrEmpty(tag))
        {
            return new ExecutionResponse(false, "A tag da notificação deve ser informada.");
        }

        IExecutionResponse resp;
        try
        {
            DateTime agora = Options.CmdUnit.DbCmd.ObterDataHora();

            // Expiring sets EXPIRAEM to the current time on each still-active match. For example,
            // one due to expire in an hour gets the current time instead, and later checks, whose
            // time is after that, no longer treat it as active.
            EFSelectParam<NOTIFICACAO> filtro = new EFSelectParam<NOTIFICACAO>
            {
                Filter = r => r.TAG == tag &&
                              r.EXPIRAEM >= agora
            };

            foreach (NOTIFICACAO dbNotificacao in Options.Unit.Notificacao.Select(filtro))
            {
                dbNotificacao.EXPIRAEM = agora;

                Options.Unit.Notificacao.Modify(dbNotificacao);
            }

            resp = new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
        }
        catch (DataException dex)
        {
            Logger?.WriteException(dex);
            resp = DbErrorHandler.HandleException(dex);
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            resp = new ExecutionResponse(ex, PadraoRes.ErroAoSalvar);
        }

        return resp;
    }

    public ListResponse<NotificacaoInfo> Pesquisar(short codEstacao)
    {
        // This call is outside the try, so an exception here reaches the caller instead of
        // becoming a ListResponse.
        DateTime agora = Options.CmdUnit.DbCmd.ObterDataHora();

        ListResponse<NotificacaoInfo> resp;
        try
        {
            // Keeps unexpired notifications that this station has not read, with the oldest insert
            // first. The first half of the Or is covered by the second, since a notification with
            // no readings has none from codEstacao.
            EFSelectParam<NOTIFICACAO> filtro = new EFSelectParam<NOTIFICACAO>
            {
                Order = r => r.OrderBy(s => s.INSERIDAEM),
                Filter = r => r.EXPIRAEM >= agora &&
                              (r.NOTIFICACAOLEITURA.Any() == false ||
                               r.NOTIFICACAOLEITURA.Any(s => s.CODIGOESTACAO == codEstacao) == false)
            };

            var notificacoes = Options.Unit.Notificacao.Select(filtro);

            var listaMapeada = new System.Collections.Generic.List<NotificacaoInfo>();
            // An empty result still gives a successful response with an empty list.
            foreach (var db in notificacoes)
            {
                var info = Mappers.MapperNotificacao.Map(db);
                listaMapeada.Add(info);
            }

            resp = new ListResponse<NotificacaoInfo>(listaMapeada);
        }
        catch (ResponseException rex)
        {
            Logger?.WriteResponse(rex.Response);
            resp = rex.Response.ToListResponse<NotificacaoInfo>();
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            resp = new ListResponse<NotificacaoInfo>(ex);
        }

        return resp;
    }
}
