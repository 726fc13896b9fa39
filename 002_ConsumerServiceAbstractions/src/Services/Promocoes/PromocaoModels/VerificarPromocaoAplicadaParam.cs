/*
 * Input of IPromocaoService.VerificarQtdPromocao: product detail, promotion, quantity, what to
 * check and whether option-answer items are ignored.
 */
namespace Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels
{
    public class VerificarPromocaoAplicadaParam
    {
        public int CodigoProdutoDetalhe { get; set; }
        public bool IgnorarItensOpcaoResposta { get; set; }
        public PromocaoAtiva Promocao { get; set; }
        public decimal Quantidade { get; set; }
        public TiposVerificacao TipoVerificacao { get; set; }
    }
}
