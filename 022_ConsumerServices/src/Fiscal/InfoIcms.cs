/*
 * Holds ICMS settings as a flat object and builds it from a stored CONFIGICMS row.
 * InfoIcmsHelper.CarregarConfigIcms copies the row field by field. Along the way it trims the
 * situation code, fills some defaults and turns certain nulls into zero. Fields the row does not
 * feed stay at their type defaults.
 */
using CALVONO.Consumer.Data.Entities;
using System;

namespace Consumer.Services.Fiscal
{
    public class InfoIcms
    {
        /// <summary>
        /// CarregarConfigIcms never sets Codigo or Nome, so they stay 0 and null unless the caller
        /// assigns them.
        /// </summary>
        public short Codigo { get; set; }
        public string Nome { get; set; }
        public short Cfop { get; set; }
        /// <summary>
        /// Origem da mercadoria
        /// </summary>
        public short OrigemMercadoria_N11 { get; set; }
        public string SituacaoTributaria_N12 { get; set; }
        /// <summary>
        /// Loaded from CODIGOMODALIDADEBCICMS, or set to 3 when that column is null.
        /// </summary>
        public short ModalidadeBaseCalculoIcms_N13 { get; set; }
        public decimal? PercentualReducaoBCIcms_N14 { get; set; }
        public decimal? AliquotaIcms_N16 { get; set; }
        public decimal? PercentualFCP_N17b { get; set; }
        /// <summary>
        /// CarregarConfigIcms always sets 4 here, whatever the stored row holds.
        /// </summary>
        public short? ModalidadeBaseCalculoIcmsST_N18 { get; set; }
        public decimal? PercentualMVAST_N19 { get; set; }
        public decimal? PercentualReducaoBCIcmsST_N20 { get; set; }
        public decimal? AliquotaIcmsST_N22 { get; set; }
        public decimal? PercentualFCPST_N23b { get; set; }
        /// <summary>
        /// This value and the next three are loaded with null turned into 0, so after loading they
        /// are never null. The other nullable amounts keep null.
        /// </summary>
        public decimal? ValorBCIcmsSTRetido_N26 { get; set; }
        public decimal? AliquotaSupConsumidor_N26a { get; set; }
        public decimal? ValorIcmsProprioSub_N26b { get; set; }        
        public decimal? ValorIcmsSTRet_N27 { get; set; }
        public decimal? ValorBCFCPSTRet_N27a { get; set; }
        public decimal? valorFCPSTRet_N27d { get; set; }
        public decimal? PercentualFCPSTRet_N27b { get; set; }
        public short? MotivoIcmsDeson_N28 { get; set; }
        /// <summary>
        /// CarregarConfigIcms always leaves this null; only the percentage in
        /// PercentualIcmsDeson_N28a comes from the row.
        /// </summary>
        public decimal? ValorIcmsDeson_N28a { get; set; }
        public decimal? PercentualIcmsDeson_N28a { get; set; }

        public decimal? PercentualCreditoSN_N29 { get; set; }
        public decimal? PercentualRedBCEfet_N34 { get; set; }
        public decimal? PercentualICMSEfet_N36 { get; set; }
        public short IcmsDesonDiminuiValorNF { get; set; }
        /// <summary>
        /// CodCredPresumido_I05h, PerCredPresumido_I05i and ValCredPresumido_I05j are not filled by
        /// CarregarConfigIcms and stay null.
        /// </summary>
        public string CodCredPresumido_I05h { get; set; }
        public decimal? PerCredPresumido_I05i { get; set; }
        public decimal? ValCredPresumido_I05j { get; set; }
    }

    public class InfoIcmsHelper
    {
        /// <summary>
        /// configIcms and its SITUACAOTRIBUTARIA must both be non-null, since the copy reads the
        /// row and calls Trim on that column. If either is null, a NullReferenceException is
        /// thrown. Trim strips padding, so a stored "102 " becomes "102".
        /// </summary>
        public static InfoIcms CarregarConfigIcms(CONFIGICMS configIcms)
        {
            InfoIcms result = new InfoIcms()
            {
                Cfop = configIcms.CFOP,
                OrigemMercadoria_N11 = configIcms.ORIGEMMERCADORIA,
                SituacaoTributaria_N12 = configIcms.SITUACAOTRIBUTARIA.Trim(),
                ModalidadeBaseCalculoIcms_N13 = configIcms.CODIGOMODALIDADEBCICMS.GetValueOrDefault(3),
                PercentualReducaoBCIcms_N14 = configIcms.PERCENTUALREDUCAOBCICMS,
                AliquotaIcms_N16 = configIcms.ALIQUOTAICMS,
                PercentualFCP_N17b = configIcms.PERCFCP,
                ModalidadeBaseCalculoIcmsST_N18 = 4,
                PercentualMVAST_N19 = configIcms.PERCMVAST,
                PercentualReducaoBCIcmsST_N20 = configIcms.PERCREDUBCICMSST,
                AliquotaIcmsST_N22 = configIcms.ALIQUOTAICMSST,
                PercentualFCPST_N23b = configIcms.PERCFCPST,
                ValorBCIcmsSTRetido_N26 = configIcms.VALBCICMSSTRET ?? 0M,
                AliquotaSupConsumidor_N26a = configIcms.ALIQUOTASUPCONSUMIDOR ?? 0M,
                ValorIcmsProprioSub_N26b = configIcms.VALICMSPROPRIOSUB ?? 0M,
                ValorIcmsSTRet_N27 = configIcms.VALICMSSTRET ?? 0M,
                ValorBCFCPSTRet_N27a = configIcms.VALBCFCPSTRET,
                PercentualFCPSTRet_N27b = configIcms.PERCFCPSTRET,
                valorFCPSTRet_N27d = configIcms.VALFCPSTRET,
                MotivoIcmsDeson_N28 = configIcms.CODIGOMOTIVOICMSDESNONERADO,
                ValorIcmsDeson_N28a = null,
                PercentualIcmsDeson_N28a = configIcms.PERCICMSDESON,
                PercentualCreditoSN_N29 = configIcms.PERCCREDITOSN,
                PercentualRedBCEfet_N34 = configIcms.PERCREDUBCEFET,
                PercentualICMSEfet_N36 = configIcms.PERCICMSEFET,
                IcmsDesonDiminuiValorNF = configIcms.ICMSDESONDIMINUIVALORNF
            };

            return result;
        }
    }
}
