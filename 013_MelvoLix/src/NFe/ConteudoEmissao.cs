/*
 * Holds every value of one NF-e or NFC-e before it is turned into the text sent out, and computes
 * nothing itself. The issuer, recipient and intermediary come as separate block objects. Items,
 * referenced notes and payments come as lists that start empty. The remaining groups are flat
 * properties named after their layout ids.
 */
using System;
using System.Collections.Generic;
using CALVONO.Common.Fiscal;
using MelvoLix.Commom;
using MelvoLix.Commom.NFeNFCe;

namespace MelvoLix.NFe
{
    /// <summary>
    /// The whole content of one NF-e/NFC-e, field by field as the layout names them (tag_group),
    /// plus the system's own references. The generators read it in layout order.
    /// </summary>
    public class ConteudoEmissao
    {
        public bool Reenvio { get; set; }
        public ModelosDocumentoFiscal ModeloFiscal { get; set; }
        public short CodNFTipo { get; set; }
        public long CodigoNFInfo { get; set; }
        public int? CodigoPedido { get; set; }
        public int? CodigoProfudoNFReclas { get; set; }
        /// <summary>Data that only one sending model needs (e.g. the SaaS group of the online NFC-e).</summary>
        public ConteudoModeloBase ConteudoModelo { get; set; }
        public ConteudoEmissaoSat Sat { get; set; }

        // A
        public string versao_A02 { get; set; }
        public int Id_A03 { get; set; }

        // B
        public short cUF_B02 { get; set; }
        /// <summary>
        /// Code that enters the access key together with the fields above. cDV_B23 is the key's
        /// modulo 11 check digit.
        /// </summary>
        public int cNF_B03 { get; set; }
        public string natOp_B04 { get; set; }
        public short mod_B06 { get; set; }
        public short serie_B07 { get; set; }
        public int nNF_B08 { get; set; }
        /// <summary>
        /// DateTimeOffset keeps the UTC offset that the layout writes with the date and time, for
        /// example -03:00.
        /// </summary>
        public DateTimeOffset dhEmi_B09 { get; set; }
        public DateTimeOffset dhSaiEnt_B10 { get; set; }
        public TiposOperacao tpNF_B11 { get; set; }
        public IdentificadoresLocalDestinoOperacao idDest_B11a { get; set; }
        public int cMunFG_B12 { get; set; }
        public FormatosImpressaoDanfe tpImp_B21 { get; set; }
        public int tpEmis_B22 { get; set; }
        public int cDV_B23 { get; set; }
        public TiposAmbiente tpAmb_B24 { get; set; }
        public FinalidadesEmissao finNFe_B25 { get; set; }
        public IndicadoresOperacaoConsumidor indFinal_B25a { get; set; }
        /// <summary>
        /// For indPres 2, 3, 4 and 9, RegrasValidacaoNF.VerificarNecessidadeIndicativoIntermediador
        /// says indIntermed_B25c must be given.
        /// </summary>
        public IndicadoresPresenca indPres_B25b { get; set; }
        /// <summary>
        /// With value 1, a sale on a third party's platform, BlocoYB carries that platform's data.
        /// NTVigencia holds the production start of this indicator.
        /// </summary>
        public IndicadoresIntermediacao indIntermed_B25c { get; set; }
        public short procEmi_B26 { get; set; }
        public string verProc_B27 { get; set; }

        // BA
        public List<ConteudoEmissaoDocReferenciado> ListaReferencias { get; set; } = new List<ConteudoEmissaoDocReferenciado>();

        // C, E
        public NFeBlocoCEmitente BlocoC { get; set; }
        public NFeBlocoEDestinatario BlocoE { get; set; }

        // GA
        public string CNPJ_GA02 { get; set; }

        // H..V
        public List<ConteudoEmissaoItem> ListaItens { get; set; } = new List<ConteudoEmissaoItem>();

