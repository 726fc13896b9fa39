/*
 * Builds a Portuguese instruction line for a question from its minimum and maximum answer counts,
 * its item counts and its answer type.
 */
using Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels;

namespace Consumer.Services.V20.Produtos.Extensions
{
    public static class PerguntaExtensions
    {
        public static string ObterInstrucoes(this PerguntaModel self)
        {
            string retorno;
            // Optional only when both the answer minimum and the item minimum are zero; any
            // nonzero minimum makes it mandatory.
            string obrigatorio = (self.QtdRespostasMin == 0 && self.QtdItensMin == 0) ? "(Opcional)" : "(Obrigatório)";
            string opcao = "";
            string opcoes = "";
            if (self.QtdRespostasMin > 0)
            {
                // Singular noun for exactly one, plural otherwise; opcoes below does the same for
                // the maximum.
                opcao = self.QtdRespostasMin == 1 ? "opção" : "opções";
            }

            if (self.QtdRespostasMax > 0)
            {
                opcoes = self.QtdRespostasMax == 1 ? "opção" : "opções";
            }

            if (self.QtdRespostasMin == 0)
            {
                // With no minimum the text starts with just the label, e.g. "(Opcional)", and the
                // maximum clause below supplies the rest.
                retorno = obrigatorio ?? "";
            }
            else if (self.QtdRespostasMin != self.QtdRespostasMax)
            {
                retorno = string.Format("Escolha no mínimo {0} {1} {2}", self.QtdRespostasMin, opcao, obrigatorio);
            }
            else
            {
                retorno = string.Format("Escolha {0} {1} {2}", self.QtdRespostasMin, opcao, obrigatorio);
            }

            // The maximum clause is skipped when min equals max, since "Escolha N" already states
            // it. Min 1 and max 3 give "Escolha no mínimo 1 opção (Obrigatório) e no máximo 3
            // opções". Min 0 and max 2 give "(Opcional) Escolha no máximo 2 opções".
            if (self.QtdRespostasMax > 0 && self.QtdRespostasMin != self.QtdRespostasMax)
            {
                if (self.QtdRespostasMin > 0)
                    retorno += string.Format(" e no máximo {0} {1}", self.QtdRespostasMax, opcoes);
                else
                    retorno += string.Format(" Escolha no máximo {0} {1}", self.QtdRespostasMax, opcoes);
            }

            if (self.TipoResposta == CALVONO.Consumer.Data.Entities.WizardTiposRespostas.Multipla || self.TipoResposta == CALVONO.Consumer.Data.Entities.WizardTiposRespostas.Ficha)
            {
                if(self.QtdItensMin > 0 || self.QtdItensMax > 0 )
                {
                    retorno += ". Qtde. de itens exigido: ";
                    // A zero maximum means no upper bound, so only the minimum is shown; item min
                    // 2 and max 5 give ". Qtde. de itens exigido: entre 2 e 5".
                    if (self.QtdItensMin == self.QtdItensMax || self.QtdItensMax == 0)
                    {
                        retorno += self.QtdItensMin.ToString();
                    }
                    else
                    {
                        retorno += string.Format("entre {0} e {1}", self.QtdItensMin, self.QtdItensMax);
                    }

                }
         
            }

            return retorno;
        }
    }
}
