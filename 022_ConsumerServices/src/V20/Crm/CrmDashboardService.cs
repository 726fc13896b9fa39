/*
 * Produces CRM dashboard figures from command queries on CrmCmd. There is a period summary that
 * merges send and order statistics, and there is a per-day conversion list. Errors are logged and
 * returned in the response.
 */
using System;
using System.Linq;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.RepositoriesCmd.CrmCmd;
using Consumer.ServiceAbstractions.Services.Crm;
using Consumer.ServiceAbstractions.Services.Crm.Dashboard;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Crm
{
    /// <summary>
    /// Figures of the CRM dashboard: campaign reach and the orders that followed the sends.
    /// </summary>
    public class CrmDashboardService : ServiceUnit, ICrmDashboardService
    {
        public SingleResponse<ResumoCampanhaModel> ResumirPeriodo(ResumoCampanhaParam param)
        {
            try
            {
                // Both queries take the same interval. A null result from either becomes zeros in
                // the model, so an empty period yields an all-zero summary rather than an error.
                var envio = Options.CmdUnit.CrmCmd.SelecionarInfoCampanhaEnvio(param.Invervalo);
                var pedido = Options.CmdUnit.CrmCmd.SelecionarInfoCampanhaPedido(param.Invervalo);

                return new SingleResponse<ResumoCampanhaModel>(new ResumoCampanhaModel
                {
                    CampanhasAtivas = envio?.NumeroCampanhas ?? 0,
                    NumeroSegmentos = envio?.NumeroSegmentos ?? 0,
                    ClientesImpactados = envio?.NumeroClientes ?? 0,
                    NumeroPedidos = pedido?.NumeroPedidos ?? 0,
                    ValorFaturamento = pedido?.SomaValorTotal ?? 0
                });
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ResumoCampanhaModel>(ex);
            }
        }

        /// <summary>
        /// Sends and resulting orders per day from InicioEm; an order counts when it comes within
        /// DiasValidade days of the send.
        /// </summary>
        public ListResponse<InfoConversaoData> ObterInfoConversaoPeriodo(EnvioConversaoParam param)
        {
            try
            {
                // Rows pass through as returned. A null result gives a response built from a null
                // list, because dados?.ToList() yields null.
                var dados = Options.CmdUnit.CrmCmd.SelecionarConversaoPeriodo(param.InicioEm, param.DiasValidade);
                return new ListResponse<InfoConversaoData>(dados?.ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<InfoConversaoData>(ex);
            }
        }
    }
}
