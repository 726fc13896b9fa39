/*
 * Carries separate print situations for the bill and the kitchen, plus an optional logged contact
 * code.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoImpressaoModels
{
    public class ImpressaoCombinadaParam
    {
        public int? CodigoContatoLogado { get; set; }
        public SituacoesImpressao SituacaoConta { get; set; }
        public SituacoesImpressao SituacaoCozinha { get; set; }
    }
}
