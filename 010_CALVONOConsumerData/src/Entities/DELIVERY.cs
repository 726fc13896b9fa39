/*
 * Maps one row of the table named in its Table attribute to an Entity Framework entity keyed by
 * CODIGOPEDIDO, a value the caller assigns rather than the database. The row holds contact and
 * address strings with StringLength caps, a run of nullable DateTime stamps, and nullable codes
 * next to virtual navigation properties. EF checks the caps during validation on SaveChanges, so
 * one over-long string fails the whole save.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.DELIVERY")]
    public class DELIVERY
    {
        /// <summary>
        /// DatabaseGeneratedOption.None turns off EF's default of treating a single integer key as
        /// store-generated, so CODIGOPEDIDO must be set before the entity is added. Two new
        /// instances left at 0 would clash on the same key.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int CODIGOPEDIDO { get; set; }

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

        /// <summary>
        /// Capped at 9 characters. A 10-character value makes EF validation throw
        /// DbEntityValidationException on SaveChanges under default settings.
        /// </summary>
        [StringLength(9)]
        public string CEP { get; set; }

        [StringLength(2)]
        public string UF { get; set; }

        public decimal? FRETE { get; set; }

        [StringLength(1)]
        public string STATUS { get; set; }

        [StringLength(255)]
        public string OBSERVACAO { get; set; }

        public int? CODIGOCONTATO { get; set; }

        [StringLength(18)]
        public string CNPJOUCPF { get; set; }

        [StringLength(20)]
        public string RGOUIE { get; set; }

        [StringLength(150)]
        public string COMPLEMENTO { get; set; }

        [StringLength(250)]
        public string REFERENCIA { get; set; }

        public int? CODIGOTIPOENTREGA { get; set; }

        [StringLength(10)]
        public string NUMERO { get; set; }

        /// <summary>
        /// All of these stamps are nullable, so a null means no moment is stored for that step. The
        /// entity itself imposes no order among them.
        /// </summary>
        public DateTime? PREPAROPREVISTOEM { get; set; }

        public DateTime? PREPAROINICIADOEM { get; set; }

        public DateTime? SAIUENTREGAEM { get; set; }

        public DateTime? ENTREGAPREVISTAEM { get; set; }

        public DateTime? ENTREGUEEM { get; set; }

        public DateTime? RETIRADAPREVISTAEM { get; set; }

        public DateTime? RETIRADOEM { get; set; }

        public DateTime? PRONTOPARARETIRADAEM { get; set; }

        public int? CODIGOTAXAENTREGA { get; set; }

        public int? CODIGOENDERECO { get; set; }

        [StringLength(36)]
        public string IDENTIFICADORAPP { get; set; }

        /// <summary>
        /// A non-nullable bool, so a new instance starts as false and this entity never writes null
        /// to the column.
        /// </summary>
        public bool AGENDADO { get; set; }

        public virtual CONTATOS CONTATOS { get; set; }

        public virtual PEDIDOS PEDIDOS { get; set; }

        public virtual TAXAENTREGA TAXAENTREGA { get; set; }

        public virtual TIPOENTREGA TIPOENTREGA { get; set; }

        /// <summary>
        /// Named ENDERECODB because the class already has a string property ENDERECO, and C#
        /// forbids two members with the same name.
        /// </summary>
        public virtual ENDERECO ENDERECODB { get; set; }
    }
}
