/*
 * Turns the fiscal note content held in the inherited Conteudo object into a sequence of tx2
 * entries for a model 55 or model 65 note, passing each field to the inherited Add. PrepararItens
 * may first add header lines (batch number, format, re-send group and CNPJ, IgnorarModo), then
 * wraps every field between INCLUIR and SALVAR. Inside that wrapper, private Preencher methods run
 * in a fixed order, one per layout group, and repeated groups (referenced notes, items, payments,
 * intermediary, authorized CNPJ) get their own open and save markers. Many fields are included or
 * skipped depending on the model, tax regime, item CST or CSOSN codes, emitter state, or whether a
 * rate or value is above zero.
 */
using CALVONO.Common;
using CALVONO.Common.Fiscal;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MelvoLix.Commom;
using CALVONO.Common.Extensions;
using MelvoLix.Commom.NFeNFCe;
using Consumer.CommonObjects;

namespace MelvoLix.NFe
{
    /// <summary>
    /// Declares no fields of its own: everything it adds is read from the base class's Conteudo,
    /// and entries go out through the base class's Add overloads.
    /// </summary>
    public class GeradorTx2NFeNFCe : GeradorTx2
    {
        /// <summary>
        /// When emiteNFViaComponente is true the whole header block is skipped, so the first entry
        /// added is INCLUIR.
        /// </summary>
        public override void PrepararItens(bool emiteNFViaComponente)
        {
            if (!emiteNFViaComponente)
            {
                if (Conteudo.mod_B06 == 65)
                {
                    // A model 65 re-send needs ConteudoModelo; when it is null the
                    // RuleValidationException is thrown before numLote or any field has been
                    // added.
                    if (Conteudo.Reenvio)
                    {
                        if (this.Conteudo.ConteudoModelo == null)
                        {
                            throw new RuleValidationException("Conteúdo do modelo requerido para esta operação.");
                        }

                        // If ConteudoModelo is some other type, no Grupo or Cnpj entry is added
                        // and processing continues normally.
                        if (this.Conteudo.ConteudoModelo is ConteudoModeloNFCe)
                        {
                            var conteudoModeloNFCe = this.Conteudo.ConteudoModelo as ConteudoModeloNFCe;
                            Add("Grupo", conteudoModeloNFCe.GrupoSaaS);
                            Add("Cnpj", Conteudo.BlocoC.CNPJ_C02);
                        }
                    }
                    // numLote=0 is added for every model 65 note, whether or not it is a re-send.
                    Add("numLote=0");
                }

                Add("formato=tx2");

                // Example: model 65, Reenvio true and tpEmis_B22 of 9 adds IgnorarModo=True, while
                // the same note with tpEmis_B22 of 1 does not. Because it sits inside the header
                // block, it is never added when emitting through the component.
                if (Conteudo.mod_B06 == 65 && Conteudo.Reenvio && Conteudo.tpEmis_B22 == 9)
                    Add("IgnorarModo=True");
            }

            // All group methods must run between INCLUIR and SALVAR. They are called in
            // group-letter order A, B, BA, C, E, GA, I, W, X, YA, YB, Z, ZD, so the order of the
            // calls below is the order of the output.
            Add("INCLUIR");

            PreencherGrupoADadosNotaFiscal();
            PreencherGrupoBIdentificacaoNotaFiscal();
            PreencherGrupoBADocumentoFiscalReferenciado();
            PreencherGrupoCIdentificacaoEmitente();
            PreencherGrupoEIdentificacaoDestinatario();
            PreencherGrupoGAAutorizacao();
            PreencherGrupoIProdutos();
            PreencherGrupoWTotal();
            PreencherGrupoXInfoTransporte();
            PreencherGrupoYAPagamentos();
            PreencherGrupoYBIntermediador();
            PreencherGrupoZInfoAdicional();
            PreencherGrupoZDResponsavelTecnico();

            Add("SALVAR");
        }

        private void PreencherGrupoADadosNotaFiscal()
        {
            Add("versao_A02", Conteudo.versao_A02);
            Add("Id_A03", Conteudo.Id_A03);
        }

