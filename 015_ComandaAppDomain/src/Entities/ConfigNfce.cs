/*
 * Maps a table of fiscal document settings to a class keyed by a short Id, with each property
 * bound to a named column. Several short and int settings carry fixed defaults from their
 * initializers. Five navigation properties link to related entities through ForeignKey attributes
 * that name id properties declared in this class.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("CONFIGNFCE")]
    public class ConfigNfce
    {
        [Key]
        [Column("CODIGO")]
        public short Id { get; set; }

        /// <summary>
        /// Non-nullable short columns without an initializer, like this one, read as zero until
        /// assigned.
        /// </summary>
        [Column("UTILIZANFCE")]
        public short UseNfce { get; set; }

        [Column("REGIMETRIBUTARIO")]
        public short TaxRegimeId { get; set; }

        [Column("CREDENCIADORACARTAO")]
        public short? CardCredentialId { get; set; }

        [Column("DATAINICIALUSO")]
        public DateTime? InitialUseDate { get; set; }

        [Column("VERSAOSAT")]
        public int? SatVersionId { get; set; }

        [Column("HABILITAITEMGORJETA")]
        public short EnableTipItem { get; set; }

        [Column("PRODUTOGORJETA")]
        public int? TipProductId { get; set; }

        [Column("PRODUTOGORJETAEXCEDENTE")]
        public int? ExcessTipProductId { get; set; }

        [Column("UTILIZANFE")]
        public short UseNfe { get; set; }

        [Column("ULTIMAATUALIZACAONEVERSTOP")]
        public DateTime? LastNeverStopUpdate { get; set; }

        [Column("GRAVACPFCNPJPEDIDO")]
        public short SaveCpfCnpjOrder { get; set; }

        [Column("EMITENFVIACOMPONENTE")]
        public short IssueNfeViaComponent { get; set; }

        [Column("CNPJESCRITORIOCONTABIL")]
        [StringLength(14)]
        public string? AccountingOfficeCnpj { get; set; }

        [Column("ENDERECOSERVIDOR")]
        [StringLength(50)]
        public string? ServerAddress { get; set; }

        [Column("CNPJCREDENCIADORACARTAO")]
        [StringLength(14)]
        public string? CardCredentialCnpj { get; set; }

        [Column("PORTASERVIDOR")]
        [StringLength(4)]
        public string? ServerPort { get; set; }

        [Column("ASSINATURAAPLICATIVO")]
        [StringLength(344)]
        public string? ApplicationSignature { get; set; }

        [Column("CHAVEACESSOVALIDADOR")]
        [StringLength(36)]
        public string? ValidatorAccessKey { get; set; }

        [Column("INFORMACAOCOMPLEMENTARNF")]
        [StringLength(500)]
        public string? ComplementaryNfInfo { get; set; }

        [Column("FORMACALCICMSDESON")]
        [StringLength(15)]
        public string? IcmsExemptionCalculationMethod { get; set; }

        [Column("CSCTOKEN")]
        [StringLength(50)]
        public string? CscToken { get; set; }

        [Column("CSCID")]
        [StringLength(15)]
        public string? CscId { get; set; }

        /// <summary>
        /// These initializer values apply to instances built in code; rows loaded later overwrite
        /// them by assignment.
        /// </summary>
        [Column("AMBIENTE")]
        public short Environment { get; set; } = 2;

        [Column("MODELODOCUMENTOFISCAL")]
        public short FiscalDocumentModel { get; set; } = 1;

        /// <summary>
        /// The tip percentage limit defaults to 10, and this class performs no range check, so any
        /// int can be stored.
        /// </summary>
        [Column("LIMITEPERCENTUALGORJETA")]
        public int TipPercentageLimit { get; set; } = 10;

        [Column("FUSOHORARIOAUTOMATICO")]
        public short AutomaticTimezone { get; set; } = 1;

        [Column("AMBIENTENFE")]
        public short NfeEnvironment { get; set; } = 2;

        [Column("EMITENFAUTOMATICO")]
        public short AutomaticNfeIssue { get; set; } = 1;

        /// <summary>
        /// CardCredentialId is nullable, so this link is optional and the navigation stays null
        /// when the id is null.
        /// </summary>
        [ForeignKey("CardCredentialId")]
        public virtual CardCredential? CardCredential { get; set; }

        /// <summary>
        /// Two separate foreign keys point to the Product type, and each is named explicitly so the
        /// two links stay distinct.
        /// </summary>
        [ForeignKey("TipProductId")]
        public virtual Product? TipProduct { get; set; }

        [ForeignKey("ExcessTipProductId")]
        public virtual Product? ExcessTipProduct { get; set; }

        /// <summary>
        /// TaxRegimeId is a non-nullable short, so it always holds a key value, but the navigation
        /// is still nullable because it is null until loaded or assigned.
        /// </summary>
        [ForeignKey("TaxRegimeId")]
        public virtual TaxRegime? TaxRegime { get; set; }

        [ForeignKey("SatVersionId")]
        public virtual SatVersion? SatVersion { get; set; }
    }
}
