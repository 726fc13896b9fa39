using System;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels
{
    /// <summary>
    /// IBS/CBS group of an item. UF, municipal and CBS values are each rounded to 2 places, and
    /// vIBS is their sum without further rounding.
    /// </summary>
    public class NFeItemIbsCbs
    {
        public long? Codigo { get; set; }

        public string TipoAliquota { get; set; }

        /// <summary>
        /// Define nos arquivos do XML em qual grupo de tributação está alocada a Operação
        /// </summary>
        [StringLength(maximumLength: 3)]
        public string UB13_CST { get; set; }

        /// <summary>
        /// Classification code of up to 6 characters, paired with the CST above.
        /// </summary>
        [StringLength(maximumLength: 6)]
        public string UB14_cClassTrib { get; set; } 

        /// <summary>
        /// Os arredondamentos dos cálculos do vIBS e vCBS do item devem seguir as seguintes regras:
        ///o vIBSUF deve ser arredondado
        ///o vIBSMun deve ser arredondado
        ///o vCBS deve ser arredondado
        ///o vIBS deve ser igual vIBSUF+ vIBSMun sem novo arredondamento.
        ///Todos os cálculos de arredondamento, incluindo os dos totalizadores dos documentos fiscais, adotarão a regra atual de arredondamento da NF-e/NFC-e e de seu DANFE, a saber:
        ///- Se o primeiro dígito, a partir da quarta casa decimal, for maior ou igual a 5: deve haver arredondamento para cima; e
        ///- Se o primeiro dígito, a partir da quarta casa decimal, for menor que 5: deve haver arredondamento para baixo.
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB23vDif = round(UB16 * (UB18 / 100) * (UB22 / 100), 2)
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB16_vBC { get; set; }

        /// <summary>
        /// State IBS rate as a percentage, for example 10 means 10%.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB18_pIBSUF { get; set; }

        /// <summary>
        /// O preenchimento dos campos: pRedAliq e pAliqEfet é obrigatório quando a "Situação Tributária do IBS" não permite ou possibilita redução da alíquota de IBS.
        /// 
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB24 = UB18 - UB23
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB22_pDif { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        ///  UB36 = round(UB16 * (UB24 / 100), 2)
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB23vDif { get; set; }

        /// <summary>
        /// O preenchimento dos campos: pRedAliq e pAliqEfet é obrigatório quando a "Situação Tributária do IBS" não permite ou possibilita redução da alíquota de IBS.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB25_vDevTrib { get; set; }

        /// <summary>
        /// Rate reduction as a percentage; 0 keeps the full rate.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB27_pRedAliq { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela:
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB29 = round(UB24 * (1 - UB27 / 100), 2)
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB28_pAliqEfet { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela:
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB35 = round(UB29 * UB16 / 100, 2)
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB35_vIBSUF { get; set; }

        /// <summary>
        /// Municipal IBS rate as a percentage, used the same way as UB18 for the UF part.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB37_pIBSMun { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB42 = round(UB16 * (UB41 / 100), 2)
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB41_pDif { get; set; }        

        /// <summary>
        /// Example: UB16 at 200.00 and UB41 at 5 gives UB42 = round(200 * 0.05, 2) = 10.00.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB42_vDif { get; set; }

        /// <summary>
        /// O preenchimento dos campos: pAliqEfet e vIBSMun é obrigatório quando a "Situação Tributária do IBS" não permite ou possibilita redução da alíquota de IBS.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB44_vDevTrib { get; set; }

        /// <summary>
        /// Municipal reduction percentage; UB47 = round(UB37 * (1 - UB46 / 100), 2). Example: 2 and
        /// 50 give 1.00.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB46_pRedAliq { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB48 = round(UB37 * (1 - UB46 / 100), 2)
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB47_pAliqEfet { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB54 = UB48 * UB16 / 100, 2)
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB54_vIBSMun { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB54a = UB35 + UB54
        /// </summary>        
        [Range(0, Double.MaxValue)]
        public decimal UB54a_vIBS { get; set; }

        /// <summary>
        /// CBS rate as a percentage; the CBS value is derived from it and UB16.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB56_pCBS { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB61 = round(UB16 * (UB60 / 100), 2)
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB60_pDif { get; set; }        

        /// <summary>
        /// Example: UB16 at 100.00 and UB60 at 20 gives UB61 = round(100 * 0.20, 2) = 20.00.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB61_vDif { get; set; }

        /// <summary>
        /// O preenchimento dos campos: pAliqEfet e vCBS é obrigatório quando a "Situação Tributária do CBS" não permite ou possibilita redução da alíquota de CBS.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB63_vDevTrib { get; set; }

        /// <summary>
        /// CBS reduction percentage; with UB56 at 9 and UB65 at 60, the effective rate is round(9 *
        /// 0.4, 2) = 3.60.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB65_pRedAliq { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB67 = round(UB56 * (1 - UB65 / 100), 2)     
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB66_pAliqEfet { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB68 = UB16 * UB67 / 100
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB67_vCBS { get; set; }     
        
        /// <summary>
        /// Define nos arquivos do XML em qual grupo de tributação está alocada a Operação com reduçao de aliquota
        /// </summary>
        [StringLength(maximumLength: 3)]
        public string UB69_CSTReg { get; set; }

        /// <summary>
        /// Classification code for the regular regime group, paired with UB69_CSTReg.
        /// </summary>
        [StringLength(maximumLength: 6)]
        public string UB70_cClassTribReg { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB73vTribRegIBSUF = round(UB16 * (UB71 / 100) , 2)
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB71_pAliqEfetRegIBSUF { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB73vTribRegIBSUF = round(UB16 * (UB71 / 100) , 2)
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB72_vTribRegIBSUF { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB73vTribRegIBSMun = round(UB16 * (UB72a / 100) , 2)
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB72a_pAliqEfetRegIBSMun { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB73vTribRegIBSMun = round(UB16 * (UB72a / 100) , 2)
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB72b_vTribRegIBSMun { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB73vTribRegCBS = round(UB16 * (UB72c / 100) , 2)
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB72c_pAliqEfetRegCBS { get; set; }

        /// <summary>
        /// Esse campo deve ser preenchido, tendo em vista que, no cálculo da tabela
        /// https://www.gov.br/fazenda/pt-br/orgaos/secretaria-da-reforma-tributaria/regime-regular/legislacao/publicao_consulta_normativos_rtc_europeizado-_26-09-05_1.pdf
        /// UB73vTribRegCBS = round(UB16 * (UB72c / 100) , 2)
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal UB72d_vTribRegCBS { get; set; }
    }
}