        private void PreencherGrupoBIdentificacaoNotaFiscal()
        {
            Add("cUF_B02", Conteudo.cUF_B02);
            Add("cNF_B03", Conteudo.cNF_B03);
            Add("natOp_B04", Conteudo.natOp_B04);
            Add("mod_B06", Conteudo.mod_B06);
            Add("serie_B07", Conteudo.serie_B07);
            Add("nNF_B08", Conteudo.nNF_B08);
            Add("dhEmi_B09", Conteudo.dhEmi_B09);

            // The exit/entry date is added only for model 55; model 65 notes omit it.
            if (Conteudo.mod_B06 == 55)
                Add("dhSaiEnt_B10", Conteudo.dhSaiEnt_B10);

            // Enum-typed fields are cast to byte, so Add receives the numeric value of the enum
            // instead of the enum itself.
            Add("tpNF_B11", (byte)Conteudo.tpNF_B11);
            Add("idDest_B11a", (byte)Conteudo.idDest_B11a);
            Add("cMunFG_B12", Conteudo.cMunFG_B12);
            Add("tpImp_B21", (byte)Conteudo.tpImp_B21);
            Add("tpEmis_B22", Conteudo.tpEmis_B22);
            Add("cDV_B23", Conteudo.cDV_B23);
            Add("tpAmb_B24", (byte)Conteudo.tpAmb_B24);
            Add("finNFe_B25", (byte)Conteudo.finNFe_B25);
            Add("indFinal_B25a", (byte)Conteudo.indFinal_B25a);
            Add("indPres_B25b", (byte)Conteudo.indPres_B25b);

            // Both tests must pass. The first passes when the emission date is on or after
            // NTVigencia.Inicio_2020_006_Prod, or when the environment is not homologation.
            // Example: a homologation note dated before that start is skipped; a production note
            // of any date goes on to the presence check in RegrasValidacaoNF.
            if (Conteudo.dhEmi_B09 >= NTVigencia.Inicio_2020_006_Prod || Conteudo.tpAmb_B24 != TiposAmbiente.Homologacao)
                if (MelvoLix.Commom.NFeNFCe.RegrasValidacaoNF.VerificarNecessidadeIndicativoIntermediador(Conteudo.indPres_B25b))
                    Add("indIntermed_B25c", (byte)Conteudo.indIntermed_B25c);

            Add("procEmi_B26", Conteudo.procEmi_B26);
            Add("verProc_B27", Conteudo.verProc_B27);
        }

        private void PreencherGrupoBADocumentoFiscalReferenciado()
        {
            // Adds one NREF part per referenced document, and nothing at all for an empty list.
            // These markers use the two-argument Add form, while other parts pass "INCLUIRPARTE=…"
            // as a single string.
            foreach (ConteudoEmissaoDocReferenciado referencia in Conteudo.ListaReferencias)
            {
                Add("INCLUIRPARTE", "NREF");
                Add("refNFe_BA02", referencia.BA02_refNFe);
                Add("SALVARPARTE", "NREF");
            } 
        }

        private void PreencherGrupoCIdentificacaoEmitente()
        {
            Add("CNPJ_C02", Conteudo.BlocoC.CNPJ_C02);
            Add("xNome_C03", Conteudo.BlocoC.xNome_C03);
            Add("xFant_C04", Conteudo.BlocoC.xFant_C04);
            Add("xLgr_C06", Conteudo.BlocoC.xLgr_C06);
            Add("nro_C07", Conteudo.BlocoC.nro_C07);
            Add("xCpl_C08", Conteudo.BlocoC.xCpl_C08, true);
            Add("xBairro_C09", Conteudo.BlocoC.xBairro_C09);
            Add("cMun_C10", Conteudo.BlocoC.cMun_C10);
            Add("xMun_C11", Conteudo.BlocoC.xMun_C11);
            Add("UF_C12", Conteudo.BlocoC.UF_C12);
            Add("CEP_C13", Conteudo.BlocoC.CEP_C13);
            Add("cPais_C14", Conteudo.BlocoC.cPais_C14);
            Add("xPais_C15", Conteudo.BlocoC.xPais_C15);
            Add("fone_C16", Conteudo.BlocoC.fone_C16);
            Add("IE_C17", Conteudo.BlocoC.IE_C17);
            Add("CRT_C21", (byte)Conteudo.BlocoC.CRT_C21);
        }

