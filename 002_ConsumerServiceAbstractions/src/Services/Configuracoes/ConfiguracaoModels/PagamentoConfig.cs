/*
 * Payment settings held as two booleans; each is false unless a caller sets it.
 */
namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    public class PagamentoConfig
    {
        public bool ExigirInfoPagtoCartaoPix { get; set; }
        public bool HabilitaPagamentoPrevisto { get; set; }
    }
}
