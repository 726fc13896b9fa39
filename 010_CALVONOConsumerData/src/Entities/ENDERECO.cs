/*
 * Entity for one address of a contact. It has postal fields, each sized by its StringLength limit,
 * optional coordinates, a PRINCIPAL flag, an optional delivery-fee key, and the DELIVERY rows that
 * point to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.ENDERECO")]
    public class ENDERECO
    {
        /// <summary>
        /// DELIVERY starts as an empty set, so a new address can collect deliveries before any are
        /// loaded.
        /// </summary>
        public ENDERECO()
        {
            DELIVERY = new HashSet<DELIVERY>();
        }

        [Key]
        public int CODIGO { get; set; }

        public int CODIGOCONTATO { get; set; }

        public int? CODIGOMUNICIPIO { get; set; }

        public int? CODIGOPAIS { get; set; }

        public bool PRINCIPAL { get; set; }

        [StringLength(10)]
        public string CEP { get; set; }

        [StringLength(80)]
        public string LOGRADOURO { get; set; }

        [StringLength(10)]
        public string NUMERO { get; set; }

        [StringLength(60)]
        public string BAIRRO { get; set; }

        [StringLength(50)]
        public string CIDADE { get; set; }

        [StringLength(2)]
        public string UF { get; set; }

        [StringLength(150)]
        public string COMPLEMENTO { get; set; }

        [StringLength(250)]
        public string REFERENCIA { get; set; }

        [StringLength(80)]
        public string DESCRICAO { get; set; }

        /// <summary>
        /// LAT and LON are nullable, so an address without coordinates stores null rather than
        /// zero.
        /// </summary>
        public double? LAT { get; set; }

        public double? LON { get; set; }

        public DateTime DATAINSERT { get; set; }

        public DateTime? DATAUPDATE { get; set; }

        public DateTime? DATADELETE { get; set; }

        /// <summary>
        /// CODIGOTAXAENTREGA is a plain nullable key with no matching navigation property in this
        /// class.
        /// </summary>
        public int? CODIGOTAXAENTREGA { get; set; }

        public virtual CONTATOS CONTATOS { get; set; }

        public virtual ICollection<DELIVERY> DELIVERY { get; set; }
    }
}