        private void PreencherGrupoEIdentificacaoDestinatario()
        {
            // A null BlocoE or a Nenhum document type skips the whole recipient group, including
            // the name and IE indicator.
            if (Conteudo.BlocoE == null)
                return;

            if (Conteudo.BlocoE.TipoDocumentoDestinatario == TiposDocumentoDestinatario.Nenhum)
                return;

            // At most one identifying document is added. Any enum value not listed falls through
            // with no document, but the name, indicator and address below are still added.
            switch (Conteudo.BlocoE.TipoDocumentoDestinatario)
            {
                case TiposDocumentoDestinatario.Cnpj:
                    Add("CNPJ_E02", Conteudo.BlocoE.CNPJ_E02);
                    break;
                case TiposDocumentoDestinatario.Cpf:
                    Add("CPF_E03", Conteudo.BlocoE.CPF_E03);
                    break;
                case TiposDocumentoDestinatario.IdentificacaoEstrangeira:
                    Add("idEstrangeiro_E03a", Conteudo.BlocoE.idEstrangeiro_E03a);
                    break;
            }

            Add("xNome_E04", Conteudo.BlocoE.xNome_E04, true);
            Add("indIEDest_E16a", Conteudo.BlocoE.indIEDest_E16a);

            // Address fields are added only when EnderecoDestinatario is present; a null cMun_E10
            // is passed as 0.
            if (Conteudo.BlocoE.EnderecoDestinatario != null)
            {
                Add("xLgr_E06", Conteudo.BlocoE.EnderecoDestinatario.xLgr_E06);
                Add("nro_E07", Conteudo.BlocoE.EnderecoDestinatario.nro_E07);
                Add("xCpl_E08", Conteudo.BlocoE.EnderecoDestinatario.xCpl_E08, true);
                Add("xBairro_E09", Conteudo.BlocoE.EnderecoDestinatario.xBairro_E09);
                Add("cMun_E10", Conteudo.BlocoE.EnderecoDestinatario.cMun_E10??0);
                Add("xMun_E11", Conteudo.BlocoE.EnderecoDestinatario.xMun_E11);
                Add("UF_E12", Conteudo.BlocoE.EnderecoDestinatario.UF_E12);
                Add("CEP_E13", Conteudo.BlocoE.EnderecoDestinatario.CEP_E13, true);
                Add("cPais_E14", Conteudo.BlocoE.EnderecoDestinatario.cPais_E14);
                Add("xPais_E15", Conteudo.BlocoE.EnderecoDestinatario.xPais_E15);
                Add("fone_E16", Conteudo.BlocoE.EnderecoDestinatario.fone_E16);

                // IE, IM and email are added only for model 55, and because this check is nested
                // under the address test, a model 55 recipient with no address gets none of them.
                if (Conteudo.mod_B06 == 55)
                {
                    Add("IE_E17", Conteudo.BlocoE.IE_E17, true);
                    Add("IM_E18a", Conteudo.BlocoE.IM_E18a, true);
                    Add("email_E19", Conteudo.BlocoE.email_E19, true);
                }
            }
        }

        private void PreencherGrupoGAAutorizacao()
        {
            // The authorized CNPJ part is skipped for model 65, and also when CNPJ_GA02 is null or
            // empty.
            if (Conteudo.mod_B06 == 65)
                return;

            if (string.IsNullOrEmpty(Conteudo.CNPJ_GA02))
                return;

            Add("INCLUIRPARTE=AUTXML");
            Add("CNPJ_GA02", Conteudo.CNPJ_GA02);
            Add("SALVARPARTE=AUTXML");
        }

