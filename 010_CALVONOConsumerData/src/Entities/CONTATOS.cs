/*
 * Maps the CONTATOS table in schema Firebird to the contact entity: name, phones, address,
 * documents, current-account credit settings, coordinates and notes, plus navigations to orders,
 * payments, deliveries, call history and more. MetadataType lets ContatosMetadata add annotations
 * to these properties. Two NotMapped properties build display strings from NOME and FONEPRINCIPAL
 * in memory and never touch the database.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;

    [Table("Firebird.CONTATOS")]
    [MetadataType(typeof(ContatosMetadata))]
    public partial class CONTATOS
    {
        /// <summary>
        /// Every collection except CRMCAMPANHACLIENTE starts empty here, so a new contact can take
        /// related rows at once. CRMCAMPANHACLIENTE stays null on an instance built with new until
        /// Entity Framework sets it.
        /// </summary>
        public CONTATOS()
        {
            this.CAMPANHACONTATO = new HashSet<CAMPANHACONTATO>();
            this.CONTACORRENTE = new HashSet<CONTACORRENTE>();
            this.DELIVERY = new HashSet<DELIVERY>();
            this.HISTORICOCHAMADAS = new HashSet<HISTORICOCHAMADAS>();
            HISTORICOCHAMADAS1 = new HashSet<HISTORICOCHAMADAS>();
            this.IFOODPEDIDOEVENTO = new HashSet<IFOODPEDIDOEVENTO>();
            this.ITENSPEDIDO = new HashSet<ITENSPEDIDO>();
            ITENSPEDIDOENTREGUE = new HashSet<ITENSPEDIDO>();
            ITENSPEDIDOPRODUZIDO = new HashSet<ITENSPEDIDO>();
            this.PAGAMENTOS = new HashSet<PAGAMENTOS>();
            this.PEDIDOS = new HashSet<PEDIDOS>();
            PEDIDOSCOLABORADOR = new HashSet<PEDIDOS>();
            PEDIDOSFIADO = new HashSet<PEDIDOS>();
            this.USUARIOS = new HashSet<USUARIOS>();
            this.CLIENTEINTEGRACAO = new HashSet<CLIENTEINTEGRACAO>();
            ENDERECOS = new HashSet<ENDERECO>();
            this.ITEMPEDIDOFICHA = new HashSet<ITEMPEDIDOFICHA>();
            this.CONTATOTAG = new HashSet<CONTATOTAG>();
            this.CONTATOFUNCAO = new HashSet<CONTATOFUNCAO>();
        }

        [Key]
        public int CODIGO { get; set; }

        [StringLength(80)]
        public string NOME { get; set; }

        [StringLength(15)]
        public string FONEPRINCIPAL { get; set; }

        [StringLength(15)]
        public string FONERECADOS { get; set; }

        [StringLength(15)]
        public string FONECELULAR { get; set; }

        [StringLength(80)]
        public string ENDERECO { get; set; }

        [StringLength(60)]
        public string BAIRRO { get; set; }

        [StringLength(50)]
        public string CIDADE { get; set; }

        [StringLength(10)]
        public string CEP { get; set; }

        [StringLength(2)]
        public string UF { get; set; }

        [StringLength(2)]
        public string TIPO { get; set; }

        [StringLength(80)]
        public string EMAIL { get; set; }

        /// <summary>
        /// This column is stored with the date type, so any time of day is dropped; null is
        /// allowed.
        /// </summary>
        [Column(TypeName = "date")]
        public DateTime? DATADELETE { get; set; }

        [StringLength(20)]
        public string CNPJOUCPF { get; set; }

        [StringLength(20)]
        public string RGOUIE { get; set; }

        public int? CODIGOTAXAENTREGA { get; set; }

        [Column(TypeName = "date")]
        public DateTime? DATANASCIMENTO { get; set; }

        /// <summary>
        /// The limit and the current balance are non-nullable decimals, so a contact always has
        /// both, and they are zero on a new instance until set.
        /// </summary>
        public decimal LIMITECREDITOCONTACORRENTE { get; set; }

        /// <summary>
        /// This is a required one-character flag; null or empty fails validation on save, so new
        /// contacts must set it.
        /// </summary>
        [Required]
        [StringLength(1)]
        public string BLOQUEARVENDAAPOSLIMITE { get; set; }

        public decimal SALDOATUALCONTACORRENTE { get; set; }

        public int COMISSAOCOLABORADOR { get; set; }

        public int? CODIGOCLIENTEORIGEM { get; set; }

        [StringLength(1)]
        public string SEXO { get; set; }

        [Column(TypeName = "date")]
        public DateTime? DATAINSERT { get; set; }

        /// <summary>
        /// LAT and LON are nullable doubles, so a contact can lack coordinates; check both before
        /// using them.
        /// </summary>
        public double? LAT { get; set; }

        public double? LON { get; set; }

        [StringLength(150)]
        public string COMPLEMENTO { get; set; }

        [StringLength(250)]
        public string REFERENCIA { get; set; }

        public int? CODIGOMUNICIPIO { get; set; }

        [StringLength(10)]
        public string NUMERO { get; set; }
        public short? CONTRIBUINTEICMS { get; set; }

        [StringLength(1)]
        public string ARQUIVARFIADO { get; set; }

        public short? VERSAOREG { get; set; }

        public short? VERSAOSINC { get; set; }

        public short? CODIGOTIPODOCUMENTODESTINATARIO { get; set; }

        public short ICMSDESONDIMINUIVALORNF { get; set; }

        [StringLength(255)]
        public string WHATSAPPID { get; set; }

        [StringLength(1000)]
        public string OBSERVACAO { get; set; }

        public int? CODIGOCONTATOPRINCIPAL { get; set; }

        public virtual ICollection<CAMPANHACONTATO> CAMPANHACONTATO { get; set; }

        public virtual CLIENTEORIGEM CLIENTEORIGEM { get; set; }

        public virtual ENTREGADOR ENTREGADOR { get; set; }

        public virtual ICollection<CONTACORRENTE> CONTACORRENTE { get; set; }

        public virtual TAXAENTREGA TAXAENTREGA { get; set; }
        public virtual CRMCLIENTE CRMCLIENTE { get; set; }
        public virtual ICollection<DELIVERY> DELIVERY { get; set; }

        /// <summary>
        /// Collections of the same element type are separate relationships, each needing its own
        /// foreign key mapping so Entity Framework can tell them apart: two of HISTORICOCHAMADAS,
        /// three of ITENSPEDIDO and three of PEDIDOS.
        /// </summary>
        public virtual ICollection<HISTORICOCHAMADAS> HISTORICOCHAMADAS { get; set; }

        public virtual ICollection<HISTORICOCHAMADAS> HISTORICOCHAMADAS1 { get; set; }

        public virtual ICollection<IFOODPEDIDOEVENTO> IFOODPEDIDOEVENTO { get; set; }

        public virtual ICollection<ITENSPEDIDO> ITENSPEDIDO { get; set; }

        public virtual ICollection<ITENSPEDIDO> ITENSPEDIDOENTREGUE { get; set; }

        public virtual ICollection<ITENSPEDIDO> ITENSPEDIDOPRODUZIDO { get; set; }

        public virtual ICollection<PAGAMENTOS> PAGAMENTOS { get; set; }

        public virtual ICollection<PEDIDOS> PEDIDOS { get; set; }

        public virtual ICollection<PEDIDOS> PEDIDOSCOLABORADOR { get; set; }

        public virtual ICollection<PEDIDOS> PEDIDOSFIADO { get; set; }

        public virtual ICollection<USUARIOS> USUARIOS { get; set; }

        public virtual ICollection<CLIENTEINTEGRACAO> CLIENTEINTEGRACAO { get; set; }

        public virtual ICollection<ENDERECO> ENDERECOS { get; set; }

        public virtual ICollection<ITEMPEDIDOFICHA> ITEMPEDIDOFICHA { get; set; }

        public virtual ICollection<CONTATOTAG> CONTATOTAG { get; set; }

        public virtual ICollection<CONTATOFUNCAO> CONTATOFUNCAO { get; set; }

        public virtual ICollection<CRMCAMPANHACLIENTE> CRMCAMPANHACLIENTE { get; set; }

        /// <summary>
        /// This value is computed in memory and is not a column, so it cannot be used inside a LINQ
        /// to Entities query.
        /// </summary>
        [NotMapped]
        [DisplayFormat(NullDisplayText="Não selecionado")]
        public string NomeTelefone
        {
            get
            {
                // Appends " - " and the main phone only when that phone has non-whitespace text.
                // NOME "Ana" with FONEPRINCIPAL "3333-4444" gives "Ana - 3333-4444", while a blank
                // phone gives just "Ana"; a null NOME adds nothing to the result.
                return NOME + (!string.IsNullOrWhiteSpace(FONEPRINCIPAL) ? " - " + FONEPRINCIPAL : "");
            }
        }
        [NotMapped]
        public string PrimeiroNome
        {
            get
            {
                // Returns the text before the first space: "Maria Silva" gives "Maria", "Maria"
                // gives itself, and a leading space gives an empty string. NOME must not be null,
                // or the Split call throws NullReferenceException.
                return NOME.Split(' ')[0];
            }
        }
    }
}
