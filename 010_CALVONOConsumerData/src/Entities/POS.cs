/*
 * Maps one row keyed by CODIGO to an EF entity with a non-null short CODCREDENCIADORACARTAO, whose
 * type matches CREDENCIADORACARTAO.CODIGO. It also has required NOME and NUMEROSERIE strings and
 * three timestamps, of which only DATAINSERT is non-null. The constructor starts its two
 * collections as empty HashSets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.POS")]
    public class POS
    {
        public POS()
        {
            SOLICPAGAMENTOFISCAL = new HashSet<SOLICPAGAMENTOFISCAL>();
            PAGAMENTOS = new HashSet<PAGAMENTOS>();
        }

        [Key]
        public int CODIGO { get; set; }

        public short CODCREDENCIADORACARTAO { get; set; }

        [Required]
        [StringLength(100)]
        public string NOME { get; set; }

        /// <summary>
        /// Required with a 50-character cap, so null, empty or 51-character values fail EF
        /// validation on SaveChanges.
        /// </summary>
        [Required]
        [StringLength(50)]
        public string NUMEROSERIE { get; set; }

        public DateTime DATAINSERT { get; set; }

        public DateTime? DATAUPDATE { get; set; }

        public DateTime? DATADELETE { get; set; }

        /// <summary>
        /// A non-null short rather than a bool, starting at 0 on a new instance.
        /// </summary>
        public short CIENTEVINCULADOCNPJ { get; set; }

        public virtual CREDENCIADORACARTAO CREDENCIADORACARTAO { get; set; }

        public virtual ICollection<SOLICPAGAMENTOFISCAL> SOLICPAGAMENTOFISCAL { get; set; }

        public virtual ICollection<PAGAMENTOS> PAGAMENTOS { get; set; }
    }
}