        private void PreencherGrupoIProdutos()
        {
            // These are declared outside the loop and set per item from the emitter regime. When
            // CRT matches neither branch they stay as the previous item's values, or empty for the
            // first item.
            string cst = "";
            string nomeCst = "";
            foreach (ConteudoEmissaoItem item in Conteudo.ListaItens)
            {
                // Regime normal sends the item's CST_N12 under that tag, while Simples Nacional
                // and MEI send CSOSN_N12a instead. The In checks below mix both code sets, so
                // "00", "20" and "60" react to CST codes and "101", "500" and "900" react to CSOSN
                // codes. For example, a Simples item with CSOSN "500" on a model 55 note reaches
                // the retained-ST branch.
                if (Conteudo.BlocoC.CRT_C21 == RegimesTributarios.RegimeNormal)
                {
                    cst = item.CST_N12;
                    nomeCst = "CST_N12";
                }
                else if (Conteudo.BlocoC.CRT_C21 == RegimesTributarios.SimplesNacional || Conteudo.BlocoC.CRT_C21 == RegimesTributarios.Mei)
                {
                    cst = item.CSOSN_N12a;
                    nomeCst = "CSOSN_N12a";
                }

                // Each item's fields sit between INCLUIRITEM and SALVARITEM. An empty item list
                // adds no item blocks.
                Add("INCLUIRITEM");
                Add("nItem_H02", item.nItem_H02);
                Add("cProd_I02", item.cProd_I02);
                Add("cEAN_I03", item.cEAN_I03);
                Add("xProd_I04", item.xProd_I04);
                Add("NCM_I05", item.NCM_I05);                
                // EXTIPI and CEST are added only when the item has a non-empty value.
                if (!string.IsNullOrEmpty(item.EXTIPI_I06))
                    Add("EXTIPI_I06", item.EXTIPI_I06);

                if (!string.IsNullOrEmpty(item.CEST_I05c))
                    Add("CEST_I05c", item.CEST_I05c);

                // Whether cBenef is added depends on the emitter's state and the code chosen
                // above, as decided by ValoresEstaduais.
                if (ValoresEstaduais.InformarCodigoBeneficioFiscal(Conteudo.BlocoC.UF_C12, cst))
                    Add("cBenef_I05f", item.cBenef_I05f, false);

                // The presumed-credit trio needs both the state rule in ValoresEstaduais and a
                // non-empty credit code; the code, rate and value are always added together.
                if (ValoresEstaduais.PermiteInformarBeneFisCreditoPresumido(Conteudo.BlocoC.UF_C12, cst) &&
                    !string.IsNullOrEmpty(item.cCredPresumido_I05h)
                )
                {
                    Add("cCredPresumido_I05h", item.cCredPresumido_I05h, false);
                    Add("pCredPresumido_I05i", item.pCredPresumido_I05i, 2);
                    Add("vCredPresumido_I05j", item.vCredPresumido_I05j, 2);
                }

                Add("CFOP_I08", item.CFOP_I08);
                Add("uCom_I09", item.uCom_I09);
                Add("qCom_I10", item.qCom_I10, 4);
                Add("vUnCom_I10a", item.vUnCom_I10a, 4);
                Add("vProd_I11", item.vProd_I11, 2);
                Add("cEANTrib_I12", item.cEANTrib_I12);
                Add("uTrib_I13", item.uTrib_I13);
                Add("qTrib_I14", item.qTrib_I14, 4);
                Add("vUnTrib_I14a", item.vUnTrib_I14a, 4);
                Add("vDesc_I17", item.vDesc_I17, 2, true);
                Add("vOutro_I17a", item.vOutro_I17a, 2, true);
                Add("indTot_I17b", item.indTot_I17b);
                Add("vTotTrib_M02", item.vTotTrib_M02, 2);
                Add("vItem_VB01", item.vItem_VB01, 2);

                Add("orig_N11", item.orig_N11);
                // Uses the tag name chosen from the regime, so one line serves both CST and CSOSN.
                Add(nomeCst, cst);
                Add("modBC_N13", item.modBC_N13);

                // Example: with cst "20" and pRedBC_N14 of "0", ToDecimal gives 0, so no reduction
                // entry is added; a rate of "10" adds it.
                if (cst.In("20", "90", "900") && item.pRedBC_N14.ToDecimal() > 0)
                    Add("pRedBC_N14", item.pRedBC_N14, 2, true);

                // Base, rate and ICMS value are added for codes 00, 20, 90 and 900, with no check
                // that they are non-zero.
                if (cst.In("00", "20", "90", "900"))
                {
                    Add("vBC_N15", item.vBC_N15, 2);
                    Add("pICMS_N16", item.pICMS_N16, 2);
                    Add("vICMS_N17", item.vICMS_N17, 2);
                }

                // The FCP trio needs a code of 00, 20 or 90 (not 900) and a positive pFCP_N17b.
                // Its base entry reuses the item's vBC_N15, so the FCP base always equals the ICMS
                // base.
                if (cst.In("00", "20", "90") && item.pFCP_N17b.ToDecimal() > 0)
                {
                    Add("vBCFCP_N17a", item.vBC_N15, 2);
                    Add("pFCP_N17b", item.pFCP_N17b, 2);
                    Add("vFCP_N17c", item.vFCP_N17c, 2);
                }

                // The ST group is added only for model 55 with code 90 or 900. A null modBCST_N18
                // is passed as 0, and the FCP-ST base reuses vBCST_N21.
                if (Conteudo.mod_B06 == 55 && cst.In("90", "900"))
                {
                    Add("modBCST_N18", item.modBCST_N18 ?? 0);
                    Add("pMVAST_N19", item.pMVAST_N19, 2, true);
                    Add("pRedBCST_N20", item.pRedBCST_N20, 2, true);
                    Add("vBCST_N21", item.vBCST_N21, 2);
                    Add("pICMSST_N22", item.pICMSST_N22, 2);
                    Add("vICMSST_N23", item.vICMSST_N23, 2);

                    if (item.pFCPST_N23b.ToDecimal() > 0)
                    {
                        Add("vBCFCPST_N23a", item.vBCST_N21, 2);
                        Add("pFCPST_N23b", item.pFCPST_N23b, 2);
                        Add("vFCPST_N23d", item.vFCPST_N23d, 2);
                    }
                }

                // For model 55 items coded 60 or 500, each retained-ST value is checked and added
                // on its own only when above zero. The retained FCP trio and the effective-rate
                // quartet are each gated by their rate.
                if (Conteudo.mod_B06 == 55)
                {
                    if (cst.In("60", "500"))
                    {
                        if (item.vBCSTRet_N26 > 0M)
                            Add("vBCSTRet_N26", item.vBCSTRet_N26, 2);

                        if (item.pST_N26a > 0M)
                            Add("pST_N26a", item.pST_N26a, 2);

                        if (item.vICMSSubstituto_N26b > 0M)
                            Add("vICMSSubstituto_N26b", item.vICMSSubstituto_N26b, 2);

                        if (item.vICMSSTRet_N27 > 0M)
                            Add("vICMSSTRet_N27", item.vICMSSTRet_N27, 2);

                        if (item.pFCPSTRet_N27b.ToDecimal() > 0)
                        {
                            Add("vBCFCPSTRet_N27a", item.vBCFCPSTRet_N27a, 2);
                            Add("pFCPSTRet_N27b", item.pFCPSTRet_N27b, 2);
                            Add("vFCPSTRet_N27d", item.vFCPSTRet_N27d, 2);
                        }

                        if (item.pICMSEfet_N36.ToDecimal() > 0)
                        {
                            Add("pRedBCEfet_N34", item.pRedBCEfet_N34, 2);
                            Add("vBCEfet_N35", item.vBCEfet_N35, 2);
                            Add("pICMSEfet_N36", item.pICMSEfet_N36, 2);
                            Add("vICMSEfet_N37", item.vICMSEfet_N37, 2);
                        }
                    }
                }
                else if (Conteudo.BlocoC.UF_C12 == UFSiglasBr.RioJaneiro || Debugger.IsAttached)
                {
                    if (cst.In("60", "500") && item.pICMSEfet_N36.ToDecimal() > 0)
                    {
                        Add("pRedBCEfet_N34", item.pRedBCEfet_N34, 2);
                        Add("vBCEfet_N35", item.vBCEfet_N35, 2);
                        Add("pICMSEfet_N36", item.pICMSEfet_N36, 2);
                        Add("vICMSEfet_N37", item.vICMSEfet_N37, 2);
                    }
                }

                // Relief value and reason are added for the listed codes only when the value is
                // non-zero; GetValueOrDefault makes a null value count as 0, and a null reason is
                // passed as 0.
                if (cst.In("20", "30", "40", "41", "50", "70", "90"))
                {
                    if (item.vICMSDeson_N28a.GetValueOrDefault() != 0)
                    {
                        Add("vICMSDeson_N28a", item.vICMSDeson_N28a, 2);
                        Add("motDesICMS_N28", item.motDesICMS_N28 ?? 0);
                    }
                }

                // Simples credit rate and value are added for model 55 items with code 101 or 900.
                if (Conteudo.mod_B06 == 55 && cst.In("101", "900"))
                {
                    Add("pCredSN_N29", item.pCredSN_N29, 2);
                    Add("vCredICMSSN_N30", item.vCredICMSSN_N30, 2);
                }

                // CST_Q06 is always added. Codes 01 and 02 add a percentage base, 03 adds a
                // quantity base, and 49 and 99 pick one by TipoAliquotaPis "P" or "V". Any other
                // TipoAliquotaPis adds only vPIS_Q09, and other CSTs add nothing beyond the code.
                Add("CST_Q06", item.CST_Q06);
                if (item.CST_Q06.In("01", "02"))
                {
                    Add("vBC_Q07", item.vBC_Q07, 2);
                    Add("pPIS_Q08", item.pPIS_Q08, 4);
                    Add("vPIS_Q09", item.vPIS_Q09, 2);
                }
                else if (item.CST_Q06 == "03")
                {
                    Add("qBCProd_Q10", item.qBCProd_Q10, 4);
                    Add("vAliqProd_Q11", item.vAliqProd_Q11, 4);
                    Add("vPIS_Q09", item.vPIS_Q09, 2);
                }
                else if (item.CST_Q06.In("49", "99"))
                {
                    if (item.TipoAliquotaPis == "P")
                    {
                        Add("vBC_Q07", item.vBC_Q07, 2);
                        Add("pPIS_Q08", item.pPIS_Q08, 4);
                    }
                    else if (item.TipoAliquotaPis == "V")
                    {
                        Add("qBCProd_Q10", item.qBCProd_Q10, 4);
                        Add("vAliqProd_Q11", item.vAliqProd_Q11, 4);
                    }
                    Add("vPIS_Q09", item.vPIS_Q09, 2);
                }
                // COFINS follows the same branching as PIS, using CST_S06 and TipoAliquotaCofins.
                Add("CST_S06", item.CST_S06);
                if (item.CST_S06.In("01", "02"))
                {
                    Add("vBC_S07", item.vBC_S07, 2);
                    Add("pCOFINS_S08", item.pCOFINS_S08, 4);
                    Add("vCOFINS_S11", item.vCOFINS_S11, 2);
                }
                else if (item.CST_S06 == "03")
                {
                    Add("qBCProd_S09", item.qBCProd_S09, 4);
                    Add("vAliqProd_S10", item.vAliqProd_S10, 4);
                    Add("vCOFINS_S11", item.vCOFINS_S11, 2);
                }
                else if (item.CST_S06.In("49", "99"))
                {
                    if (item.TipoAliquotaCofins == "P")
                    {
                        Add("vBC_S07", item.vBC_S07, 2);
                        Add("pCOFINS_S08", item.pCOFINS_S08, 4);
                    }
                    else if (item.TipoAliquotaCofins == "V")
                    {
                        Add("qBCProd_S09", item.qBCProd_S09, 4);
                        Add("vAliqProd_S10", item.vAliqProd_S10, 4);
                    }

                    Add("vCOFINS_S11", item.vCOFINS_S11, 2);
                }

                // The IS group needs both the CST and the classification code to be non-blank. The
                // same test at the W33 total decides whether vIs_W33 is added, so the two
                // conditions must stay in step.
                if (!string.IsNullOrWhiteSpace(item.CSTIS_UB02) && !string.IsNullOrWhiteSpace(item.cClassTribIS_UB03))
                {
                    Add("CSTIS_UB02", item.CSTIS_UB02);
                    Add("cClassTribIS_UB03", item.cClassTribIS_UB03);
                    Add("vBCIS_UB05", item.vBCIS_UB05, 2);
                    Add("pIS_UB06", item.pIS_UB06, 2);
                    Add("vIS_UB11", item.vIS_UB11, 2);
                }

                // The IBS/CBS group also needs both codes non-blank, matching the test before the
                // W35 to W56b totals. Each reduced-rate pair (UF, municipal, CBS) is added only
                // when its reduction percentage is above zero; the rates and values around them
                // are added unconditionally.
                if (!string.IsNullOrWhiteSpace(item.CST_UB13) && !string.IsNullOrWhiteSpace(item.cClassTrib_UB14))
                {
                    Add("CST_UB13", item.CST_UB13);
                    Add("cClassTrib_UB14", item.cClassTrib_UB14);
                    Add("vBC_UB16", item.vBC_UB16, 2);

                    Add("pIBSUF_UB18", item.pIBSUF_UB18, 2);

                    if (item.pRedAliq_UB27 > decimal.Zero)
                    {
                        Add("pRedAliq_UB27", item.pRedAliq_UB27, 2);
                        Add("pAliqEfet_UB28", item.pAliqEfet_UB28, 2);
                    }

                    Add("vIBSUF_UB35", item.vIBSUF_UB35, 2);

                    Add("pIBSMun_UB37", item.pIBSMun_UB37, 2);

                    if (item.pRedAliq_UB46 > decimal.Zero)
                    {
                        Add("pRedAliq_UB46", item.pRedAliq_UB46, 2);
                        Add("pAliqEfet_UB47", item.pAliqEfet_UB47, 2);
                    }

                    Add("vIBSMun_UB54", item.vIBSMun_UB54, 2);
                    Add("vIBS_UB54a", item.vIBS_UB54a, 2);


                    Add("pCBS_UB56", item.pCBS_UB56, 2);

                    if (item.pRedAliq_UB65 > decimal.Zero)
                    {
                        Add("pRedAliq_UB65", item.pRedAliq_UB65, 2);
                        Add("pAliqEfet_UB66", item.pAliqEfet_UB66, 2);
                    }

                    Add("vCBS_UB67", item.vCBS_UB67, 2);
                }

                // Additional product info is added last, just before SALVARITEM closes the item.
                Add("infAdProd_V01", item.infAdProd_V01, true);
                Add("SALVARITEM");
            }
        }

