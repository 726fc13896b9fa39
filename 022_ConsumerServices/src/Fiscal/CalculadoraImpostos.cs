/*
 * Turns an item's tax settings and net value into filled tax groups: ICMS, PIS, COFINS, IS and
 * IBS/CBS, plus an IVA result. Every method is static and builds a new result object from its
 * inputs, then returns it. The net value comes in as a parameter, and so does the quantity where a
 * per-unit rate applies. The ICMS method runs a chain of separate checks on the situation code.
 * Later checks read values that earlier ones wrote or cleared, so their order matters. The PIS and
 * COFINS methods come in NF-e/NFC-e and Sat pairs that differ mainly in how the percentage rate is
 * stored.
 */
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Common.Fiscal;

namespace Consumer.Services.Fiscal;

/// <summary>
/// Has no fields, so nothing is shared between calls; each method works only on its arguments and
/// its own new result.
/// </summary>
public class CalculadoraImpostos
{
    /// <summary>
    /// vBC starts equal to valorLiquido, and each situation-code block then fills or clears fields
    /// on that one object. A code that matches no block keeps vBC and the copied rates but gets no
    /// computed amounts.
    /// </summary>
    public static Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels.NFeItemIcms CalcularIcms(InfoIcms infoicms, decimal valorLiquido,
        string formaCalcIcmsDeson, short icmsDesonDiminuiNF)
    {
        // The rates are copied through Truncar(2) before any branch runs. Every amount below uses
        // these copied values, not the raw infoicms ones. modBC is set to 3 for every code.
        Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels.NFeItemIcms nFeItemICMS = new()
        {
            N11_orig = infoicms.OrigemMercadoria_N11,
            N12_CST = infoicms.SituacaoTributaria_N12,
            N13_modBC = 3,
            N14_pRedBC = infoicms.PercentualReducaoBCIcms_N14.Truncar(2),
            N16_pICMS = infoicms.AliquotaIcms_N16.Truncar(2),
            N17b_pFCP = infoicms.PercentualFCP_N17b.Truncar(2),
            N18_modBCST = infoicms.ModalidadeBaseCalculoIcmsST_N18,
            N19_pMVAST = infoicms.PercentualMVAST_N19.TruncarNullable(2),
            N20_pRedBCST = infoicms.PercentualReducaoBCIcmsST_N20.TruncarNullable(2),
            N22_pICMSST = infoicms.AliquotaIcmsST_N22.TruncarNullable(2),
            N23b_pFCPST = infoicms.PercentualFCPST_N23b.TruncarNullable(2),
            N26a_pST = infoicms.AliquotaSupConsumidor_N26a.TruncarNullable(2),
            N27b_pFCPSTRet = infoicms.PercentualFCPSTRet_N27b.TruncarNullable(2),
            N29_pCredSN = infoicms.PercentualCreditoSN_N29.TruncarNullable(2),
            N34_pRedBCEfet = infoicms.PercentualRedBCEfet_N34.TruncarNullable(2),
            N36_pICMSEfet = infoicms.PercentualICMSEfet_N36.TruncarNullable(2),
        };

        // These are scratch values reused by the blocks below. Each block sets them before reading
        // them, so nothing carries over from one block to the next.
        decimal fracao = 0m;
        decimal multiplicador = 0m;
        decimal d = 0m;

        nFeItemICMS.N15_vBC = valorLiquido;
        // These codes do not send their own rates or the ST modality, so those fields are cleared.
        // Csosn900 is not in this list, so it keeps them for the computations further down.
        if (infoicms.SituacaoTributaria_N12.In(MelvoLix.IcmsSitTrib.Csosn101, MelvoLix.IcmsSitTrib.Csosn102, MelvoLix.IcmsSitTrib.Csosn103,
                MelvoLix.IcmsSitTrib.Csosn300, MelvoLix.IcmsSitTrib.Csosn400))
        {
            nFeItemICMS.N14_pRedBC = null;
            nFeItemICMS.N16_pICMS = null;
            nFeItemICMS.N17b_pFCP = null;
            nFeItemICMS.N18_modBCST = null;
            nFeItemICMS.N26a_pST = null;
        }

        // Csosn101 is not cleared here because the credit step near the end reads N15_vBC.Value
        // for it before clearing vBC itself.
        if (infoicms.SituacaoTributaria_N12.In(MelvoLix.IcmsSitTrib.Csosn102, MelvoLix.IcmsSitTrib.Csosn103, MelvoLix.IcmsSitTrib.Csosn300, MelvoLix.IcmsSitTrib.Csosn400))
        {
            nFeItemICMS.N15_vBC = null;
        }

        // For codes that can carry a base reduction, vBC becomes valorLiquido times the multiplier
        // RetornarMultiplicador returns for pRedBC. With a multiplier of 0.6, a net value of
        // 200.00 gives a base of 120.00.
        if (infoicms.SituacaoTributaria_N12.In(MelvoLix.IcmsSitTrib.Cst20, MelvoLix.IcmsSitTrib.Cst90, MelvoLix.IcmsSitTrib.Csosn900))
        {
            multiplicador = nFeItemICMS.N14_pRedBC.RetornarMultiplicador();
            nFeItemICMS.N15_vBC = (valorLiquido * multiplicador).Truncar(2);
        }

        // The own tax is the base, possibly already reduced above, times the rate over 100. A base
        // of 120.00 at 18% gives 21.60.
        if (infoicms.SituacaoTributaria_N12.In(MelvoLix.IcmsSitTrib.Cst00, MelvoLix.IcmsSitTrib.Cst20, MelvoLix.IcmsSitTrib.Cst90, MelvoLix.IcmsSitTrib.Csosn900))
        {
            fracao = nFeItemICMS.N16_pICMS.GetValueOrDefault() / 100m;
            nFeItemICMS.N17_vICMS = (nFeItemICMS.N15_vBC * fracao).Truncar(2);
        }

        // A null pFCP fails the comparison, so vFCP stays null unless a positive rate was given.
        // Csosn900 never gets this amount.
        if (infoicms.SituacaoTributaria_N12.In(MelvoLix.IcmsSitTrib.Cst00, MelvoLix.IcmsSitTrib.Cst20, MelvoLix.IcmsSitTrib.Cst90) &&
            nFeItemICMS.N17b_pFCP > 0m)
        {
            fracao = nFeItemICMS.N17b_pFCP.Value / 100m;
            nFeItemICMS.N17c_vFCP = (nFeItemICMS.N15_vBC * fracao).Truncar(2);
        }

        if (infoicms.SituacaoTributaria_N12.In(MelvoLix.IcmsSitTrib.Cst90, MelvoLix.IcmsSitTrib.Csosn900))
        {
            // ST is computed only when a modality survived the clearing above and pICMSST is
            // positive; a null pICMSST fails the comparison.
            if (nFeItemICMS.N18_modBCST.HasValue)
            {
                if (nFeItemICMS.N22_pICMSST > 0m)
                {
                    // The ST base is vBC raised by the MVA percentage, then scaled by the pRedBCST
                    // multiplier. A base of 100.00 with MVA 40% and a multiplier of 1 gives vBCST
                    // 140.00.
                    fracao = nFeItemICMS.N19_pMVAST.GetValueOrDefault() / 100m;
                    d = nFeItemICMS.N15_vBC.GetValueOrDefault() * (1m + fracao);
                    multiplicador = nFeItemICMS.N20_pRedBCST.RetornarMultiplicador();
                    nFeItemICMS.N21_vBCST = (d * multiplicador).Truncar(2);

                    // The ST amount is the tax on vBCST minus the own tax from the earlier block:
                    // 140.00 at 18% is 25.20, less an own tax of 18.00, leaves 7.20. This relies
                    // on that block having run first, which holds because Cst90 and Csosn900
                    // appear in both lists.
                    fracao = nFeItemICMS.N22_pICMSST.Value / 100m;
                    d = (nFeItemICMS.N21_vBCST.Value * fracao).Truncar(2);
                    nFeItemICMS.N23_vICMSST = d - nFeItemICMS.N17_vICMS;
                    fracao = nFeItemICMS.N23b_pFCPST.GetValueOrDefault() / 100m;
                    // FCP-ST subtracts the own FCP, which is set only when pFCP > 0. Otherwise
                    // N17c_vFCP is null and counts as zero.
                    nFeItemICMS.N23d_vFCPST = (nFeItemICMS.N21_vBCST * fracao -
                                               nFeItemICMS.N17c_vFCP.GetValueOrDefault()).Truncar(2);
                }
            }
        }

        if (infoicms.SituacaoTributaria_N12.In(MelvoLix.IcmsSitTrib.Cst20, MelvoLix.IcmsSitTrib.Cst30, MelvoLix.IcmsSitTrib.Cst40, MelvoLix.IcmsSitTrib.Cst41,
                MelvoLix.IcmsSitTrib.Cst50, MelvoLix.IcmsSitTrib.Cst70, MelvoLix.IcmsSitTrib.Cst90))
        {
            // This block runs only when the percentage, the motive and a calculation form are all
            // given. A form that matches neither branch below leaves vICMSDeson unset, but the
            // flag and motive are still recorded.
            if (infoicms.PercentualIcmsDeson_N28a.HasValue &&
                infoicms.MotivoIcmsDeson_N28.HasValue &&
                formaCalcIcmsDeson.ToStringOrNull() != null)
            {
                // Both forms read N15_vBC.Value, so this block must stay ahead of the step that
                // clears vBC for Cst40 and Cst41.
                fracao = infoicms.PercentualIcmsDeson_N28a.Value / 100m;
                multiplicador = nFeItemICMS.N14_pRedBC.RetornarMultiplicador();

                // The simple form applies the percentage straight to the base: 100.00 at 20% gives
                // 20.00.
                if (formaCalcIcmsDeson == ConstantesICMSDeson.BaseSimples)
                {
                    nFeItemICMS.N28a_vICMSDeson = (nFeItemICMS.N15_vBC.Value * fracao).Truncar(2);
                }
                else if (formaCalcIcmsDeson == ConstantesICMSDeson.BasePorDentro)
                {
                    // Cst20 and Cst70 bring the reduction multiplier into the formula. Other codes
                    // use base / (1 - f) * f, so 100.00 at 20% gives 125.00 * 0.20 = 25.00. In
                    // both cases the percentage must stay below 100, because 1 - f is a divisor
                    // and dividing a decimal by zero throws.
                    if (infoicms.SituacaoTributaria_N12.In(MelvoLix.IcmsSitTrib.Cst20, MelvoLix.IcmsSitTrib.Cst70))
                    {
                        // With a base of 100.00, a percentage of 20% and a multiplier of 0.5, x is
                        // 90.00, B39 is 112.50 and the amount is 12.50. A multiplier of 1 makes
                        // the amount zero.
                        decimal? x = nFeItemICMS.N15_vBC.Value * (1 - (fracao * multiplicador));
                        var B39 = x / (decimal.One - fracao);
                        nFeItemICMS.N28a_vICMSDeson = (B39.Value - nFeItemICMS.N15_vBC.Value).Truncar(2);
                    }
                    else
                    {
                        //Para CSTs que não possuem RedBC
                        nFeItemICMS.N28a_vICMSDeson =
                            ((nFeItemICMS.N15_vBC.Value / (1 - fracao)) * fracao).Truncar(2);
                    }
                }

                // The flag is always copied. The amount is repeated into vICMSDesonDescNF only
                // when ToBoolean reads the flag as true.
                nFeItemICMS.N28_ICMSDesonDescNF = icmsDesonDiminuiNF;
                if (icmsDesonDiminuiNF.ToBoolean())
                {
                    nFeItemICMS.N28_vICMSDesonDescNF = nFeItemICMS.N28a_vICMSDeson;
                }

                nFeItemICMS.N28_motDesICMS = infoicms.MotivoIcmsDeson_N28;
            }
        }

        // This clearing must come after the desoneration block above, which reads vBC for these
        // same codes.
        if (infoicms.SituacaoTributaria_N12.In(MelvoLix.IcmsSitTrib.Cst40, MelvoLix.IcmsSitTrib.Cst41))
        {
            nFeItemICMS.N15_vBC = null;
        }

        // The retained values are copied from the input as given, and pST is overwritten with the
        // input value without Truncar. No earlier block touches these codes, so vBC still equals
        // valorLiquido here.
        if (infoicms.SituacaoTributaria_N12.In(MelvoLix.IcmsSitTrib.Cst60, MelvoLix.IcmsSitTrib.Csosn500))
        {
            nFeItemICMS.N26_vBCSTRet = infoicms.ValorBCIcmsSTRetido_N26;
            nFeItemICMS.N26a_pST = infoicms.AliquotaSupConsumidor_N26a;
            nFeItemICMS.N26b_vICMSSubstituto = infoicms.ValorIcmsProprioSub_N26b;
            nFeItemICMS.N27_vICMSSTRet = infoicms.ValorIcmsSTRet_N27;
            nFeItemICMS.N27a_vBCFCPSTRet = infoicms.ValorBCFCPSTRet_N27a;
            nFeItemICMS.N27d_vFCPSTRet = infoicms.valorFCPSTRet_N27d;
            // The effective base is vBC scaled by the pRedBCEfet multiplier, and the effective tax
            // is that base times pICMSEfet over 100. With 100.00, a multiplier of 1 and 18% this
            // gives 100.00 and 18.00. vBC is cleared only after it has been read.
            multiplicador = nFeItemICMS.N34_pRedBCEfet.RetornarMultiplicador();
            nFeItemICMS.N35_vBCEfet = (nFeItemICMS.N15_vBC.Value * multiplicador).Truncar(2);

            fracao = nFeItemICMS.N36_pICMSEfet.GetValueOrDefault() / 100m;
            nFeItemICMS.N37_vICMSEfet = (nFeItemICMS.N35_vBCEfet.Value * fracao).Truncar(2);
            nFeItemICMS.N15_vBC = null;
        }

        // The credit is vBC times pCredSN over 100 and is computed only when pCredSN is given.
        // Csosn900 uses its possibly reduced base, and Csosn101 clears vBC only after this read.
        if (infoicms.SituacaoTributaria_N12.In(MelvoLix.IcmsSitTrib.Csosn101, MelvoLix.IcmsSitTrib.Csosn900))
        {
            if (nFeItemICMS.N29_pCredSN.HasValue)
            {
                fracao = nFeItemICMS.N29_pCredSN.Value / 100m;
                nFeItemICMS.N30_vCredICMSSN = (nFeItemICMS.N15_vBC.Value * fracao).Truncar(2);
            }

            if (infoicms.SituacaoTributaria_N12.In(MelvoLix.IcmsSitTrib.Csosn101))
            {
                nFeItemICMS.N15_vBC = null;
            }
        }

        // The I05h to I05j fields are filled only for a non-empty code and a positive percentage.
        // The amount uses vBC as left by all the steps above, so for codes that cleared it the
        // multiplication yields null.
        if (!string.IsNullOrEmpty(infoicms.CodCredPresumido_I05h) && infoicms.PerCredPresumido_I05i.ToDecimal() > decimal.Zero)
        {
            nFeItemICMS.I05h_cCredPresumido = infoicms.CodCredPresumido_I05h;
            nFeItemICMS.I05i_pCredPresumido = infoicms.PerCredPresumido_I05i;
            nFeItemICMS.I05j_vCredPresumido = (nFeItemICMS.N15_vBC * (infoicms.PerCredPresumido_I05i.ToDecimal() / 100)).Truncar(2);
        }

        return nFeItemICMS;
    }

