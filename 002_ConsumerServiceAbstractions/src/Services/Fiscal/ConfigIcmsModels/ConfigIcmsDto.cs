/*
 * Carries one ICMS tax rule together with PIS, COFINS and the IS, IBS and CBS fields, keyed by
 * Codigo and checked through DataAnnotations. Rates and reductions are limited to 0 to 100.
 * Retained amounts only need to be zero or more. Situation and classification codes have fixed
 * lengths. Nullable fields may stay unset, while Nome and SituacaoTributaria are required.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Fiscal.ConfigIcmsModels
{
    public class ConfigIcmsDto
    {
        /// <summary>
        /// Key marks Codigo as the identity of the record.
        /// </summary>
        [Key]
        public short Codigo { get; set; }

        [Required]
        [StringLength(255)]
        public string Nome { get; set; }

        public short Cfop { get; set; }

        public short OrigemMercadoria { get; set; }

        /// <summary>
        /// Accepts two or three characters, such as "00" or "102"; "1" and "1000" both fail.
        /// </summary>
        [Required]
        [StringLength(3, MinimumLength = 2)]
        public string SituacaoTributaria { get; set; }

        public short? CodigoModalidadeBCIcms { get; set; }

        /// <summary>
        /// Range passes a null value, so an unset reduction is valid; 100.01 fails.
        /// </summary>
        [Range(0, 100)]
        public decimal? PercentualReducaoBCIcms { get; set; }

        public int? CodigoProduto { get; set; }

        [Range(0, 100)]
        public decimal? AliquotaIcms { get; set; }

        [Range(0, 100)]
        public decimal? PercFcp { get; set; }

        public short? CodigoModalidadeBCIcmsST { get; set; }

        [Range(0, 100)]
        public decimal? PercMvaST { get; set; }

        [Range(0, 100)]
        public decimal? PercReduBCIcmsST { get; set; }

        [Range(0, 100)]
        public decimal? AliquotaIcmsST { get; set; }

        [Range(0, 100)]
        public decimal? PercFcpST { get; set; }

        /// <summary>
        /// Double bounds here only require the value to be non-negative; DisplayName gives this
        /// value a readable label.
        /// </summary>
        [Range(0d, double.MaxValue)]
        [DisplayName("Valor da BC do ICMS ST retido")]
        public decimal? ValBCIcmsSTRet { get; set; }

        [Range(0, 100)]
        public decimal? AliquotaSupConsumidor { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? ValIcmsProprioSub { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? ValIcmsSTRet { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? ValBCFcpSTRet { get; set; }

        [Range(0, 100)]
        public decimal? PercFcpSTRet { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? ValFcpSTRet { get; set; }

        public short? CodigoMotivoIcmsDesnonerado { get; set; }

        [Range(0, 100)]
        public decimal? PercIcmsDeson { get; set; }

        /// <summary>
        /// A plain short with no range check; unlike the nullable fields, it is 0 when not set.
        /// </summary>
        public short IcmsDesonDiminuiValorNF { get; set; }

        [Range(0, 100)]
        public decimal? PercCreditoSN { get; set; }

        [Range(0, 100)]
        public decimal? PercReduBCEfet { get; set; }

        [Range(0, 100)]
        public decimal? PercIcmsEfet { get; set; }

        /// <summary>
        /// Must be exactly two characters when set; null passes because StringLength ignores null.
        /// </summary>
        [StringLength(2, MinimumLength = 2)]
        public string SituacaoTributariaPis { get; set; }

        [StringLength(2, MinimumLength = 2)]
        public string SituacaoTributariaCofins { get; set; }

        /// <summary>
        /// 0 = Percentual
        /// 1 = Em Reais
        /// </summary>
        [StringLength(1, MinimumLength = 1)]
        public string TipoAliquotaPis { get; set; }

        /// <summary>
        /// 0 = Percentual
        /// 1 = Em Reais
        /// </summary>
        [StringLength(1, MinimumLength = 1)]
        public string TipoAliquotaCofins { get; set; }

        [Range(0, 100)]
        public decimal? AliquotaPis { get; set; }

        [Range(0, 100)]
        public decimal? AliquotaCofins { get; set; }

        /// <summary>
        /// The IS situation code must be exactly three characters when set.
        /// </summary>
        [StringLength(3, MinimumLength = 3)]
        public string SituacaoTributariaIs { get; set; }

        /// <summary>
        /// The classification must be exactly six characters when set.
        /// </summary>
        [StringLength(6, MinimumLength = 6)]
        public string ClassificacaoTribIs { get; set; }

        [Range(0, 100)]
        public decimal? AliquotaIs { get; set; }

        [Range(0, 100)]
        public decimal? AliquotaEspecIs { get; set; }

        /// <summary>
        /// The only IS field with no length or range check.
        /// </summary>
        public string UnidadeTributavelIs { get; set; }

        [StringLength(3, MinimumLength = 3)]
        public string SituacaoTributariaIbsCbs { get; set; }

        [StringLength(6, MinimumLength = 6)]
        public string ClassificacaoTribIbsCbs { get; set; }

        /// <summary>
        /// IBS rates come in a UF set and a municipal set, each with a base rate, a reduction
        /// percentage and an effective rate, all limited to 0 to 100; the CBS fields follow the
        /// same pattern.
        /// </summary>
        [Range(0, 100)]
        public decimal? AliquotaIbsUF { get; set; }

        [Range(0, 100)]
        public decimal? PercRedAliqIbsUF { get; set; }

        [Range(0, 100)]
        public decimal? AliqEfetIbsUF { get; set; }

        [Range(0, 100)]
        public decimal? AliquotaIbsMun { get; set; }

        [Range(0, 100)]
        public decimal? PercRedAliqIbsMun { get; set; }

        [Range(0, 100)]
        public decimal? AliqEfetIbsMun { get; set; }

        [Range(0, 100)]
        public decimal? AliquotaCbs { get; set; }

        [Range(0, 100)]
        public decimal? PercRedAliqCbs { get; set; }

        [Range(0, 100)]
        public decimal? AliqEfetCbs { get; set; }
    }
}
