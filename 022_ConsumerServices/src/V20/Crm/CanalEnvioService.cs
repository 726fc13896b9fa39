/*
 * Reads send channels: the full list and a key/value list, both ordered by name, and a single
 * channel by code. Each method catches its own errors, logs them and returns them inside the
 * response rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using Consumer.Common.Db;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Crm;
using Consumer.ServiceAbstractions.Services.Crm.CanalEnvio;
using Consumer.Services.V20.Crm.Mappers;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Crm
{
    /// <summary>
    /// Channels campaigns are sent through (CANALENVIO).
    /// </summary>
    public class CanalEnvioService : ServiceUnit, ICanalEnvioService
    {
        public ListResponse<CanalEnvioModel> Listar()
        {
            try
            {
                var param = new EFSelectParam<CANALENVIO> { Order = q => q.OrderBy(r => r.NOME) };
                // No filter is set, so every channel row is listed.
                return new ListResponse<CanalEnvioModel>(Options.Unit.CanalEnvio.Select(param).Select(r => r.Map()).ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<CanalEnvioModel>(ex);
            }
        }

        public ListResponse<KeyValuePair<short, string>> ListarChaveValor()
        {
            try
            {
                var param = new EFSelectParam<CANALENVIO> { Order = q => q.OrderBy(r => r.NOME) };
                // MapKV turns each row into a short code paired with a string.
                return new ListResponse<KeyValuePair<short, string>>(Options.Unit.CanalEnvio.Select(param).Select(r => r.MapKV()).ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<KeyValuePair<short, string>>(ex);
            }
        }

        public SingleResponse<CanalEnvioDto> Selecionar(short codCanalEnvio)
        {
            try
            {
                // A missing code throws DBKeyNotFoundException so that it reaches the dedicated
                // catch below.
                var canal = Options.Unit.CanalEnvio.Find(codCanalEnvio) ?? throw new DBKeyNotFoundException(codCanalEnvio);
                return new SingleResponse<CanalEnvioDto>(canal.MapDto());
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                // A missing channel is logged as a plain error, not as an exception, and comes
                // back as a failed response whose message is NaoLocalizado filled with the
                // requested code.
                return new SingleResponse<CanalEnvioDto>(false, string.Format(PadraoRes.NaoLocalizado, codCanalEnvio));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<CanalEnvioDto>(ex);
            }
        }
    }
}
