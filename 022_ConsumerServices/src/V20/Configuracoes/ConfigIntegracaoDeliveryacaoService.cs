/*
 * Reads and updates a per-machine delivery configuration record, looked up by machine id through
 * Options.Unit.AppDeliveryConfig, and exposes its two flags, ONLINE and INICIARONLINE, as queries
 * and toggles. Both toggles first make sure a record exists through AddOrUpdate, then select it
 * again, set the flag and save it. Turning INICIARONLINE on also clears that flag on the records
 * the repository returns for other machines. Every public method catches any exception, logs it
 * through Logger when one is set, and returns an error response instead of throwing.
 */
using System;
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Configuracoes;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Configuracoes
{
    public class ConfigIntegracaoDeliveryacaoService : ServiceUnit, IConfigIntegracaoDeliveryacaoService
    {
        #region [ IMPLEMENTAÇÕES ]
        /// <summary>
        /// Upserts the machine's record. When Selecionar returns null, it adds a new row with
        /// DATAINSERT set to local time. Otherwise it stamps DATAUPDATE and saves the row. Nothing
        /// is returned, so callers select the record again after this call.
        /// </summary>
        private void AddOrUpdate(string maquinaId)
        {
            var item = Options.Unit.AppDeliveryConfig.Selecionar(maquinaId);
            if (item == null)
            {
                item = new APPDELIVERYCONFIG
                {
                    MAQUINAID = maquinaId,
                    DATAINSERT = DateTime.Now
                };
                Options.Unit.AppDeliveryConfig.Add(item);
            }
            else
            {
                item.DATAUPDATE = DateTime.Now;
                Options.Unit.AppDeliveryConfig.Modify(item);
            }
        }
        public SingleResponse<bool?> IsOnline(string maquinaId)
        {
            SingleResponse<bool?> response;

            try
            {
                var item = Options.Unit.AppDeliveryConfig.Selecionar(maquinaId);

                if (item is null)
                {
                    // A missing record gives an unsuccessful response with a message, which
                    // callers can tell apart from a successful response carrying false.
                    response = new SingleResponse<bool?>(false, "Configuração não disponível");
                }
                else
                {
                    bool result = false;

                    // Only a value equal to true yields true. Any other stored value maps to
                    // false.
                    if (item?.ONLINE == true)
                    {
                        result = true;
                    }

                    response = new SingleResponse<bool?>(result);
                }
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<bool?>(ex);
            }

            return response;
        }

        public SingleResponse<bool?> IsIniciarOnline(string maquinaId)
        {
            SingleResponse<bool?> response;

            try
            {
                var item = Options.Unit.AppDeliveryConfig.Selecionar(maquinaId);

                if (item is null)
                {
                    // Same missing-record rule as IsOnline: an unsuccessful response with a
                    // message, not a plain false.
                    response = new SingleResponse<bool?>(false, "Configuração não disponível");
                }
                else
                {
                    bool result = false;

                    if (item?.INICIARONLINE == true)
                    {
                        result = true;
                    }

                    response = new SingleResponse<bool?>(result);
                }
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<bool?>(ex);
            }

            return response;
        }

        public IExecutionResponse ToggleOnline(string maquinaId, bool online)
        {
            IExecutionResponse response;

            try
            {
                // After the upsert a row should exist, so the select below normally finds it, and
                // the flag is written with a second Modify.
                AddOrUpdate(maquinaId);

                var item = Options.Unit.AppDeliveryConfig.Selecionar(maquinaId);

                if (item is not null)
                {
                    item.ONLINE = online;
                    Options.Unit.AppDeliveryConfig.Modify(item);
                }

                response = new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }

            return response;
        }

        public IExecutionResponse ToggleIniciarOnline(string maquinaId, bool iniciar)
        {
            IExecutionResponse response;

            try
            {
                AddOrUpdate(maquinaId);

                var item = Options.Unit.AppDeliveryConfig.Selecionar(maquinaId);

                if (item is not null)
                {
                    // desativando as configurações de outras máquinas se for iniciar
                    if (iniciar)
                    {
                        var outrasMaquinas = Options.Unit.AppDeliveryConfig.SelecionarOutrasMaquinas(maquinaId);

                        foreach (var maquina in outrasMaquinas)
                        {
                            maquina.INICIARONLINE = false;
                            Options.Unit.AppDeliveryConfig.Modify(maquina);
                        }
                    }

                    // Set after the other machines are cleared, so this machine's record ends with
                    // the requested value.
                    item.INICIARONLINE = iniciar;
                    Options.Unit.AppDeliveryConfig.Modify(item);
                }

                response = new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }

            return response;
        }

        public IExecutionResponse DesativarOutrasMaquinas(string maquinaId)
        {
            IExecutionResponse response;

            try
            {
                // Clears ONLINE on each record returned for the other online machines. An empty
                // result still reports Success = true.
                var outrasMaquinas = Options.Unit.AppDeliveryConfig.SelecionarOutrasMaquinasOnline(maquinaId);

                foreach (var maquina in outrasMaquinas)
                {
                    maquina.ONLINE = false;
                    Options.Unit.AppDeliveryConfig.Modify(maquina);
                }

                response = new ExecutionResponse() { Success = true };
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }

            return response;
        }

        public IExecutionResponse DesativarMonitor(string maquinaId, bool resetarIniciarOnline)
        {
            IExecutionResponse response;

            try
            {
                // Unlike the toggles, this does not create a record. When none exists, nothing
                // changes and the response still reports success.
                var item = Options.Unit.AppDeliveryConfig.Selecionar(maquinaId);

                if (item is not null)
                {
                    // ONLINE is always cleared. INICIARONLINE is cleared only when the caller asks
                    // for it, so a machine can go offline and still keep its start-online
                    // preference.
                    if (resetarIniciarOnline) item.INICIARONLINE = false;

                    item.ONLINE = false;
                    Options.Unit.AppDeliveryConfig.Modify(item);
                }

                response = new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }

            return response;
        }

        public SingleResponse<bool?> ExistemOutrasMaquinasOnline(string maquinaId)
        {
            try
            {
                // The check is done entirely in the repository, and its boolean result is wrapped
                // as-is in a successful response.
                var response = Options.Unit.AppDeliveryConfig.VerificarOutrasMaquinasOnline(maquinaId);
                return new SingleResponse<bool?>(response);
            }
            catch (Exception e)
            {

                Logger?.WriteException(e);
                return new SingleResponse<bool?>(e);
            }
        }
        #endregion
    }
}
