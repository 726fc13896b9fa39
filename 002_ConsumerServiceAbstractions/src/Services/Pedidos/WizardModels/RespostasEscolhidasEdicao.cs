/*
 * Chosen wizard answer as loaded for editing an item. The option and question codes are nullable,
 * while the parent detail, item and product detail codes are plain ints, so they default to zero
 * when unset.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.WizardModels
{
    public class RespostasEscolhidasEdicao
    {
        public int CodigoDetalhePai { get; set; }
        public int CodigoItem { get; set; }
        public int? CodigoOpcao { get; set; }
        public int? CodigoPergunta { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        public string Descricao { get; set; }
        public decimal Quantidade { get; set; }
    }
}
