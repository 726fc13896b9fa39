/*
 * Property bag for one item of the document. ICMS amounts are nullable, so an unset value stays
 * apart from zero. PIS, COFINS, IS, IBS and CBS amounts are plain decimals that default to 0.
 * Which fields matter depends on the item's CST or CSOSN and, for PIS and COFINS, on the rate
 * type.
 */
namespace MelvoLix.NFe
{
    /// <summary>
    /// One item of the document: product (I), ICMS (N), PIS (Q), COFINS (S) and IS/IBS/CBS (UB)
    /// fields, named after their layout tags.
    /// </summary>
    public class ConteudoEmissaoItem
    {
        /// <summary>
        /// Item number inside the document; the layout counts from 1 up to 990.
        /// </summary>
        public short nItem_H02 { get; set; }
        public string cProd_I02 { get; set; }
        public string cEAN_I03 { get; set; }
        public string xProd_I04 { get; set; }
        public string NCM_I05 { get; set; }
        public string CEST_I05c { get; set; }
        /// <summary>
        /// ValoresEstaduais.InformarCodigoBeneficioFiscal tells whether this code is due. It is
        /// true for UF PR with CST 40, and false for SP or for CST 00.
        /// </summary>
        public string cBenef_I05f { get; set; }
        /// <summary>
        /// ValoresEstaduais.PermiteInformarBeneFisCreditoPresumido allows the presumed credit group
        /// only in the benefit states, on CSTs 00, 10, 20, 51, 70 and 90. RJ with CST 00 qualifies,
        /// while CST 40 does not.
        /// </summary>
        public string cCredPresumido_I05h { get; set; }
        public decimal? pCredPresumido_I05i { get; set; }
        public decimal? vCredPresumido_I05j { get; set; }
        public string EXTIPI_I06 { get; set; }
        public short CFOP_I08 { get; set; }
        public string uCom_I09 { get; set; }
        public decimal qCom_I10 { get; set; }
        public decimal vUnCom_I10a { get; set; }
        /// <summary>
        /// In the layout, vProd is qCom times vUnCom: 3 units at 2.50 give 7.50.
        /// </summary>
        public decimal vProd_I11 { get; set; }
        public string cEANTrib_I12 { get; set; }
        public string uTrib_I13 { get; set; }
        public decimal qTrib_I14 { get; set; }
        /// <summary>
        /// The tax unit, quantity and unit value may differ from the commercial ones above.
        /// </summary>
        public decimal vUnTrib_I14a { get; set; }
        public decimal vDesc_I17 { get; set; }
        public decimal vOutro_I17a { get; set; }
        /// <summary>
        /// Layout code: 1 counts vProd_I11 into the document total, and 0 leaves it out.
        /// </summary>
        public short indTot_I17b { get; set; }
        public decimal vTotTrib_M02 { get; set; }
        public decimal vItem_VB01 { get; set; }

        public int orig_N11 { get; set; }
        /// <summary>
        /// CST_N12 serves the normal regimes and CSOSN_N12a the Simples Nacional. A CSOSN never
        /// matches the CST lists in ValoresEstaduais.
        /// </summary>
        public string CST_N12 { get; set; }
        public string CSOSN_N12a { get; set; }
        public short modBC_N13 { get; set; }
        public decimal? pRedBC_N14 { get; set; }
        public decimal? vBC_N15 { get; set; }
        public decimal? pICMS_N16 { get; set; }
        public decimal? vICMS_N17 { get; set; }
        public decimal? pFCP_N17b { get; set; }
        public decimal? vFCP_N17c { get; set; }
        public short? modBCST_N18 { get; set; }
        public decimal? pMVAST_N19 { get; set; }
        public decimal? pRedBCST_N20 { get; set; }
        public decimal? vBCST_N21 { get; set; }
        public decimal? pICMSST_N22 { get; set; }
        public decimal? vICMSST_N23 { get; set; }
        public decimal? pFCPST_N23b { get; set; }
        public decimal? vFCPST_N23d { get; set; }
        public decimal? vBCSTRet_N26 { get; set; }
        public decimal? pST_N26a { get; set; }
        public decimal? vICMSSubstituto_N26b { get; set; }
        public decimal? vICMSSTRet_N27 { get; set; }
        public decimal? vBCFCPSTRet_N27a { get; set; }
        public decimal? pFCPSTRet_N27b { get; set; }
        public decimal? vFCPSTRet_N27d { get; set; }
        public short? motDesICMS_N28 { get; set; }
        public decimal? vICMSDeson_N28a { get; set; }
        public decimal? vICMSDesonDescNF_N28 { get; set; }
        public decimal? pCredSN_N29 { get; set; }
        public decimal? vCredICMSSN_N30 { get; set; }
        public decimal? pRedBCEfet_N34 { get; set; }
        public decimal? vBCEfet_N35 { get; set; }
        public decimal? pICMSEfet_N36 { get; set; }
        public decimal? vICMSEfet_N37 { get; set; }