    /// <summary>
    /// The CST defaults to "07" when Situacao is null or empty. A code outside the handled ones
    /// gets only the CST and no amounts.
    /// </summary>
    public static Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels.NFeItemPis CalcularPisNFeNFCe(InfoPis info, decimal valLiquido, decimal qtd)
    {
        string cst = "07";
        if (!string.IsNullOrEmpty(info.Situacao))
        {
            cst = info.Situacao;
        }

        Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels.NFeItemPis nFeItemPIS = new Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels.NFeItemPis
        {
            Q06_CST = cst
        };

        decimal d = 0m;
        // In the percentage form, base and rate pass through Truncar(2) and vPIS is the base times
        // the rate over 100. A base of 100.00 at 1.65 gives 1.65.
        if (cst.In("01", "02"))
        {
            var Q07 = valLiquido.Truncar(2);
            var Q08 = info.Aliquota.Truncar(2);
            d = (Q07 * (Q08 / 100)).Truncar(2);

            nFeItemPIS.Q07_vBC = Q07;
            nFeItemPIS.Q08_pPIS = Q08;
            nFeItemPIS.Q09_vPIS = d;
        }
        else if (cst.In("03"))
        {
            // In the per-unit form, quantity and rate pass through Truncar(4) and are multiplied.
            // 3 units at 0.5000 give 1.50.
            var Q10 = qtd.Truncar(4);
            var Q11 = info.Aliquota.Truncar(4);
            d = (Q10 * Q11).Truncar(2);

            nFeItemPIS.Q10_qBCProd = Q10;
            nFeItemPIS.Q11_vAliqProd = Q11;
            nFeItemPIS.Q09_vPIS = d;
        }
        else if (cst.In("49", "99"))
        {
            // For these codes TipoAliquota picks percentage ("P") or per-unit ("V"). Any other
            // value fills neither set of fields, and vPIS is written as zero.
            nFeItemPIS.TipoAliquota = info.TipoAliquota;
            if (info.TipoAliquota == "P")
            {
                var Q07 = valLiquido.Truncar(2);
                var Q08 = info.Aliquota.Truncar(2);
                d = (Q07 * (Q08 / 100)).Truncar(2);

                nFeItemPIS.Q07_vBC = Q07;
                nFeItemPIS.Q08_pPIS = Q08;
            }
            else if (info.TipoAliquota == "V")
            {
                var Q10 = qtd.Truncar(4);
                var Q11 = info.Aliquota.Truncar(4);
                d = (Q10 * Q11).Truncar(2);

                nFeItemPIS.Q10_qBCProd = Q10;
                nFeItemPIS.Q11_vAliqProd = Q11;
            }
            nFeItemPIS.Q09_vPIS = d;
        }

        return nFeItemPIS;
    }