        private void PreencherGrupoWTotal()
        {
            // Totals from vBC_W03 to vTotTrib_W16a are added for every note, with no test on their
            // values.
            Add("vBC_W03", Conteudo.vBC_W03, 2);
            Add("vICMS_W04", Conteudo.vICMS_W04, 2);
            Add("vICMSDeson_W04a", Conteudo.vICMSDeson_W04a, 2);
            Add("vFCP_W04h", Conteudo.vFCP_W04h, 2);
            Add("vBCST_W05", Conteudo.vBCST_W05, 2);
            Add("vST_W06", Conteudo.vST_W06, 2);
            Add("vFCPST_W06a", Conteudo.vFCPST_W06a, 2);
            Add("vFCPSTRet_W06b", Conteudo.vFCPSTRet_W06b, 2);
            Add("vProd_W07", Conteudo.vProd_W07, 2);
            Add("vFrete_W08", Conteudo.vFrete_W08, 2);
            Add("vSeg_W09", Conteudo.vSeg_W09, 2);
            Add("vDesc_W10", Conteudo.vDesc_W10, 2);
            Add("vII_W11", Conteudo.vII_W11, 2);
            Add("vIPI_W12", Conteudo.vIPI_W12, 2);
            Add("vIPIDevol_W12a", Conteudo.vIPIDevol_W12a, 2);
            Add("vPIS_W13", Conteudo.vPIS_W13, 2);
            Add("vCOFINS_W14", Conteudo.vCOFINS_W14, 2);
            Add("vOutro_W15", Conteudo.vOutro_W15, 2);
            Add("vNF_W16", Conteudo.vNF_W16, 2);
            Add("vTotTrib_W16a", Conteudo.vTotTrib_W16a, 2);
            
            // Mirrors the per-item IS test: vIs_W33 is added only if at least one item carried the
            // IS group.
            if (Conteudo.ListaItens.Any(r => !string.IsNullOrWhiteSpace(r.CSTIS_UB02) && !string.IsNullOrWhiteSpace(r.cClassTribIS_UB03)))
            {
                Add("vIs_W33", Conteudo.vIs_W33, 2);
            }

            // Mirrors the per-item IBS/CBS test: these totals are added only if at least one item
            // carried that group.
            if (Conteudo.ListaItens.Any(r => !string.IsNullOrWhiteSpace(r.CST_UB13) && !string.IsNullOrWhiteSpace(r.cClassTrib_UB14)))
            {
                Add("vBCIbsCbs_W35", Conteudo.vBCIbsCbs_W35, 2);
                Add("vDif_W38", Conteudo.vDif_W38, 2);
                Add("vDevTrib_W39", Conteudo.vDevTrib_W39, 2);
                Add("vIbsUF_W41", Conteudo.vIbsUF_W41, 2);
                Add("vDif_W43", Conteudo.vDif_W43, 2);
                Add("vDevTrib_W44", Conteudo.vDevTrib_W44, 2);
                Add("vIbsMun_W46", Conteudo.vIbsMun_W46, 2);
                Add("vIbs_W47", Conteudo.vIbs_W47, 2);
                Add("vCredPres_W48", Conteudo.vCredPres_W48, 2);
                Add("vCredPresCondSus_W49", Conteudo.vCredPresCondSus_W49, 2);

                Add("vDif_W53", Conteudo.vDif_W53, 2);
                Add("vDevTrib_W54", Conteudo.vDevTrib_W54, 2);
                Add("vCbs_W56", Conteudo.vCbs_W56, 2);
                Add("vCredPres_W56a", Conteudo.vCredPres_W56a, 2);
                Add("vCredPresCondSus_W56b", Conteudo.vCredPresCondSus_W56b, 2);
            }

            // The grand total vNFTot_W60 closes the totals group and is added in every case.
            Add("vNFTot_W60", Conteudo.vNFTot_W60, 2);
        }

