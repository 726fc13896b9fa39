/*
 * Reactivates failed fiscal XML records, then sets the SincFiscalUltimaNFCeConsolidada and
 * SincFiscalUltimaNFeConsolidada parameters to 0, and reports the outcome as one execution
 * response. Each step throws on failure, so a failed reactivation skips both resets, and steps
 * already done are not undone. The unit options created for the XML service are disconnected in
 * finally, even on error.
 */
using System;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Fiscal;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Consumer.ServiceAbstractions.Services.Configuracoes;
using CALVONO.Common;

namespace Consumer.Services.V20.Fiscal
{
    /// <summary>
    ///     Hub de serviços relacionados ao fiscal.
    /// </summary>
    public class FiscalHubService : HubService, IFiscalHubService
    {
        public IExecutionResponse ReativarFalhas()
        {
            IExecutionResponse response;
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                Factory.CriarNFXmlService(unitOptions).ReativarFalhas().ThrowWhenFalse();

                // The configuration service is not given unitOptions, unlike the XML service
                // above.
                var configService = Factory.CriarConfiguracaoService();
                configService.Salvar(ParametrosEnum.SincFiscalUltimaNFCeConsolidada, 0).ThrowWhenFalse();
                configService.Salvar(ParametrosEnum.SincFiscalUltimaNFeConsolidada, 0).ThrowWhenFalse();

                response = new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
            return response;
        }
    }
}