        public string CST_Q06 { get; set; }
        /// <summary>"P" rate on a base, "V" value per unit.</summary>
        public string TipoAliquotaPis { get; set; }
        /// <summary>
        /// For P the base and rate apply, so vBC 100.00 at 1.65 gives vPIS 1.65. For V the quantity
        /// and per-unit value apply, so 10 units at 0.50 give 5.00.
        /// </summary>
        public decimal vBC_Q07 { get; set; }
        public decimal pPIS_Q08 { get; set; }
        public decimal vPIS_Q09 { get; set; }
        public decimal qBCProd_Q10 { get; set; }
        public decimal vAliqProd_Q11 { get; set; }

        public string CST_S06 { get; set; }
        /// <summary>
        /// Same P or V choice as for PIS, over the S fields.
        /// </summary>
        public string TipoAliquotaCofins { get; set; }
        public decimal vBC_S07 { get; set; }
        public decimal pCOFINS_S08 { get; set; }
        public decimal qBCProd_S09 { get; set; }
        public decimal vAliqProd_S10 { get; set; }
        public decimal vCOFINS_S11 { get; set; }

        /// <summary>
        /// Selective tax (IS) group: class code, base and rate, with pISEspec_UB07 as a specific
        /// rate over qTrib_UB10 in uTrib_UB09.
        /// </summary>
        public string CSTIS_UB02 { get; set; }
        public string cClassTribIS_UB03 { get; set; }
        public decimal vBCIS_UB05 { get; set; }
        public decimal pIS_UB06 { get; set; }
        public decimal pISEspec_UB07 { get; set; }
        public string uTrib_UB09 { get; set; }
        public decimal qTrib_UB10 { get; set; }
        public decimal vIS_UB11 { get; set; }

        /// <summary>
        /// IBS and CBS share one CST, class code and base. The state IBS, the municipal IBS and the
        /// CBS then each get a rate, deferral, returned tax, rate reduction, effective rate and
        /// value.
        /// </summary>
        public string CST_UB13 { get; set; }
        public string cClassTrib_UB14 { get; set; }
        public decimal vBC_UB16 { get; set; }
        public decimal pIBSUF_UB18 { get; set; }
        public decimal pDif_UB22 { get; set; }
        public decimal vDif_UB23 { get; set; }
        public decimal vDevTrib_UB25 { get; set; }
        public decimal pRedAliq_UB27 { get; set; }
        public decimal pAliqEfet_UB28 { get; set; }
        public decimal vIBSUF_UB35 { get; set; }
        public decimal pIBSMun_UB37 { get; set; }
        public decimal pDif_UB41 { get; set; }
        public decimal vDif_UB42 { get; set; }
        public decimal vDevTrib_UB44 { get; set; }
        public decimal pRedAliq_UB46 { get; set; }
        public decimal pAliqEfet_UB47 { get; set; }
        public decimal vIBSMun_UB54 { get; set; }
        /// <summary>
        /// Sum of the state and municipal IBS values.
        /// </summary>
        public decimal vIBS_UB54a { get; set; }
        public decimal pCBS_UB56 { get; set; }
        public decimal pDif_UB60 { get; set; }
        public decimal vDif_UB61 { get; set; }
        public decimal vDevTrib_UB63 { get; set; }
        public decimal pRedAliq_UB65 { get; set; }
        public decimal pAliqEfet_UB66 { get; set; }
        public decimal vCBS_UB67 { get; set; }
        /// <summary>
        /// Regular taxation fields, with an effective rate and a value for each of the three taxes.
        /// </summary>
        public string CSTReg_UB69 { get; set; }
        public string cClassTribReg_UB70 { get; set; }
        public decimal pAliqEfetRegIBSUF_UB71 { get; set; }
        public decimal vTribRegIBSUF_UB72 { get; set; }
        public decimal pAliqEfetRegIBSMun_UB72a { get; set; }
        public decimal vTribRegIBSMun_UB72b { get; set; }
        public decimal pAliqEfetRegCBS_UB72c { get; set; }
        public decimal vTribRegCBS_UB72d { get; set; }

        public string infAdProd_V01 { get; set; }
    }
}
