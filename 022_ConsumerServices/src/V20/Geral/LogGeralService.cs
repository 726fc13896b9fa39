/*
 * Writes LOGGERAL entries and returns the value given by Options.Unit.LogGeral.Add as the
 * response. Both Criar overloads build the entity, validate it and add it. Any exception is logged
 * and returned as an error response. The overloads differ in how much of the input they check and
 * shorten.
 */
using System;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services.Geral.LogGeralModels;

namespace Consumer.Services.V20.Geral;

public class LogGeralService : ServiceUnit, ILogGeralService
{
    public SingleResponse<long> Criar(NovoLogParam param)
    {
        try
        {
            param.GetValidationResponse().ThrowWhenFalse();

            // Without Momento, the server's date and time from ObterDataHoraServidor is used.
            // ORIGEM and DESCRICAO pass through LadoEsquerdo with limits of 255 and 300.
            LOGGERAL db = new LOGGERAL
            {
                DATAHORAOPERACAO = param.Momento ?? Options.Unit.Db.ObterDataHoraServidor(),
                ORIGEM = param.Origem.LadoEsquerdo(255),
                CODIGOORIGEM = param.CodigoOrigem,
                DESCRICAO = param.Descricao.LadoEsquerdo(300),
                CODIGOUSUARIOLOGIN = param.CodigoUsuario
            };

            db.GetValidationResponse().ThrowWhenFalse();

            return new SingleResponse<long>(Options.Unit.LogGeral.Add(db));
        }
        catch (ResponseException rex)
        {
            Logger?.WriteException(rex);
            return rex.Response.ToSingleResponse<long>();
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            return new SingleResponse<long>(ex);
        }
    }

    /// <summary>
    /// This overload skips parameter validation and keeps origem as given, without LadoEsquerdo. It
    /// stores CODIGOORIGEM as 0 and no user, so only the entity's own validation checks the row
    /// before Add.
    /// </summary>
    public SingleResponse<long> Criar(string origem, string descricao)
    {
        try
        {
            LOGGERAL db = new LOGGERAL
            {
                DATAHORAOPERACAO = Options.Unit.Db.ObterDataHoraServidor(),
                ORIGEM = origem,
                CODIGOORIGEM = 0L,
                DESCRICAO = descricao.LadoEsquerdo(300),
                CODIGOUSUARIOLOGIN = null
            };

            db.GetValidationResponse().ThrowWhenFalse();

            return new SingleResponse<long>(Options.Unit.LogGeral.Add(db));
        }
        catch (ResponseException rex)
        {
            Logger?.WriteException(rex);
            return rex.Response.ToSingleResponse<long>();
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            return new SingleResponse<long>(ex);
        }
    }
}
