/*
 * Declares CRM dashboard queries: a campaign summary for a period and a list of conversion info
 * for a period, each driven by its own parameter object.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Crm.Dashboard;
using Consumer.ServiceAbstractions.RepositoriesCmd.CrmCmd;

namespace Consumer.ServiceAbstractions.Services.Crm
{
    public interface ICrmDashboardService
    {
        SingleResponse<ResumoCampanhaModel> ResumirPeriodo(ResumoCampanhaParam param);
        ListResponse<InfoConversaoData> ObterInfoConversaoPeriodo(EnvioConversaoParam param);
    }
}
