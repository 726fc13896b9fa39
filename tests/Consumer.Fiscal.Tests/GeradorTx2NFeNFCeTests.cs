/*
 * Checks the TX2 text that GeradorTx2NFeNFCe writes for an NFC-e (model 65) and an NF-e (model
 * 55), one field=value per line. Conteudo builds a minimal Simples Nacional sale with one item and
 * one payment, and each test changes only what its case needs before reading the lines back. The
 * tests pin the record framing, number formats and enum codes. They also pin the fields each model
 * leaves out, the offline resend header, and the tax fields chosen by tax regime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common.Fiscal;
using Consumer.CommonObjects;
using MelvoLix.Commom;
using MelvoLix.Commom.NFeNFCe;
using MelvoLix.NFe;
using Xunit;

namespace Consumer.Fiscal.Tests
{
    public class GeradorTx2NFeNFCeTests
    {
        /// <summary>
        /// Both issue and exit dates are set, and NFC-e output drops the exit date while NF-e keeps
        /// it. The item carries both a CSOSN and a CST, so the tax regime decides which one is
        /// written.
        /// </summary>
        private static ConteudoEmissao Conteudo(short modelo)
        {
            return new ConteudoEmissao
            {
                versao_A02 = "4.00",
                cUF_B02 = 35,
                cNF_B03 = 12345678,
                natOp_B04 = "VENDA",
                mod_B06 = modelo,
                serie_B07 = 1,
                nNF_B08 = 42,
                dhEmi_B09 = new DateTimeOffset(2024, 5, 10, 14, 30, 0, TimeSpan.FromHours(-3)),
                dhSaiEnt_B10 = new DateTimeOffset(2024, 5, 10, 14, 30, 0, TimeSpan.FromHours(-3)),
                tpNF_B11 = TiposOperacao.Saida,
                idDest_B11a = IdentificadoresLocalDestinoOperacao.OperacaoInterna,
                cMunFG_B12 = 3550308,
                tpImp_B21 = modelo == 65 ? FormatosImpressaoDanfe.DanfeNfceEletronica : FormatosImpressaoDanfe.DanfeNormalRetrato,
                tpEmis_B22 = 1,
                tpAmb_B24 = TiposAmbiente.Homologacao,
                finNFe_B25 = FinalidadesEmissao.Normal,
                indFinal_B25a = IndicadoresOperacaoConsumidor.ConsumidorFinal,
                indPres_B25b = IndicadoresPresenca.OperacaoPresencial,
                verProc_B27 = "1.0",
                BlocoC = new NFeBlocoCEmitente
                {
                    CNPJ_C02 = "11222333000181", xNome_C03 = "RESTAURANTE TESTE LTDA", xFant_C04 = "TESTE",
                    xLgr_C06 = "RUA A", nro_C07 = "10", xBairro_C09 = "CENTRO", cMun_C10 = 3550308, xMun_C11 = "SAO PAULO",
                    UF_C12 = "SP", CEP_C13 = "01001000", cPais_C14 = 1058, xPais_C15 = "BRASIL", IE_C17 = "111111111111",
                    CRT_C21 = RegimesTributarios.SimplesNacional
                },
                ListaItens = new List<ConteudoEmissaoItem>
                {
                    new ConteudoEmissaoItem
                    {
                        // The CR-LF inside the description comes out as one space (PIZZA GRANDE),
                        // and 2 x 5 = 10 agrees with vProd_I11 and the payment.
                        nItem_H02 = 1, cProd_I02 = "100", cEAN_I03 = "SEM GTIN", xProd_I04 = "PIZZA\r\nGRANDE", NCM_I05 = "19059090",
                        CFOP_I08 = 5102, uCom_I09 = "UN", qCom_I10 = 2, vUnCom_I10a = 5, vProd_I11 = 10, cEANTrib_I12 = "SEM GTIN",
                        uTrib_I13 = "UN", qTrib_I14 = 2, vUnTrib_I14a = 5, indTot_I17b = 1, CSOSN_N12a = "102", CST_N12 = "00",
                        CST_Q06 = "99", TipoAliquotaPis = "P", CST_S06 = "99", TipoAliquotaCofins = "P"
                    }
                },
                ListaPagamentos = new List<ConteudoEmissaoPagamento>
                {
                    new ConteudoEmissaoPagamento { indPag_YA01b = 0, tPag_YA02 = 1, vPag_YA03 = 10 }
                },
                vProd_W07 = 10,
                vNF_W16 = 10,
                modFrete_X02 = ModalidadesFrete.SemOcorrenciaTransporte
            };
        }

        private static List<string> Linhas(ConteudoEmissao conteudo, bool viaComponente)
        {
            // viaComponente picks the framing: true opens straight at INCLUIR, while false opens
            // with formato=tx2, or with the SaaS header for an offline resend.
            var tx2 = new GeradorTx2NFeNFCe { Conteudo = conteudo }.ConverterParaTx2(viaComponente);
            // Dropping empty lines lets First and Last land on records.
            return tx2.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        [Fact]
        public void NFCe_ViaComponente_WritesTheRecordFromIncluirToSalvar()
        {
            var linhas = Linhas(Conteudo(65), true);

            Assert.Equal("INCLUIR", linhas.First());
            Assert.Equal("SALVAR", linhas.Last());
            Assert.DoesNotContain("formato=tx2", linhas);
            Assert.Contains("mod_B06=65", linhas);
            Assert.Contains("serie_B07=1", linhas);
            Assert.Contains("nNF_B08=42", linhas);
            // Dates keep their offset in ISO form, and enums go out as codes: NFC-e DANFE as 5,
            // homologation as 2, in person as 1.
            Assert.Contains("dhEmi_B09=2024-05-10T14:30:00-03:00", linhas);
            Assert.Contains("tpImp_B21=5", linhas);
            Assert.Contains("tpAmb_B24=2", linhas);
            Assert.Contains("indPres_B25b=1", linhas);
            // NFC-e writes no exit date, no intermediary indicator and no carrier CNPJ, even
            // though the exit date is set in the content.
            Assert.DoesNotContain(linhas, l => l.StartsWith("dhSaiEnt_B10") || l.StartsWith("indIntermed_B25c") || l.StartsWith("CNPJ_X04"));
            Assert.Contains("CRT_C21=1", linhas);

            // Simples Nacional: the item goes out with its CSOSN, not its CST.
            Assert.Contains("CSOSN_N12a=102", linhas);
            Assert.DoesNotContain("CST_N12=00", linhas);
            Assert.Contains("xProd_I04=PIZZA GRANDE", linhas);
            // Quantities and unit prices carry four decimals and totals two, with a dot as
            // separator. A PIS base of 0.00 is written though none was given.
            Assert.Contains("qCom_I10=2.0000", linhas);
            Assert.Contains("vUnCom_I10a=5.0000", linhas);
            Assert.Contains("vProd_I11=10.00", linhas);
            Assert.Contains("vBC_Q07=0.00", linhas);
            Assert.True(linhas.IndexOf("INCLUIRITEM") < linhas.IndexOf("SALVARITEM"));

            // The payment forms its own part block, with the payment type padded to two digits (1
            // becomes 01).
            Assert.Equal(new[] { "INCLUIRPARTE=YA", "indPag_YA01b=0", "tPag_YA02=01", "vPag_YA03=10.00", "SALVARPARTE=YA" },
                linhas.SkipWhile(l => l != "INCLUIRPARTE=YA").Take(5));
            Assert.Contains("vNF_W16=10.00", linhas);
            // vNFTot_W60 is written as 0.00 though it was never set.
            Assert.Contains("vNFTot_W60=0.00", linhas);
        }

        [Fact]
        public void NFCe_ResendOffline_StartsWithTheSaaSHeader()
        {
            var conteudo = Conteudo(65);
            // A resend with emission type 9 opens the file with the SaaS header: group, issuer
            // CNPJ, lot 0, format and IgnorarModo, all before INCLUIR.
            conteudo.Reenvio = true;
            conteudo.tpEmis_B22 = 9;
            conteudo.ConteudoModelo = new ConteudoModeloNFCe { GrupoSaaS = "G1" };

            var linhas = Linhas(conteudo, false);

            Assert.Equal(new[] { "Grupo=G1", "Cnpj=11222333000181", "numLote=0", "formato=tx2", "IgnorarModo=True", "INCLUIR" }, linhas.Take(6));
            Assert.Contains("tpEmis_B22=9", linhas);

            conteudo.ConteudoModelo = null;
            // Without ConteudoModelo there is no SaaS group, and the resend is refused with
            // RuleValidationException.
            Assert.Throws<RuleValidationException>(() => Linhas(conteudo, false));
        }

        [Fact]
        public void NFe_WritesRecipientTaxesAuthorizedDownloadAndTransport()
        {
            var conteudo = Conteudo(55);
            // For an internet sale with no intermediary, indIntermed_B25c is written as 0, unlike
            // in the NFC-e case.
            conteudo.indPres_B25b = IndicadoresPresenca.NaoPresencialInternet;
            conteudo.indIntermed_B25c = IndicadoresIntermediacao.SemIntermediador;
            conteudo.CNPJ_GA02 = "99888777000166";
            conteudo.BlocoC.UF_C12 = "MG";
            conteudo.BlocoC.CRT_C21 = RegimesTributarios.RegimeNormal;
            // The recipient has both a CNPJ and a CPF, and TipoDocumentoDestinatario Cnpj lets
            // only the CNPJ go out.
            conteudo.BlocoE = new NFeBlocoEDestinatario
            {
                TipoDocumentoDestinatario = TiposDocumentoDestinatario.Cnpj,
                CNPJ_E02 = "33444555000199", CPF_E03 = "12345678909", xNome_E04 = "CLIENTE SA", indIEDest_E16a = 1, IE_E17 = "222222222",
                EnderecoDestinatario = new NFeBlocoEEnderDest { xLgr_E06 = "RUA B", nro_E07 = "5", xBairro_E09 = "BAIRRO", cMun_E10 = 3106200, xMun_E11 = "BELO HORIZONTE", UF_E12 = "MG", cPais_E14 = 1058, xPais_E15 = "BRASIL" }
            };
            var item = conteudo.ListaItens[0];
            item.CST_N12 = "20";
            // CST 20 with a 10% base reduction: 10 less 10% gives a base of 9, and 18% of 9 is
            // 1.62.
            item.pRedBC_N14 = 10; item.vBC_N15 = 9; item.pICMS_N16 = 18; item.vICMS_N17 = 1.62m;
            conteudo.AdicionarResponsavelTecnico = true;
            conteudo.CNPJ_ZD02 = "11222333000181";
            conteudo.idCSRT_ZD08 = "01";
            conteudo.CNPJ_X04 = "11222333000181";
            conteudo.UF_X10 = "MG";

            var linhas = Linhas(conteudo, false);

            // Without a resend, the NF-e file opens with formato=tx2 and has no lot line.
            Assert.Equal("formato=tx2", linhas.First());
            Assert.DoesNotContain("numLote=0", linhas);
            Assert.Contains("mod_B06=55", linhas);
            Assert.Contains("dhSaiEnt_B10=2024-05-10T14:30:00-03:00", linhas);
            Assert.Contains("indIntermed_B25c=0", linhas);

            Assert.Contains("CNPJ_E02=33444555000199", linhas);
            Assert.DoesNotContain(linhas, l => l.StartsWith("CPF_E03"));
            Assert.Contains("IE_E17=222222222", linhas);
            // CNPJ_GA02 becomes the authorized-download part block.
            Assert.Equal(new[] { "INCLUIRPARTE=AUTXML", "CNPJ_GA02=99888777000166", "SALVARPARTE=AUTXML" },
                linhas.SkipWhile(l => l != "INCLUIRPARTE=AUTXML").Take(3));

            // Regime normal: CST 20 with its base reduction and ICMS.
            Assert.Contains("CST_N12=20", linhas);
            Assert.DoesNotContain(linhas, l => l.StartsWith("CSOSN_N12a"));
            Assert.Contains("pRedBC_N14=10.00", linhas);
            Assert.Contains("vBC_N15=9.00", linhas);
            Assert.Contains("vICMS_N17=1.62", linhas);

            // Not in person: the carrier group carries the issuer.
            Assert.Contains("CNPJ_X04=11222333000181", linhas);
            Assert.Contains("UF_X10=MG", linhas);
            // idCSRT_ZD08 shows that the technical-contact block is written once
            // AdicionarResponsavelTecnico is set.
            Assert.Contains("idCSRT_ZD08=01", linhas);
        }
    }
}