        // W
        public decimal vBC_W03 { get; set; }
        /// <summary>
        /// Totals are plain decimals that default to 0, so an unset total reads as zero.
        /// </summary>
        public decimal vICMS_W04 { get; set; }
        public decimal vICMSDeson_W04a { get; set; }
        public decimal vFCP_W04h { get; set; }
        public decimal vBCST_W05 { get; set; }
        public decimal vST_W06 { get; set; }
        public decimal vFCPST_W06a { get; set; }
        public decimal vFCPSTRet_W06b { get; set; }
        /// <summary>
        /// In the layout this is the sum of vProd_I11 over the items whose indTot_I17b is 1.
        /// </summary>
        public decimal vProd_W07 { get; set; }
        public decimal vFrete_W08 { get; set; }
        public decimal vSeg_W09 { get; set; }
        public decimal vDesc_W10 { get; set; }
        public decimal vII_W11 { get; set; }
        public decimal vIPI_W12 { get; set; }
        public decimal vIPIDevol_W12a { get; set; }
        public decimal vPIS_W13 { get; set; }
        public decimal vCOFINS_W14 { get; set; }
        public decimal vOutro_W15 { get; set; }
        /// <summary>
        /// In the layout, vNF is vProd minus vDesc and vICMSDeson, plus vST, vFCPST, vFrete, vSeg,
        /// vOutro, vII, vIPI and vIPIDevol. For example, vProd 100.00, vDesc 10.00 and vFrete 5.00
        /// give 95.00.
        /// </summary>
        public decimal vNF_W16 { get; set; }
        public decimal vTotTrib_W16a { get; set; }
        public decimal vIs_W33 { get; set; }
        public decimal vBCIbsCbs_W35 { get; set; }
        public decimal vDif_W38 { get; set; }
        public decimal vDevTrib_W39 { get; set; }
        public decimal vIbsUF_W41 { get; set; }
        public decimal vDif_W43 { get; set; }
        public decimal vDevTrib_W44 { get; set; }
        public decimal vIbsMun_W46 { get; set; }
        public decimal vIbs_W47 { get; set; }
        public decimal vCredPres_W48 { get; set; }
        public decimal vCredPresCondSus_W49 { get; set; }
        public decimal vDif_W53 { get; set; }
        public decimal vDevTrib_W54 { get; set; }
        public decimal vCbs_W56 { get; set; }
        public decimal vCredPres_W56a { get; set; }
        public decimal vCredPresCondSus_W56b { get; set; }
        /// <summary>
        /// Nullable, unlike the totals above, so leaving it unset is not the same as zero.
        /// </summary>
        public decimal? vNFTot_W60 { get; set; }

        // X
        public ModalidadesFrete modFrete_X02 { get; set; }
        public string CNPJ_X04 { get; set; }
        public string xNome_X06 { get; set; }
        public string IE_X07 { get; set; }
        public string xEnder_X08 { get; set; }
        public string xMun_X09 { get; set; }
        public string UF_X10 { get; set; }

        // YA, YB
        public List<ConteudoEmissaoPagamento> ListaPagamentos { get; set; } = new List<ConteudoEmissaoPagamento>();
        public NFeBlocoYBIntermediador BlocoYB { get; set; }

        // Z
        public string infAdFisco_Z02 { get; set; }
        /// <summary>
        /// Free text for the taxpayer, next to infAdFisco_Z02, which is meant for the tax
        /// authority.
        /// </summary>
        public string infCpl_Z03 { get; set; }

        // ZD
        public bool AdicionarResponsavelTecnico { get; set; }
        /// <summary>
        /// The ZD fields belong with the AdicionarResponsavelTecnico flag above.
        /// </summary>
        public string CNPJ_ZD02 { get; set; }
        public string xContato_ZD04 { get; set; }
        public string email_ZD05 { get; set; }
        public string fone_ZD06 { get; set; }
        public string idCSRT_ZD08 { get; set; }
    }
}
