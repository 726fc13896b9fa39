/*
 * Holds one set of IBS and CBS values as plain settable properties, string codes plus decimal
 * rates and amounts, with no logic of its own. InfoIbsCbsHelper.CarregarConfigIbsCbs builds it
 * from a CONFIGICMS row and fills only the two codes, the three rates, their reduction percentages
 * and the three effective rates.
 */
namespace Consumer.Services.Fiscal
{
    public class InfoIbsCbs
    {
        /// <summary>
        /// Not assigned by CarregarConfigIbsCbs, so an instance built there has Codigo 0.
        /// </summary>
        public short Codigo { get; set; }
        public string CST_UB13 { get; set; }
        public string cClassTrib_UB14 { get; set; }
        public decimal vBC_UB16 { get; set; }
        public decimal pIBSUF_UB18 { get; set; }
        public decimal pDif_UB22 { get; set; }
        public decimal vDif_UB23 { get; set; }
        public decimal vDevTrib_UB25 { get; set; }
        public decimal pRedAliq_UB27 { get; set; }
        /// <summary>
        /// Set by CarregarConfigIbsCbs from pIBSUF_UB18 reduced by pRedAliq_UB27, passed through
        /// FormatacaoHelper.Truncar with 2.
        /// </summary>
        public decimal pAliqEfet_UB28 { get; set; }
        public decimal vIBSUF_UB35 { get; set; }
        public decimal pIBSMun_UB37 { get; set; }
        public decimal pDif_UB41 { get; set; }
        public decimal vDif_UB42 { get; set; }
        public decimal vDevTrib_UB44 { get; set; }
        public decimal pRedAliq_UB46 { get; set; }
        public decimal pAliqEfet_UB47 { get; set; }
        public decimal vIBSMun_UB54 { get; set; }
        public decimal vIBS_UB54a { get; set; }
        public decimal pCBS_UB56 { get; set; }
        public decimal pDif_UB60 { get; set; }
        public decimal vDif_UB61 { get; set; }
        public decimal vDevTrib_UB63 { get; set; }
        public decimal pRedAliq_UB65 { get; set; }
        public decimal pAliqEfet_UB66 { get; set; }
        public decimal vCBS_UB67 { get; set; }
        /// <summary>
        /// Nothing from here to the end is set by CarregarConfigIbsCbs, so these stay null or 0
        /// after it.
        /// </summary>
        public string CSTReg_UB69 { get; set; }
        public string cClassTribReg_UB70 { get; set; }
        public decimal pAliqEfetRegIBSUF_UB71 { get; set; }
        public decimal vTribRegIBSUF_UB72 { get; set; }
        public decimal pAliqEfetRegIBSMun_UB72a { get; set; }
        public decimal vTribRegIBSMun_UB72b { get; set; }
        public decimal pAliqEfetRegCBS_UB72c { get; set; }
        public decimal vTribRegCBS_UB72d { get; set; }
    }
}
