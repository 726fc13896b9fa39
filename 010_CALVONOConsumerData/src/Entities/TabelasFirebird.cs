/*
 * Entity Framework mapping classes for tables whose names carry the Firebird prefix. They cover
 * stored fiscal-document files, weekly schedule slots, tax classification codes, CRM campaign
 * sends and per-client CRM figures. Each class names its key with [Key], and virtual navigation
 * properties link rows to related entities such as PEDIDOS, ESTACAO, AGENDA and CONTATOS.
 * StringLength and Required attributes limit text columns and are checked by Entity Framework
 * validation.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// The file body in CONTEUDOARQUIVO has no length limit, unlike NOMEARQUIVO, which is required
    /// and limited to 255 characters.
    /// </summary>
    [Table("Firebird.NFXML")]
    public class NFXML
    {
        [Key]
        public long CODIGO { get; set; }

        public System.DateTime INSERIDOEM { get; set; }

        public short CODIGOESTACAO { get; set; }

        public short MODELODOCUMENTOFISCAL { get; set; }

        public short SITUACAONF { get; set; }

        [Required]
        [StringLength(255)]
        public string NOMEARQUIVO { get; set; }

        /// <summary>
        /// Nullable, so a document can exist without an order; the PEDIDOS navigation is then null.
        /// </summary>
        public int? CODIGOPEDIDO { get; set; }

        public System.DateTime? PROCESSADOEM { get; set; }

        public System.DateTime? ULTIMATENTATIVAEM { get; set; }

        public short? NUMEROTENTATIVA { get; set; }

        [StringLength(255)]
        public string OBSERVACAO { get; set; }

        public string CONTEUDOARQUIVO { get; set; }

        public virtual ESTACAO ESTACAO { get; set; }

        public virtual PEDIDOS PEDIDOS { get; set; }

        public virtual SITUACAONFCE SITUACAONFCE { get; set; }
    }

    /// <summary>
    /// HORAINICIO and HORAFIM hold times of day as TimeSpan values.
    /// </summary>
    [Table("Firebird.AGENDADIA")]
    public class AGENDADIA
    {
        [Key]
        public int CODIGO { get; set; }

        public short CODIGOAGENDA { get; set; }

        public short DIASEMANA { get; set; }

        public System.TimeSpan HORAINICIO { get; set; }

        public System.TimeSpan HORAFIM { get; set; }

        public System.DateTime INSERIDOEM { get; set; }

        public System.DateTime? ALTERADOEM { get; set; }

        /// <summary>
        /// Nullable; it holds a time only for rows marked as deleted.
        /// </summary>
        public System.DateTime? EXCLUIDOEM { get; set; }

        public virtual AGENDA AGENDA { get; set; }
    }

    [Table("Firebird.CLASSIFICACAOTRIBUTARIAIBSCBS")]
    public class CLASSIFICACAOTRIBUTARIAIBSCBS
    {
        public CLASSIFICACAOTRIBUTARIAIBSCBS()
        {
            // The collection starts empty, so related rows can be added to a new instance without
            // a null check.
            this.CONFIGICMS = new HashSet<CONFIGICMS>();
        }

        /// <summary>
        /// The key is a string of up to 6 characters, so the caller must supply it.
        /// </summary>
        [Key]
        [StringLength(6)]
        public string CODIGO { get; set; }

        [StringLength(255)]
        public string DESCRICAO { get; set; }

        /// <summary>
        /// Computed by the database, so Entity Framework never writes it and reads it back after
        /// saving.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [StringLength(258)]
        public string CODIGODESCRICAO { get; set; }

        [StringLength(3)]
        public string CODIGOSTIBSCBS { get; set; }

        public virtual ICollection<CONFIGICMS> CONFIGICMS { get; set; }

        public virtual SITUACAOTRIBUTARIAIBSCBS SITUACAOTRIBUTARIAIBSCBS { get; set; }
    }

    [Table("Firebird.CRMCAMPANHAENVIO")]
    public class CRMCAMPANHAENVIO
    {
        [Key]
        public int CODIGO { get; set; }

        public int CODIGOCRMCAMPANHA { get; set; }

        public int CODIGOCLIENTE { get; set; }

        /// <summary>
        /// Required here, whereas CRMCAMPANHACLIENTE.ENVIADOEM can be null.
        /// </summary>
        public System.DateTime ENVIADOEM { get; set; }

        public virtual CRMCAMPANHA CRMCAMPANHA { get; set; }
    }

    [Table("Firebird.CRMCLIENTE")]
    public class CRMCLIENTE
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int CODIGO { get; set; }

        public System.DateTime ATUALIZADOEM { get; set; }

        public System.DateTime? ULTIMAMENSAGEMEM { get; set; }

        public System.DateTime? BLOQUEIOMENSAGEMEM { get; set; }

        public System.DateTime? ULTIMOPEDIDOEM { get; set; }

        public int? QUANTIDADEPEDIDO { get; set; }

        public decimal? VALORTICKETMEDIO { get; set; }

        public int? MEDIADIASENTREPEDIDO { get; set; }

        public short? VERSAOREG { get; set; }

        public short? VERSAOSINC { get; set; }

        public int? CODIGOPRODUTODETALHEPREFERIDO { get; set; }

        public int? QUANTIDADETOTALPEDIDO { get; set; }

        public decimal? VALORTOTALPEDIDO { get; set; }

        public virtual CONTATOS CLIENTE { get; set; }
    }

    [Table("Firebird.CRMCAMPANHACLIENTE")]
    public class CRMCAMPANHACLIENTE
    {
        [Key]
        public int CODIGO { get; set; }

        public int CODIGOCRMCAMPANHA { get; set; }

        public int CODIGOCLIENTE { get; set; }

        /// <summary>
        /// Stays null for a campaign client row that has no send time.
        /// </summary>
        public System.DateTime? ENVIADOEM { get; set; }

        public System.DateTime? EXCLUIDOEM { get; set; }

        public virtual CRMCAMPANHA CRMCAMPANHA { get; set; }

        public virtual CONTATOS CLIENTE { get; set; }
    }
}
