/*
 * Campaign entity that refers by short codes to a type, a status and a send channel, and
 * optionally to a segment and an agenda, carrying its name, message, start and end times, template
 * data and coupon. The related rows are exposed as virtual navigation properties. The constructor
 * starts the per-client and per-send child collections as empty sets, so callers can add to them
 * at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CRMCAMPANHA")]
    public class CRMCAMPANHA
    {
        [Key]
        public int CODIGO { get; set; }
        public short CODIGOCRMTIPOCAMPANHA { get; set; }
        public short CODIGOCRMSTATUSCAMPANHA { get; set; }
        public short CODIGOCANALENVIO { get; set; }
        /// <summary>
        /// Nullable, so a campaign may exist without a segment or an agenda, while the type, status
        /// and channel codes are always present.
        /// </summary>
        public short? CODIGOCRMSEGMENTO { get; set; }
        public short? CODIGOAGENDA { get; set; }
        [Required]
        [StringLength(255)]
        public string NOME { get; set; }
        /// <summary>
        /// MENSAGEM is required and limited to 1500 characters by validation.
        /// </summary>
        [Required]
        [StringLength(1500)]
        public string MENSAGEM { get; set; }
        public DateTime? INICIOEM { get; set; }
        public DateTime? TERMINOEM { get; set; }
        public DateTime? EXCLUIDOEM { get; set; }
        [StringLength(255)]
        public string NOMETEMPLATE { get; set; }
        [StringLength(255)]
        public string PARAMETROSTEMPLATE { get; set; }
        /// <summary>
        /// Coupon offered by the campaign and the index of the template button that carries it.
        /// </summary>
        public int? CODIGOCUPOM { get; set; }
        public short? INDICEBOTAOCUPOM { get; set; }

        public virtual CRMTIPOCAMPANHA CRMTIPOCAMPANHA { get; set; }
        public virtual CRMSEGMENTO CRMSEGMENTO { get; set; }
        public virtual CRMSTATUSCAMPANHA CRMSTATUSCAMPANHA { get; set; }
        public virtual CANALENVIO CANALENVIO { get; set; }
        public virtual AGENDA AGENDA { get; set; }
        public virtual ICollection<CRMCAMPANHACLIENTE> CRMCAMPANHACLIENTELIST { get; set; }
        public virtual ICollection<CRMCAMPANHAENVIO> CRMCAMPANHAENVIOLIST { get; set; }

        public CRMCAMPANHA()
        {
            CRMCAMPANHACLIENTELIST = new HashSet<CRMCAMPANHACLIENTE>();
            CRMCAMPANHAENVIOLIST = new HashSet<CRMCAMPANHAENVIO>();
        }
    }
}
