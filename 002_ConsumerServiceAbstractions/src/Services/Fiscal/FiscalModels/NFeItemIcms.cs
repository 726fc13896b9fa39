using System;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels
{
    /// <summary>
    /// ICMS group of an item. Percentage fields are bounded to 0..100 and amount fields only to be
    /// non-negative.
    /// </summary>
    public class NFeItemIcms
    {
        public long? Codigo { get; set; }

        /// <summary>
        /// Origin of the goods, held as a number.
        /// </summary>
        public short N11_orig { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// N12_CST == 20 ==> N14 = round((N15 * (1 - (N16 / 100))), 2)
        /// </summary>
        [StringLength(maximumLength: 3, MinimumLength = 2)]
        public string N12_CST { get; set; }

        /// <summary>
        /// Mode used to set the ICMS base.
        /// </summary>
        public short N13_modBC { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// N12_CST e N13_modBC == 20 e N14 > 0 ==> N15 = round((N17 / (N16 / 100)), 2)
        /// </summary>
        [Range(0, 100)]
        public decimal? N14_pRedBC { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// N12_CST 20 e N13_modBC 0 ==> N15 = round((round((I11 + I15 + I16 + I17 + I17a - I18), 2) * N14) + Max(0;Min((N75*I14) - N17; N76); 2)
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal? N15_vBC { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// N14 > 0 ==> N17 = round((N15 * (N16 / 100)), 2)
        /// </summary>
        [Range(0, 100)]
        public decimal? N16_pICMS { get; set; }

        /// <summary>
        /// ICMS of the operation before deferral; N16c is the deferred part of it at rate N16b.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal? N16a_vICMSOp { get; set; }

        [Range(0, 100)]
        public decimal? N16b_pDif { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? N16c_vICMSDif { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// N12_CST == 20 ==> N17 = round((R15 * N16 / 100), 2)
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal? N17_vICMS { get; set; }

        /// <summary>
        /// FCP fields: base, rate and value, the value being derived from base times rate.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal? N17a_vBCFCP { get; set; }

        [Range(0, 100)]
        public decimal? N17b_pFCP { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? N17c_vFCP { get; set; }

        /// <summary>
        /// Fields for ICMS under tax substitution; null means substitution does not apply.
        /// </summary>
        public short? N18_modBCST { get; set; }

        [Range(0, 100)]
        public decimal? N19_pMVAST { get; set; }

        [Range(0, 100)]
        public decimal? N20_pRedBCST { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? N21_vBCST { get; set; }

        [Range(0, 100)]
        public decimal? N22_pICMSST { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? N23_vICMSST { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? N23a_vBCFCPST { get; set; }

        [Range(0, 100)]
        public decimal? N23b_pFCPST { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? N23d_vFCPST { get; set; }

        /// <summary>
        /// ICMS retained earlier by substitution, with its own base and rates.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal? N26_vBCSTRet { get; set; }

        [Range(0, 100)]
        public decimal? N26a_pST { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? N26b_vICMSSubstituto { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? N27_vICMSSTRet { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? N27a_vBCFCPSTRet { get; set; }

        [Range(0, 100)]
        public decimal? N27b_pFCPSTRet { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? N27d_vFCPSTRet { get; set; }

        /// <summary>
        /// Reason for the ICMS relief; N28a holds the relieved amount.
        /// </summary>
        public short? N28_motDesICMS { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? N28a_vICMSDeson { get; set; }

        /// <summary>
        /// Two fields share the N28 prefix; they are separate from N28_motDesICMS and
        /// N28a_vICMSDeson.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal? N28_vICMSDesonDescNF { get; set; }

        public short? N28_ICMSDesonDescNF { get; set; }

        /// <summary>
        /// Simples Nacional credit rate and credit value.
        /// </summary>
        [Range(0, 100)]
        public decimal? N29_pCredSN { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? N30_vCredICMSSN { get; set; }

        /// <summary>
        /// Effective base reduction, base, rate and value.
        /// </summary>
        [Range(0, 100)]
        public decimal? N34_pRedBCEfet { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? N35_vBCEfet { get; set; }

        [Range(0, 100)]
        public decimal? N36_pICMSEfet { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? N37_vICMSEfet { get; set; }

        /// <summary>
        /// Presumed credit code, with its rate and value after it.
        /// </summary>
        public string I05h_cCredPresumido { get; set; }

        [Range(0, 100)]
        public decimal? I05i_pCredPresumido { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? I05j_vCredPresumido { get; set; }
    }
}
