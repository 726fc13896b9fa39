/*
 * One wizard answer chosen during a sale, typed by WizardTiposRespostas from the data entities. It
 * holds the item code, optional option and product detail codes, a description and receipt note, a
 * nullable quantity, the unit value and a flag marking the parent item.
 */
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Services.Pedidos.WizardModels
{
    public class WizardRespostaEscolhida
    {
        public int CodigoItem { get; set; }
        public int? CodigoOpcao { get; set; }
        public int? CodigoProdutoDetalhe { get; set; }
        public string Descricao { get; set; }
        public bool ItemPai { get; set; }
        public string ObservacaoCupom { get; set; }
        public decimal? Quantidade { get; set; }
        public WizardTiposRespostas TipoResposta { get; set; }
        public decimal ValorUnitario { get; set; }
    }
}
