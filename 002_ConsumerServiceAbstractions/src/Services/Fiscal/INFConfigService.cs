/*
 * Saves and selects the fiscal note configuration of one station, keyed by a short station code.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Fiscal.NFConfigModels;

namespace Consumer.ServiceAbstractions.Services.Fiscal
{
    public interface INFConfigService
    {
        IExecutionResponse SalvarConfigEstacao(short codEstacao, NFConfigEstacao config);
        SingleResponse<NFConfigEstacao> SelecionarConfigEstacao(short codEstacao);
    }
}