        private void PreencherGrupoXInfoTransporte()
        {
            // The freight mode is added for every note, and the carrier fields below are added
            // only for operations that are not in person.
            Add("modFrete_X02", (byte)Conteudo.modFrete_X02);

            if (Conteudo.indPres_B25b != IndicadoresPresenca.OperacaoPresencial)
            {
                Add("CNPJ_X04", Conteudo.CNPJ_X04);
                Add("xNome_X06", Conteudo.xNome_X06);
                Add("IE_X07", Conteudo.IE_X07);
                Add("xEnder_X08", Conteudo.xEnder_X08);
                Add("xMun_X09", Conteudo.xMun_X09);
                Add("UF_X10", Conteudo.UF_X10);
            }
        }

        private void PreencherGrupoYAPagamentos()
        {
            // One YA part is added per payment, in list order; an empty list adds no payment
            // parts.
            foreach (ConteudoEmissaoPagamento pagamento in this.Conteudo.ListaPagamentos)
            {
                Add("INCLUIRPARTE=YA");

                Add("indPag_YA01b", pagamento.indPag_YA01b);

                Add("tPag_YA02", pagamento.tPag_YA02, 2);
                                                           
                // The payment description is added only when tPag_YA02 is 99.
                if (pagamento.tPag_YA02 == 99)
                {
                    Add("xPag_YA02a", pagamento.xPag_YA02a);
                }

                Add("vPag_YA03", pagamento.vPag_YA03, 2);

                // Integration type, card CNPJ, brand and authorization code are added only for
                // payments flagged ComCartao.
                if (pagamento.ComCartao)
                {
                    Add("tpIntegra_YA04a", pagamento.tpIntegra_YA04a);

                    Add("CNPJ_YA05", pagamento.CNPJ_YA05);

                    Add("tBand_YA06", pagamento.tBand_YA06, 2, true);
                    Add("cAut_YA07", pagamento.cAut_YA07, true);
                }

                Add("SALVARPARTE=YA");
            }
        }

