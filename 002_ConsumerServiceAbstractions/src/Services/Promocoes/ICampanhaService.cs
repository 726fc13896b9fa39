/*
 * Contract for campaign operations, each returning an execution, single or list response from
 * Consumer.CommonObjects.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Promocoes.CampanhaModels;

namespace Consumer.ServiceAbstractions.Services.Promocoes
{
    /// <summary>
    /// Loyalty campaigns of the customers: redemptions, summaries and cashback checks.
    /// </summary>
    public interface ICampanhaService
    {
        /// <summary>
        /// Posts a redemption against one campaign contact.
        /// </summary>
        IExecutionResponse LancarResgateItem(int codCampanhaContato, LancarResgateItemParam param);

        /// <summary>
        /// Summaries of one customer's campaigns of the given kind.
        /// </summary>
        ListResponse<ResumoCampanhaContato> SelecionarResumosPorTipo(int codCliente, TiposCampanhaFidelidade tipo);

        /// <summary>
        /// Check made per order.
        /// </summary>
        SingleResponse<bool> VerificarCashbackCampanha(int codPedido);

        /// <summary>
        /// Returns a list of integer codes.
        /// </summary>
        ListResponse<int> SelecionarCampanhaAtiva();
    }
}