    /// <summary>
    /// Applies the same CST default, branches and arithmetic as CalcularPisNFeNFCe, writing the
    /// S-prefixed COFINS fields.
    /// </summary>
    public static Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels.NFeItemCofins CalcularCofinsNFeNFCe(InfoCofins info, decimal valLiquido, decimal qtd)
    {
        string cst = "07";
        if (!string.IsNullOrEmpty(info.Situacao))
        {
            cst = info.Situacao;
        }

        Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels.NFeItemCofins nFeItemCOFINS = new Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels.NFeItemCofins
        {
            S06_CST = cst
        };

        decimal d = 0m;
        if (cst.In("01", "02"))
        {
            var S07 = valLiquido.Truncar(2);
            var S08 = info.Aliquota.Truncar(2);
            d = (S07 * (S08 / 100)).Truncar(2);

            nFeItemCOFINS.S07_vBC = S07;
            nFeItemCOFINS.S08_pCOFINS = S08;
            nFeItemCOFINS.S11_vCOFINS = d;
        }
        else if (cst.In("03"))
        {
            var S09 = qtd.Truncar(4);
            var S10 = info.Aliquota.Truncar(4);
            d = (S09 * S10).Truncar(2);

            nFeItemCOFINS.S09_qBCProd = S09;
            nFeItemCOFINS.S10_vAliqProd = S10;
            nFeItemCOFINS.S11_vCOFINS = d;
        }
        else if (cst.In("49", "99"))
        {
            nFeItemCOFINS.TipoAliquota = info.TipoAliquota;
            if (info.TipoAliquota == "P")
            {
                var S07 = valLiquido.Truncar(2);
                var S08 = info.Aliquota.Truncar(2);
                d = (S07 * (S08 / 100)).Truncar(2);

                nFeItemCOFINS.S07_vBC = S07;
                nFeItemCOFINS.S08_pCOFINS = S08;
            }
            else if (info.TipoAliquota == "V")
            {
                var S09 = qtd.Truncar(4);
                var S10 = info.Aliquota.Truncar(4);
                d = (S09 * S10).Truncar(2);

                nFeItemCOFINS.S09_qBCProd = S09;
                nFeItemCOFINS.S10_vAliqProd = S10;
            }
            nFeItemCOFINS.S11_vCOFINS = d;
        }

        return nFeItemCOFINS;
    }

