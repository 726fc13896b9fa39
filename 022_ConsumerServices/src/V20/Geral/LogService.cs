/*
 * Writes rows to the LOG table: Criar builds a new entry from a parameter object, and Salvar
 * inserts or updates from a full DTO. Both validate first through
 * GetValidationResponse().ThrowWhenFalse(). A failed validation raises ResponseException, whose
 * response is logged and handed back with the caller's data type. Missing operation times come
 * from the database clock.
 */
using System;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Geral.LogModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;

namespace Consumer.Services.V20.Geral
{
    /// <summary>
    /// Log of sensitive order operations (LOG): who did it, who authorised it and why.
    /// </summary>
    public class LogService : ServiceUnit, ILogService
    {
        /// <summary>
        /// Records the operation at the database time; without an authorising administrator the
        /// user is recorded as such. Returns the new log code.
        /// </summary>
        public SingleResponse<int> Criar(NovoLogParam param)
        {
            try
            {
                // On failure this throws ResponseException, which the first catch turns back into
                // the validation response typed as int.
                param.GetValidationResponse().ThrowWhenFalse();

                // A zero order or item code is stored as null, so 0 means "not tied to an order or
                // item". A null admin falls back to the logged-in user, so CODIGOUSUARIOADMIN is
                // filled whenever CodigoUsuario is.
                var log = new LOG
                {
                    CODIGOPEDIDO = param.CodigoPedido == 0 ? (int?)null : param.CodigoPedido,
                    CODIGOITEMPEDIDO = param.CodigoItemPedido == 0 ? (int?)null : param.CodigoItemPedido,
                    CODIGOUSUARIOLOGIN = param.CodigoUsuario,
                    CODIGOUSUARIOADMIN = param.CodigoUsuarioAdmin ?? param.CodigoUsuario,
                    MOTIVO = param.Motivo,
                    DATAHORAOPERACAO = Options.CmdUnit.DbCmd.ObterDataHora()
                };

                return new SingleResponse<int>(Options.Unit.Log.Add(log));
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int>(ex);
            }
        }

        /// <summary>
        /// Inserts the log when its code is 0, otherwise updates the stored one; returns it as saved.
        /// </summary>
        public SingleResponse<LogDto> Salvar(LogDto dto)
        {
            try
            {
                dto.GetValidationResponse().ThrowWhenFalse();

                var log = dto.MapObject<LOG>();
                // Code 0 means insert. An operation time sent in the DTO is kept; otherwise the
                // database time is used.
                if (log.CODIGO == 0)
                {
                    if (log.DATAHORAOPERACAO == null)
                        log.DATAHORAOPERACAO = Options.CmdUnit.DbCmd.ObterDataHora();
                    // Add's return value is written back, so the returned DTO carries the new
                    // code.
                    log.CODIGO = Options.Unit.Log.Add(log);
                }
                else
                {
                    // On update, every DTO property is copied by name onto the stored row, and the
                    // database clock does not fill the operation time on this path. A missing code
                    // throws DBKeyNotFoundException, which ends in the general catch.
                    var atual = Options.Unit.Log.Find(log.CODIGO, true);
                    if (atual == null)
                        throw new Consumer.Common.Db.DBKeyNotFoundException(log.CODIGO);
                    dto.CopyPropertiesTo(atual);
                    Options.Unit.Log.Modify(atual);
                    log = atual;
                }

                // The row as saved is mapped back, so the caller sees the stored values.
                return new SingleResponse<LogDto>(log.MapObject<LogDto>());
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<LogDto>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<LogDto>(ex);
            }
        }
    }
}
