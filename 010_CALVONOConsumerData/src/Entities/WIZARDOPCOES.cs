/*
 * Maps an answer option of a wizard question in the Firebird WIZARDOPCOES table. An option either
 * points to a product detail through CODIGOPRODUTODETALHE or carries free text in OBSERVACAO. It
 * also has quantity fields and an optional promotional price. The three computed properties branch
 * on whether CODIGOPRODUTODETALHE has a value. When it does, they read the PRODUTODETALHE
 * navigation, so that navigation must be available whenever the code is set.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [MetadataType(typeof(WizardOpcoesMetadata))]
    [Table("Firebird.WIZARDOPCOES")]
    public class WIZARDOPCOES
    {
        [NotMapped]
        public string RespostaDescricao
        {
            get
            {
                // With no product detail the option text is OBSERVACAO. Otherwise it is the
                // product detail's NomeExtendidoTamanho.
                if (!this.CODIGOPRODUTODETALHE.HasValue)
                    return OBSERVACAO;
                
                return this.PRODUTODETALHE.NomeExtendidoTamanho;
            }
        }

        public string PrecoDescricao
        {
            get
            {
                // "n2" formats with the current culture. With PRECOVENDA 10 and PRECOPROMO 8 under
                // pt-BR this gives "De 10,00 por 8,00". A promotion of 12 gives only "12,00", and
                // no promotion gives "10,00". An option with no product detail gives "".
                if (this.CODIGOPRODUTODETALHE.HasValue)
                {
                    if (PRECOPROMO == null)
                        return this.PRODUTODETALHE.PRECOVENDA.ToString("n2");
                    else
                    {
                        if (PRECOPROMO < this.PRODUTODETALHE.PRECOVENDA && PRECOPROMO != null)
                            return "De " + this.PRODUTODETALHE.PRECOVENDA.ToString("n2") + " por " + PRECOPROMO.Value.ToString("n2");
                        else
                            return PRECOPROMO.Value.ToString("n2");
                    }
                }
                return "";
            }
        }

        public decimal? PrecoVenda
        {
            get
            {
                // PRECOPROMO is returned whenever it is set, even when it is above PRECOVENDA.
                // PrecoDescricao shows both prices only when the promotion is lower.
                if (this.CODIGOPRODUTODETALHE.HasValue)
                {
                    if (PRECOPROMO == null)
                        return this.PRODUTODETALHE.PRECOVENDA;
                    else
                    {
                        return PRECOPROMO;
                    }
                }
                return null;
            }
        }

        [Key]
        public int CODIGO { get; set; }
        public int CODIGOWIZARDPERGUNTA { get; set; }
        public int? CODIGOPRODUTODETALHE { get; set; }
        [StringLength(40)]
        public string OBSERVACAO { get; set; }
        [StringLength(40)]
        public string OBSERVACAOCUPOM { get; set; }
        public decimal QTDMIN { get; set; }
        public decimal QTDMAX { get; set; }
        public decimal MULTIPLODE { get; set; }
        public decimal? PRECOPROMO { get; set; }
        [StringLength(255)]
        public string DESCRICAO { get; set; }
        public DateTime DATAINSERT { get; set; }
        public DateTime? DATAUPDATE { get; set; }
        public DateTime? DATADELETE { get; set; }
        /// <summary>
        /// Thirty-six characters fit a GUID in its hyphenated text form.
        /// </summary>
        [StringLength(36)]
        public string CODIGOGUID { get; set; }
        /// <summary>
        /// Moment the row was last sent to the online catalogue; null while still pending.
        /// </summary>
        public DateTime? ULTIMOENVIOEM { get; set; }

        public virtual PRODUTODETALHE PRODUTODETALHE { get; set; }
        public virtual WIZARDPERGUNTAS WIZARDPERGUNTAS { get; set; }
    }

    /// <summary>
    /// Empty, so it adds no metadata to WIZARDOPCOES.
    /// </summary>
    public class WizardOpcoesMetadata
    { }
}