    /// <summary>
    /// Unlike the NF-e version, "05" also counts as a percentage code and "49" gets no amounts.
    /// </summary>
    public static Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels.NFeItemPis CalcularPisSat(InfoPis info, decimal valLiquido, decimal qtd)
    {
        const int _valPercFixo = 100;
        string cst = "07";
        if (!string.IsNullOrEmpty(info.Situacao))
        {
            cst = info.Situacao;
        }

        Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels.NFeItemPis nFeItemPIS = new Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels.NFeItemPis
        {
            Q06_CST = cst
        };

        decimal d = 0m;
        if (cst.In("01", "02", "05"))
        {
            decimal Q07 = valLiquido.Truncar(2);
            // The percentage is stored as a fraction through Truncar(4): an Aliquota of 1.65
            // becomes Q08 0.0165. The amount is then base times Q08 with no further division, so
            // 100.00 gives 1.65.
            decimal Q08 = (info.Aliquota / _valPercFixo).Truncar(4);
            d = (Q07 * Q08).Truncar(2);

            nFeItemPIS.Q07_vBC = Q07;
            nFeItemPIS.Q08_pPIS = Q08;
            nFeItemPIS.Q09_vPIS = d;
        }
        else if (cst.In("03"))
        {
            decimal Q10 = qtd.Truncar(4);
            decimal Q11 = info.Aliquota.Truncar(4);
            d = (Q10 * Q11).Truncar(2);

            nFeItemPIS.Q10_qBCProd = Q10;
            nFeItemPIS.Q11_vAliqProd = Q11;
            nFeItemPIS.Q09_vPIS = d;
        }
        else if (cst.In("99"))
        {
            nFeItemPIS.TipoAliquota = info.TipoAliquota;
            if (info.TipoAliquota == "P")
            {
                decimal Q07 = valLiquido.Truncar(2);
                decimal Q08 = (info.Aliquota / _valPercFixo).Truncar(4);
                d = (Q07 * Q08).Truncar(2);

                nFeItemPIS.Q07_vBC = Q07;
                nFeItemPIS.Q08_pPIS = Q08;
            }
            else if (info.TipoAliquota == "V")
            {
                decimal Q10 = qtd.Truncar(4);
                decimal Q11 = info.Aliquota.Truncar(4);
                d = (Q10 * Q11).Truncar(2);

                nFeItemPIS.Q10_qBCProd = Q10;
                nFeItemPIS.Q11_vAliqProd = Q11;
            }
            nFeItemPIS.Q09_vPIS = d;
        }

        return nFeItemPIS;
    }

