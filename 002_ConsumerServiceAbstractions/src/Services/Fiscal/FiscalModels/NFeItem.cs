using System;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels
{
    /// <summary>
    /// One invoice line with its tax groups; each group property may be null when that tax does not
    /// apply.
    /// </summary>
    public class NFeItem
    {
        public long? Codigo { get; set; }

        /// <summary>
        /// Name is kept as written; it is the product detail code of the line.
        /// </summary>
        public int CodPrdutoDetalhe { get; set; }

        public int? CodItemPedido { get; set; }
        /// <summary>
        /// Item number of the line within the document.
        /// </summary>
        public short H02_nItem { get; set; }

        [Required]
        [StringLength(60)]
        public string I02_cProd { get; set; }

        [StringLength(120)]
        public string I04_xProd { get; set; }
        /// <summary>
        /// CFOP held as a number.
        /// </summary>
        public short I08_CFOP { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB09 = round(UB10 * UB08, 2)
        /// </summary>
        [Required]
        [Range(0, Double.MaxValue)]        
        public decimal I10_qCom { get; set; }

        /// <summary>
        ///  Precisão de 4 casas decimais, limitado a 16 dígitos inteiros (trezentos e vinte e cinco trilhões, novecentos e vinte e seis bilhões, trinta e dois milhões, quinhentos e quarenta e oito mil, trezentos e cinquenta e oito com cinquenta e cinco milésimos de milésimos de milésimo). 
        /// </summary>
        [Required]
        [Range(0, Double.MaxValue)]
        public decimal I10a_vUnCom { get; set; }

        /// <summary>
        /// UB06 > 0: Ad Valorem
        /// UB06 = 0: especifico
        /// </summary>
        [Required]
        [Range(0, Double.MaxValue)]        
        public decimal I11_vProd { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB09 = round(UB10 * UB08, 2)
        /// </summary>
        [Required]
        [Range(0, Double.MaxValue)]        
        public decimal I14_qTrib { get; set; }

        /// <summary>
        ///  Precisão de 4 casas decimais, limitado a 16 dígitos inteiros (trezentos e vinte e cinco trilhões, novecentos e vinte e seis bilhões, trinta e dois milhões, quinhentos e quarenta e oito mil, trezentos e cinquenta e oito com cinquenta e cinco milésimos de milésimos de milésimo). 
        /// </summary>
        [Required]
        [Range(0, Double.MaxValue)]
        public decimal I14a_vUnTrib { get; set; }
        /// <summary>
        /// Optional amounts: null and zero are both allowed, and negatives fail validation.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal? I15_vFrete { get; set; }
        [Range(0, Double.MaxValue)]
        public decimal? I16_vSeg { get; set; }
        [Range(0, Double.MaxValue)]
        public decimal? I17_vDesc { get; set; }
        [Range(0, Double.MaxValue)]
        public decimal? I17a_vOutro { get; set; }
        /// <summary>
        /// Whether the item value counts toward the document total.
        /// </summary>
        public short I17b_indTot { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? M02_vTotTrib { get; set; }

        [StringLength(500)]
        public string V01_infAdProd { get; set; }

        /// <summary>
        /// Item total; optional, non-negative.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal? VB01_vItem { get; set; }

        public NFeItemIcms Icms { get; set; }
        public NFeItemPis Pis { get; set; }
        public NFeItemCofins Cofins { get; set; }
        public NFeItemIs ImpostoSeletivo { get; set; }
        public NFeItemIbsCbs IbsCbs { get; set; }
    }
}
