/*
 * Builds the tx2 text of one CF-e SAT from Conteudo through the inherited Add calls, in a fixed
 * order: INCLUIR, the header and emitter fields, the optional buyer, one INCLUIRITEM…SALVARITEM
 * block per item, the tax total, one WA part per payment, the additional info and SALVAR.
 * PreencherItens runs only inside PrepararItens, between the buyer and the total, so the item
 * blocks fall inside the INCLUIR…SALVAR pair. Conteudo must be set first; BlocoC, ListaItens and
 * ListaPagamentos are read without null checks.
 */
using CALVONO.Common.Extensions;
using CALVONO.Common.Fiscal;

namespace MelvoLix.NFe
{
    /// <summary>
    /// Writes one CF-e SAT as tx2 text, in the groups of the SAT layout: A, B (software house),
    /// C (emitter), E (buyer), items with ICMS, PIS and COFINS, total, payments (WA) and Z.
    /// </summary>
    public class GeradorTx2Sat : GeradorTx2
    {
        public override void PrepararItens(bool emiteNFViaComponente)
        {
            // The formato=tx2 line is written only when the note is not emitted through the
            // component; otherwise the text starts at INCLUIR.
            if (!emiteNFViaComponente)
                Add("formato=tx2");

            Add("INCLUIR");
            Add("versaoDadosEnt_A03", Conteudo.Sat?.A03_versaoDadosEnt);
            Add("CNPJ_B11", Conteudo.Sat?.B11_CNPJ);
            Add("signAC_B12", Conteudo.Sat?.B12_signAC);
            // The series serie_B07 goes out as the cash register number numeroCaixa_B14.
            Add("numeroCaixa_B14", Conteudo.serie_B07, 3);

            Add("CNPJ_C02", Conteudo.BlocoC.CNPJ_C02);
            Add("IE_C12", Conteudo.BlocoC.IE_C17);
            Add("indRatISSQN_C16", "N");

            // Without a BlocoE, no buyer field is written.
            if (Conteudo.BlocoE != null)
            {
                Add("CNPJ_E02", Conteudo.BlocoE.CNPJ_E02, true);
                Add("CPF_E03", Conteudo.BlocoE.CPF_E03, true);
                Add("xNome_E04", Conteudo.BlocoE.xNome_E04, true);
            }

            PreencherItens();

            // The total tax value goes out once, after every item block.
            Add("vCFeLei12741_W22", Conteudo.vTotTrib_W16a, 2);

            // Card payments carry the card administrator code; the others only the method and value.
            foreach (ConteudoEmissaoPagamento pagamento in Conteudo.ListaPagamentos)
            {
                // Each payment is its own WA part between INCLUIRPARTE and SALVARPARTE; an empty
                // ListaPagamentos writes no WA part.
                Add("INCLUIRPARTE=WA");
                Add("cMP_WA03", pagamento.tPag_YA02, 2);
                Add("vMP_WA04", pagamento.vPag_YA03, 2);
                if (pagamento.ComCartao)
                    Add("cAdmC_WA05", pagamento.WA05_cAdmCSat, 3, true);
                Add("SALVARPARTE=WA");
            }

            Add("infCpl_Z02", Conteudo.infCpl_Z03, true);
            Add("SALVAR");
        }

        private void PreencherItens()
        {
            // Read once before the loop: CRT_C21 equal to RegimeNormal makes every item write a
            // CST; any other regime makes it write a CSOSN.
            bool regimeNormal = Conteudo.BlocoC.CRT_C21 == RegimesTributarios.RegimeNormal;

            foreach (ConteudoEmissaoItem item in Conteudo.ListaItens)
            {
                Add("INCLUIRITEM");
                Add("nItem_H02", item.nItem_H02);
                Add("cProd_I02", item.cProd_I02);
                Add("cEAN_I03", item.cEAN_I03, true);
                Add("xProd_I04", item.xProd_I04);
                Add("NCM_I05", item.NCM_I05, true);
                Add("CEST_I05w", item.CEST_I05c, true);
                Add("CFOP_I06", item.CFOP_I08);
                Add("uCom_I07", item.uCom_I09);
                Add("qCom_I08", item.qCom_I10, 4);
                Add("vUnCom_I09", item.vUnCom_I10a, 2);
                Add("indRegra_I11", "A");
                Add("vDesc_I12", item.vDesc_I17, 2, true);
                Add("vOutro_I13", item.vOutro_I17a, 2, true);
                Add("vItem12741_M02", item.vTotTrib_M02, 2);

                // ICMS: CST under the normal regime, CSOSN under Simples; the rate goes only with
                // the taxed codes.
                Add("Orig_N06", item.orig_N11);
                if (regimeNormal)
                {
                    Add("CST_N07", item.CST_N12);
                    // Only CST 00, 20 and 90 carry pICMS; for example, CST 40 writes Orig_N06 and
                    // CST_N07 alone.
                    if (item.CST_N12.In("00", "20", "90"))
                        Add("pICMS_N08", item.pICMS_N16, 2);
                }
                else
                {
                    Add("CSOSN_N10", item.CSOSN_N12a);
                    if (item.CSOSN_N12a == "900")
                        Add("pICMS_N08", item.pICMS_N16, 2);
                }

                // PIS and COFINS: "05" is taken as a percentage rate, as the SAT calculation does.
                Add("CST_Q07", item.CST_Q06);
                // For example, CST 99 with TipoAliquotaPis "P" takes the base-and-rate branch and
                // with "V" the quantity branch; with any other type, or with CST 04, only CST_Q07
                // is written.
                if (item.CST_Q06.In("01", "02", "05") || (item.CST_Q06 == "99" && item.TipoAliquotaPis == "P"))
                {
                    Add("vBC_Q08", item.vBC_Q07, 2);
                    Add("pPIS_Q09", item.pPIS_Q08, 4);
                }
                else if (item.CST_Q06 == "03" || (item.CST_Q06 == "99" && item.TipoAliquotaPis == "V"))
                {
                    Add("qBCProd_Q11", item.qBCProd_Q10, 4);
                    Add("vAliqProd_Q12", item.vAliqProd_Q11, 4);
                }

                Add("CST_S07", item.CST_S06);
                // COFINS makes the same choice as PIS, keyed on CST_S06 and TipoAliquotaCofins.
                if (item.CST_S06.In("01", "02", "05") || (item.CST_S06 == "99" && item.TipoAliquotaCofins == "P"))
                {
                    Add("vBC_S08", item.vBC_S07, 2);
                    Add("pCOFINS_S09", item.pCOFINS_S08, 4);
                }
                else if (item.CST_S06 == "03" || (item.CST_S06 == "99" && item.TipoAliquotaCofins == "V"))
                {
                    Add("qBCProd_S11", item.qBCProd_S09, 4);
                    Add("vAliqProd_S12", item.vAliqProd_S10, 4);
                }

                Add("infAdProd_V01", item.infAdProd_V01, true);
                Add("SALVARITEM");
            }
        }
    }
}