    /// <summary>
    /// Follows the same rules as CalcularPisSat, including the fraction-stored rate and code "05",
    /// writing the COFINS fields.
    /// </summary>
    public static Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels.NFeItemCofins CalcularCofinsSat(InfoCofins info, decimal valLiquido, decimal qtd)
    {
        const int _valPercFixo = 100;
        string cst = "07";
        if (!string.IsNullOrEmpty(info.Situacao))
        {
            cst = info.Situacao;
        }

        Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels.NFeItemCofins nFeItemCOFINS = new Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels.NFeItemCofins
        {
            S06_CST = cst
        };

        decimal d = 0m;
        if (cst.In("01", "02", "05"))
        {
            decimal S07 = valLiquido.Truncar(2);
            decimal S08 = (info.Aliquota / _valPercFixo).Truncar(4);
            d = (S07 * S08).Truncar(2);

            nFeItemCOFINS.S07_vBC = S07;
            nFeItemCOFINS.S08_pCOFINS = S08;
            nFeItemCOFINS.S11_vCOFINS = d;
        }
        else if (cst == "03")
        {
            decimal S09 = qtd.Truncar(4);
            decimal S10 = info.Aliquota.Truncar(4);
            d = (S09 * S10).Truncar(2);

            nFeItemCOFINS.S09_qBCProd = S09;
            nFeItemCOFINS.S10_vAliqProd = S10;
            nFeItemCOFINS.S11_vCOFINS = d;
        }
        else if (cst == "99")
        {
            nFeItemCOFINS.TipoAliquota = info.TipoAliquota;
            if (info.TipoAliquota == "P")
            {
                decimal S07 = valLiquido.Truncar(2);
                decimal S08 = (info.Aliquota / _valPercFixo).Truncar(4);
                d = (S07 * S08).Truncar(2);

                nFeItemCOFINS.S07_vBC = S07;
                nFeItemCOFINS.S08_pCOFINS = S08;
            }
            else if (info.TipoAliquota == "V")
            {
                decimal S09 = qtd.Truncar(4);
                decimal S10 = info.Aliquota.Truncar(4);
                d = (S09 * S10).Truncar(2);

                nFeItemCOFINS.S09_qBCProd = S09;
                nFeItemCOFINS.S10_vAliqProd = S10;
            }
            nFeItemCOFINS.S11_vCOFINS = d;
        }

        return nFeItemCOFINS;
    }

