/*
 * Question as used for sale: color, instructions and a WizardTiposRespostas answer type. The
 * answer count limits are int here, where PerguntaCadastroDto holds them as short. The item
 * quantity limits stay decimal.
 */
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels
{
    public class PerguntaModel
    {
        public int Codigo { get; set; }
        public string Cor { get; set; }
        public string Descricao { get; set; }
        public string Instrucoes { get; set; }
        public decimal QtdItensMax { get; set; }
        public decimal QtdItensMin { get; set; }
        public int QtdRespostasMax { get; set; }
        public int QtdRespostasMin { get; set; }
        public WizardTiposRespostas TipoResposta { get; set; }
    }
}
