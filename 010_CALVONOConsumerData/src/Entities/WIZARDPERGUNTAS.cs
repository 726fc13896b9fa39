/*
 * Maps a wizard question in the Firebird WIZARDPERGUNTAS table, with minimum and maximum answer
 * counts and item quantities, its options in WIZARDOPCOES and the WIZARD rows that use it.
 * TipoResposta classifies the question from one of its live options. ColorName turns that class
 * into a colour name. Both depend on WIZARDOPCOES, and on the option's PRODUTODETALHE and PRODUTOS
 * chain, being loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [MetadataType(typeof(WizardPerguntasMetadata))]
    [Table("Firebird.WIZARDPERGUNTAS")]
    public class WIZARDPERGUNTAS
    {
        [NotMapped]
        public WizardTiposRespostas TipoResposta
        {
            get
            {
                // Only the first option in collection order without DATADELETE decides the type;
                // the other options are not checked.
                var opcao = this.WIZARDOPCOES.FirstOrDefault(f => !f.DATADELETE.HasValue);

                if (opcao != null)
                {
                    if (opcao.CODIGOPRODUTODETALHE.HasValue)
                    {
                        // Product type codes 1 or 5 give Produto, and 3 gives Complemento. Any
                        // other code gives NaoDefinido. An option with no product detail gives
                        // Observacao, and a question with no live option gives NaoDefinido.
                        if (opcao.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 1 || opcao.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 5)
                            return WizardTiposRespostas.Produto;

                        if (opcao.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 3)
                            return WizardTiposRespostas.Complemento;

                        return WizardTiposRespostas.NaoDefinido;
                    }

                    return WizardTiposRespostas.Observacao;
                }

                return WizardTiposRespostas.NaoDefinido;
            }
        }

        [NotMapped]
        public string ColorName
        {
            get
            {
                // Observacao gives Gold, Complemento gives DeepSkyBlue, Produto gives LimeGreen,
                // and anything else gives DimGray. Each comparison reads TipoResposta again, which
                // repeats the option lookup up to three times.
                if (TipoResposta == WizardTiposRespostas.Observacao)
                    return "Gold";

                if (TipoResposta == WizardTiposRespostas.Complemento)
                    return "DeepSkyBlue";

                if (TipoResposta == WizardTiposRespostas.Produto)
                    return "LimeGreen";

               return "DimGray";
            }
        }

        public WIZARDPERGUNTAS()
        {
            // Both collections start empty, so options and wizard links can be added before
            // saving.
            this.WIZARD = new HashSet<WIZARD>();
            this.WIZARDOPCOES = new HashSet<WIZARDOPCOES>();
        }

        [Key]
        public int CODIGO { get; set; }
        [Required]
        [StringLength(80)]
        public string DESCRICAO { get; set; }
        public short QTDRESPOSTASMIN { get; set; }
        public short QTDRESPOSTASMAX { get; set; }
        public decimal QTDITENSMIN { get; set; }
        public decimal QTDITENSMAX { get; set; }
        public DateTime DATAINSERT { get; set; }
        public DateTime? DATAUPDATE { get; set; }
        public DateTime? DATADELETE { get; set; }
        [StringLength(36)]
        public string CODIGOGUID { get; set; }
        /// <summary>
        /// Moment the row was last sent to the online catalogue; null while still pending.
        /// </summary>
        public DateTime? ULTIMOENVIOEM { get; set; }

        public virtual ICollection<WIZARD> WIZARD { get; set; }
        public virtual ICollection<WIZARDOPCOES> WIZARDOPCOES { get; set; }
    }

    /// <summary>
    /// Empty, so it adds no metadata to WIZARDPERGUNTAS.
    /// </summary>
    public class WizardPerguntasMetadata
    { }
}