    /// <summary>
    /// Only the percentage passes through Truncar(2); ValorLiquido is stored as given. ValorIva is
    /// the net value times the rate over 100: 250.00 at 10% gives 25.00.
    /// </summary>
    public static IvaCalculado CalcularIva(decimal valLiquido, decimal percentual)
    {
        IvaCalculado result = new()
        {
            ValorLiquido = valLiquido,
            Percentual = percentual.Truncar(2)
        };

        result.ValorIva = (result.ValorLiquido * result.Percentual / 100).Truncar(2);
        return result;
    }

    public static Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels.NFeItemIs CalcularImpostoSeletivo(InfoIs info, decimal valLiquido)
    {
        // Null codes become empty strings, so the emptiness check below covers both null and blank
        // input.
        var cstIS = (info.CSTIS_UB02 ?? "").Trim();
        var cClassTribIS = (info.cClassTribIS_UB03 ?? "").Trim();

        Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels.NFeItemIs nFeItemIs = new()
        {
            UB02_CSTIS = cstIS,
            UB03_cClassTribIS = cClassTribIS
        };

        decimal vIs = 0m, base_ = 0m, aliq = 0m;

        base_ = valLiquido.Truncar(2);
        aliq = info.pIS_UB06.Truncar(2);
        vIs = (base_ * (aliq / 100m)).Truncar(2);

        // The amount is always computed, but base, rate and vIS are written only when both codes
        // are present. Otherwise only the codes are returned.
        if (!string.IsNullOrEmpty(cstIS) && !string.IsNullOrEmpty(cClassTribIS))
        {
            nFeItemIs.UB05_vBCIS = base_;
            nFeItemIs.UB06_pIS = aliq;
            nFeItemIs.UB11_vIS = vIs;
        }

        return nFeItemIs;
    }