        private void PreencherGrupoYBIntermediador()
        {
            // Both tests must pass: a BlocoYB with any indicator other than
            // SitePlataformaTerceiros adds nothing, and the indicator alone without BlocoYB does
            // too.
            if (Conteudo.BlocoYB == null)
                return;

            if(Conteudo.indIntermed_B25c == IndicadoresIntermediacao.SitePlataformaTerceiros)
            {
                Add("INCLUIRPARTE=YB");
                Add("CNPJ_YB02", Conteudo.BlocoYB.YB02_CNPJ);
                Add("idCadIntTran_YB03", Conteudo.BlocoYB.YB03_idCadIntTran);
                Add("SALVARPARTE=YB");
            }
        }

        private void PreencherGrupoZInfoAdicional()
        {
            // Both additional-info fields are added for every note, empty or not.
            Add("infAdFisco_Z02", Conteudo.infAdFisco_Z02);

            Add("infCpl_Z03", Conteudo.infCpl_Z03);
        }

        private void PreencherGrupoZDResponsavelTecnico()
        {
            // Technical-responsible fields are added only when AdicionarResponsavelTecnico is set.
            // idCSRT_ZD08 is also needed for model 55, and only when its string form is non-empty.
            if (Conteudo.AdicionarResponsavelTecnico)
            {
                Add("CNPJ_ZD02", Conteudo.CNPJ_ZD02);
                Add("xContato_ZD04", Conteudo.xContato_ZD04);
                Add("email_ZD05", Conteudo.email_ZD05);
                Add("fone_ZD06", Conteudo.fone_ZD06);

                if (Conteudo.mod_B06 == 55 && Conteudo.idCSRT_ZD08.ToStringOrEmptyString() != "")
                {
                    Add("idCSRT_ZD08", Conteudo.idCSRT_ZD08);
                }
            }
        }


    }
}
