using Consumer.Impressao;
using Consumer.Impressao.Services;
using Consumer.ServiceAbstractions.Services.Resumos;
using Consumer.Services.V20;
using CALVONO.Consumer.Mobile.App_Code;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Services
{
    /// <summary>
    /// The bill of an order for the SmartPOS, built over the mobile app's service factory. The POS
    /// has no local printer settings, so the text is laid out with the default columns.
    /// </summary>
    public class GerenciadorCupomV2 : IGerenciadorCupomV2
    {
        public CupomSettings CriarCupomSettings()
        {
            return new CupomSettings
            {
                ResumirTotal = ConfiguracaoFlyweight.GetImpressaoConfig().ResumirTotalItens
            };
        }

        public ResumoContaParam CriarResumoContaParam()
        {
            return new ResumoContaParam { IncluirCabecalho = true };
        }

        public CupomContaV2 CriarCupomConta(CupomSettings settings)
        {
            return new CupomContaV2(AppFacade.CriarServiceFactory(), settings);
        }

        public GerenciadorConteudoTexto CriarGerenciadorConteudoTexto(CupomBaseV2 cupom, bool ignorarImagens)
        {
            return new GerenciadorConteudoTexto(cupom, ignorarImagens);
        }
    }
}
