/*
 * Maps a Firebird.CONFIGNFCE row of short-coded switches, server address and port, credentials,
 * dates and tip-product settings, with navigations to lookup and product entities. No property is
 * Required, so validation applies only the StringLength limits, and a null string passes them.
 */
namespace CALVONO.Consumer.Data.Entities {
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.CONFIGNFCE")]
    public partial class CONFIGNFCE
    {
        public short UTILIZANFCE { get; set; }

        public short AMBIENTE { get; set; }

        public short REGIMETRIBUTARIO { get; set; }

        [StringLength(50)]
        public string ENDERECOSERVIDOR { get; set; }

        /// <summary>
        /// At most four characters, so "8080" fits and a five-character value such as "65535" fails
        /// validation.
        /// </summary>
        [StringLength(4)]
        public string PORTASERVIDOR { get; set; }

        public short MODELODOCUMENTOFISCAL { get; set; }

        [StringLength(344)]
        public string ASSINATURAAPLICATIVO { get; set; }

        public Nullable<short> CREDENCIADORACARTAO { get; set; }

        /// <summary>
        /// The column type is date, so only the calendar day is stored and any time of day on the
        /// value is not kept.
        /// </summary>
        [Column(TypeName = "date")]
        public Nullable<System.DateTime> DATAINICIALUSO { get; set; }

        public Nullable<int> VERSAOSAT { get; set; }

        public short HABILITAITEMGORJETA { get; set; }

        public int LIMITEPERCENTUALGORJETA { get; set; }

        public Nullable<int> PRODUTOGORJETA { get; set; }

        public Nullable<int> PRODUTOGORJETAEXCEDENTE { get; set; }

        [StringLength(36)]
        public string CHAVEACESSOVALIDADOR { get; set; }

        public short FUSOHORARIOAUTOMATICO { get; set; }

        /// <summary>
        /// CODIGO is the key even though it sits among the other columns; the Key attribute decides
        /// the key, not the order of declaration.
        /// </summary>
        [Key]
        public short CODIGO { get; set; }

        public short UTILIZANFE { get; set; }

        public short AMBIENTENFE { get; set; }

        [StringLength(14)]
        public string CNPJESCRITORIOCONTABIL { get; set; }

        public Nullable<System.DateTime> ULTIMAATUALIZACAONEVERSTOP { get; set; }

        [StringLength(15)]
        public string FORMACALCICMSDESON { get; set; }

        public short GRAVACPFCNPJPEDIDO { get; set; }

        [StringLength(500)]
        public string INFORMACAOCOMPLEMENTARNF { get; set; }

        public short EMITENFVIACOMPONENTE { get; set; }

        /// <summary>
        /// CSCTOKEN and CSCID carry no StringLength, so validation sets no length limit on them.
        /// </summary>
        public string CSCTOKEN { get; set; }

        public string CSCID { get; set; }

        public short EMITENFAUTOMATICO { get; set; }
    
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual CREDENCIADORACARTAO CREDENCIADORACARTAO1 { get; set; }
        /// <summary>
        /// PRODUTOS and PRODUTOS1 are two separate references to the same entity type. Each is its
        /// own relationship, so setting one does not affect the other.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual PRODUTOS PRODUTOS { get; set; }
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual PRODUTOS PRODUTOS1 { get; set; }
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual REGIMETRIBUTARIO REGIMETRIBUTARIO1 { get; set; }
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual VERSAOSAT VERSAOSAT1 { get; set; }
    }
}