    public static Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels.NFeItemIbsCbs CalcularIbsCbs(InfoIbsCbs info, decimal valLiquido)
    {
        var cst = (info.CST_UB13 ?? "").Trim();
        var cClassTrib = (info.cClassTrib_UB14 ?? "").Trim();

        Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels.NFeItemIbsCbs nFe = new()
        {
            UB13_CST = cst,
            UB14_cClassTrib = cClassTrib
        };
        // Without both codes, the result carries only the codes and no base or amounts.
        if (string.IsNullOrEmpty(cst) || string.IsNullOrEmpty(cClassTrib)) return nFe;

        decimal vBC = 0m, vIbs = 0m, vCbs = 0m, aliq = 0m;

        vBC = valLiquido.Truncar(2);
        nFe.UB16_vBC = vBC;

        //IBS Mun
        aliq = info.pIBSMun_UB37.Truncar(2);
        nFe.UB37_pIBSMun = aliq;
        // A positive reduction swaps the nominal rate for the effective rate given in the input;
        // that rate is read, not derived from the reduction here. The state and CBS parts below
        // follow the same rule.
        if (info.pRedAliq_UB46 > decimal.Zero)
        {
            nFe.UB46_pRedAliq = info.pRedAliq_UB46.Truncar(2);
            nFe.UB47_pAliqEfet = info.pAliqEfet_UB47.Truncar(2);
            aliq = nFe.UB47_pAliqEfet;
        }
        vIbs = (vBC * (aliq / 100m)).Truncar(2);
        nFe.UB54_vIBSMun = vIbs;
        // vIBS starts as the municipal amount and the state amount is added to it below, so these
        // lines must keep their order.
        nFe.UB54a_vIBS = vIbs;

        //IBS Est
        aliq = info.pIBSUF_UB18.Truncar(2);
        nFe.UB18_pIBSUF = aliq;
        if (info.pRedAliq_UB27 > decimal.Zero)
        {
            nFe.UB27_pRedAliq = info.pRedAliq_UB27.Truncar(2);
            nFe.UB28_pAliqEfet = info.pAliqEfet_UB28.Truncar(2);
            aliq = nFe.UB28_pAliqEfet;
        }
        vIbs = (vBC * (aliq / 100m)).Truncar(2);
        nFe.UB35_vIBSUF = vIbs;
        // With a base of 1000.00, a municipal rate of 0.05 and a state rate of 0.10, the amounts
        // are 0.50 and 1.00, so vIBS is 1.50.
        nFe.UB54a_vIBS += vIbs;

        //CBS
        aliq = info.pCBS_UB56.Truncar(2);
        nFe.UB56_pCBS = aliq;
        if (info.pRedAliq_UB65 > decimal.Zero)
        {
            nFe.UB65_pRedAliq = info.pRedAliq_UB65.Truncar(2);
            nFe.UB66_pAliqEfet = info.pAliqEfet_UB66.Truncar(2);
            aliq = nFe.UB66_pAliqEfet;
        }
        vCbs = (vBC * (aliq / 100m)).Truncar(2);
        // CBS uses the same base and reduction rule as the IBS parts but is kept out of vIBS.
        nFe.UB67_vCBS = vCbs;

        return nFe;
    }
}
