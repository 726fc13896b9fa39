/*
 * Describes a wizard question: its answer-count and item-count bounds, its options, and the
 * options chosen. It also checks whether those bounds force every option to be answered, each at
 * its full maximum quantity.
 */
using Consumer.Resources.Mobile.Comanda;
using CALVONO.Consumer.Data.Entities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Models
{
    public class WizardPerguntaViewModel
    {
        [Display(Name = nameof(WizardPerguntaViewModelRes.CodigoPergunta), ResourceType = typeof(WizardPerguntaViewModelRes))]
        public int CodigoPergunta { get; set; }

        [Display(Name = nameof(WizardPerguntaViewModelRes.Descricao), ResourceType = typeof(WizardPerguntaViewModelRes))]
        public string Descricao { get; set; }

        [Display(Name = nameof(WizardPerguntaViewModelRes.Instrucao), ResourceType = typeof(WizardPerguntaViewModelRes))]
        public string Instrucao { get; set; }

        [Display(Name = nameof(WizardPerguntaViewModelRes.QtdRespostaMin), ResourceType = typeof(WizardPerguntaViewModelRes))]
        public short QtdRespostaMin { get; set; }

        [Display(Name = nameof(WizardPerguntaViewModelRes.QtdRespostaMax), ResourceType = typeof(WizardPerguntaViewModelRes))]
        public short QtdRespostaMax { get; set; }

        [Display(Name = nameof(WizardPerguntaViewModelRes.QtdItensMin), ResourceType = typeof(WizardPerguntaViewModelRes))]
        public decimal QtdItensMin { get; set; }

        [Display(Name = nameof(WizardPerguntaViewModelRes.QtdItensMax), ResourceType = typeof(WizardPerguntaViewModelRes))]
        public decimal QtdItensMax { get; set; }

        [Display(Name = nameof(WizardPerguntaViewModelRes.TipoResposta), ResourceType = typeof(WizardPerguntaViewModelRes))]
        public WizardTiposRespostas TipoResposta { get; set; }

        [Display(Name = nameof(WizardPerguntaViewModelRes.ColorHex), ResourceType = typeof(WizardPerguntaViewModelRes))]
        public string ColorHex { get; set; }

        [Display(Name = nameof(WizardPerguntaViewModelRes.Opcoes), ResourceType = typeof(WizardPerguntaViewModelRes))]
        public List<WizardOpcaoViewModel> Opcoes { get; set; }

        [Display(Name = nameof(WizardPerguntaViewModelRes.OpcoesEscolhidas), ResourceType = typeof(WizardPerguntaViewModelRes))]
        public List<WizardOpcaoEscolhidaViewModel> OpcoesEscolhidas { get; set; }

        /// <summary>
        /// No member of this class sets this flag from AtendeRegrasPerguntaFechada; it is assigned
        /// separately.
        /// </summary>
        public bool Fechada { get; set; }

        public bool AtendeRegrasPerguntaFechada()
        {
            // The check fails at once for a null or empty option list, or for any option whose
            // maximum is zero or less.
            if (Opcoes == null || Opcoes.Count == 0 || Opcoes.Any(o => o.QtdItensMax <= 0))
            {
                return false;
            }

            var qtdItensMaxTotal = Opcoes.Sum(o => o.QtdItensMax);
            // The minimum and maximum answer counts must both equal the number of options, so no
            // option can be left out.
            var atendeQtdRespostaMaxMinOpcoes = QtdRespostaMin == Opcoes.Count && QtdRespostaMax == Opcoes.Count;
            // For example, options with maxima 1 and 2 sum to 3. QtdItensMin and QtdItensMax must
            // then both be 3, and the answer counts must both be 2.
            var atendeQtdItensMaxMinOpcoes = QtdItensMin == qtdItensMaxTotal && QtdItensMax == qtdItensMaxTotal;

            // Both conditions must hold. Meeting only one still leaves the user a choice.
            return atendeQtdRespostaMaxMinOpcoes && atendeQtdItensMaxMinOpcoes;
        }
    }
}
