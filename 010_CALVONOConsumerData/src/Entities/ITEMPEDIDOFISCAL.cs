/*
 * Maps the ITEMPEDIDOFISCAL table in schema Firebird to an entity holding the tax figures of one
 * order item: quantity and amounts, situation codes, and groups of ICMS, ICMS ST, PIS, COFINS and
 * IVA bases, rates and values. It has single navigations to the ITENSPEDIDO row, the tax situation
 * rows and the ITEMPEDIDOFISCALIS and ITEMPEDIDOFISCALIBSCBS records.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;

    [Table("Firebird.ITEMPEDIDOFISCAL")]
    public partial class ITEMPEDIDOFISCAL
    {
        /// <summary>
        /// The entity declares no constructor; all its navigations are single references, so there
        /// are no collections to start empty.
        /// </summary>
        [Key]
        public int CODIGO { get; set; }

        /// <summary>
        /// These four amounts are non-nullable, so each row holds them even when zero. Every tax
        /// figure below is nullable and may stay null.
        /// </summary>
        public decimal QUANTIDADE { get; set; }

        public decimal VALORUNITARIO { get; set; }

        public decimal VALORBRUTO { get; set; }

        public decimal VALORLIQUIDO { get; set; }

        /// <summary>
        /// Situation codes are limited to three characters for ICMS and two for PIS and COFINS; a
        /// longer value fails validation on save.
        /// </summary>
        [StringLength(3)]
        public string ICMSSITTRIBUTARIA { get; set; }

        [StringLength(2)]
        public string PISSITTRIBUTARIA { get; set; }

        [StringLength(2)]
        public string COFINSSITTRIBUTARIA { get; set; }

        public decimal? VALORRATEIOACRESCIMO { get; set; }

        public decimal? VALORRATEIODESCONTO { get; set; }

        /// <summary>
        /// ICMSMODBASECALC and ICMSSTMODBASECALC are short codes. The entity computes nothing from
        /// the percentages beside them, so every base, rate and value is stored exactly as
        /// assigned.
        /// </summary>
        public short? ICMSMODBASECALC { get; set; }

        public decimal? ICMSPERCREDUCBASECALC { get; set; }

        public decimal? ICMSVALBASECALC { get; set; }

        public decimal? ICMSPERC { get; set; }

        public decimal? ICMSVAL { get; set; }

        public decimal? ICMSPERCFCP { get; set; }

        public decimal? ICMSVALFCP { get; set; }

        public short? ICMSSTMODBASECALC { get; set; }

        public decimal? ICMSSTPERCMVA { get; set; }

        public decimal? ICMSSTPERCREDUBC { get; set; }

        public decimal? ICMSSTVALBC { get; set; }

        public decimal? ICMSSTPERC { get; set; }

        public decimal? ICMSSTVAL { get; set; }

        public decimal? ICMSSTPERCFCP { get; set; }

        public decimal? ICMSSTVALFCP { get; set; }

        public decimal? ICMSSTRETVALBC { get; set; }

        public decimal? ICMSSTALIQSUPCONSUMIDOR { get; set; }

        public decimal? ICMSSTVALPROPRIOSUB { get; set; }

        public decimal? ICMSSTRETVAL { get; set; }

        public decimal? ICMSSTRETVALBCFCP { get; set; }

        public decimal? ICMSSTRETPERCFCP { get; set; }

        public decimal? ICMSSTRETVALFCP { get; set; }

        public short? ICMSDESONERADOMOTIVO { get; set; }

        public decimal? ICMSDESONERADOVAL { get; set; }

        public decimal? ICMSDESONVALDESCNF { get; set; }

        public decimal? ICMSSNPERCCREDITO { get; set; }

        public decimal? ICMSSNVALCREDITO { get; set; }

        public decimal? ICMSEFETPERCREDUBC { get; set; }

        public decimal? ICMSEFETVALBC { get; set; }

        public decimal? ICMSEFETPERC { get; set; }

        public decimal? ICMSEFETVAL { get; set; }

        public decimal? PISVALBASECALC { get; set; }

        public decimal? PISPERC { get; set; }

        public decimal? PISQTDBASECALC { get; set; }

        public decimal? PISVALALIQ { get; set; }

        public decimal? PISVAL { get; set; }

        public decimal? COFINSVALBASECALC { get; set; }

        public decimal? COFINSPERC { get; set; }

        public decimal? COFINSQTDBASECALC { get; set; }

        public decimal? COFINSVALALIQ { get; set; }

        public decimal? COFINSVAL { get; set; }

        public decimal? IVAPERCENCUAL { get; set; }

        public decimal? IVAVALOR { get; set; }

        /// <summary>
        /// These are single virtual references, so Entity Framework can load each one lazily on
        /// first access when lazy loading is enabled.
        /// </summary>
        public virtual ITEMPEDIDOFISCALIS ITEMPEDIDOFISCALIS { get; set; }

        public virtual ITEMPEDIDOFISCALIBSCBS ITEMPEDIDOFISCALIBSCBS { get; set; }

        public virtual ITENSPEDIDO ITENSPEDIDO { get; set; }

        public virtual SITUACAOTRIBUTARIA SITUACAOTRIBUTARIA { get; set; }

        public virtual SITUACAOTRIBUTARIACOFINS SITUACAOTRIBUTARIACOFINS { get; set; }

        public virtual SITUACAOTRIBUTARIAPIS SITUACAOTRIBUTARIAPIS { get; set; }
    }
}
