using System;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels
{
    /// <summary>
    /// Selective tax (IS) group of an item. The Range attributes reject negative amounts only when
    /// DataAnnotations validation is run.
    /// </summary>
    public class NFeItemIs
    {
        public long? Codigo { get; set; }

        /// <summary>
        /// Tells which rate applies: Ad Valorem needs UB06_pIS, specific taxation needs UB05_vBCIS
        /// and UB07_pISEspec.
        /// </summary>
        public string TipoAliquota { get; set; }

        [StringLength(maximumLength: 3)]
        public string UB02_CSTIS { get; set; }

        [StringLength(maximumLength: 6)]
        public string UB03_cClassTribIS { get; set; }

        /// <summary>
        /// O preenchimento deste campo é obrigatório em caso de Tributação Específica.!!
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB05_vBCIS { get; set; }

        /// <summary>
        /// O preenchimento deste campo é obrigatório em caso de Tributação "Ad Valorem".!!
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB06_pIS { get; set; }

        /// <summary>
        /// O preenchimento deste campo é obrigatório em caso de Tributação Específica.!!
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB07_pISEspec { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB11 = round(UB10 * UB08, 2)
        /// </summary>
        [StringLength(maximumLength: 6)]
        public string UB09_uTrib { get; set; }

        /// <summary>
        ///  Precisão de 4 casas decimais, limitado a 16 dígitos inteiros (trezentos e vinte e cinco trilhões, novecentos e vinte e seis bilhões, trinta e dois milhões, quinhentos e quarenta e oito mil, trezentos e cinquenta e oito com cinquenta e cinco milésimos de milésimos de milésimo).
        /// </summary>
        public decimal UB10_qTrib { get; set; }

        /// <summary>
        /// Tax value: with UB08 at 2.50 and UB10 at 3, UB11 is round(3 * 2.50, 2) = 7.50.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB11_vIS { get; set; }
    }
}
