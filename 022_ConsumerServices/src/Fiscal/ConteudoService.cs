/*
 * Builds the content of an electronic fiscal document from a stored NFInfo record, then checks it
 * before sending. GerarConteudoEnvio is the public entry point. It calls CriarConteudo, which
 * fills the ConteudoEmissao object section by section from the NFInfo row and its related tables.
 * The built object then goes through the library's AutoValidar and through ValidarConteudoGerado,
 * and any exception becomes a failed response. The order of the fill steps matters: the emitter
 * block, the tax regime and the presence indicator are read by later steps. The config rows and
 * the NF service are loaded by Inicializar, which must run before any content is built.
 */
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Common.Fiscal;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Data.Entity;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.CommonObjects.Logging;
using Consumer.Utils.Extensions.Responses;
using MelvoLix;
using NFe = MelvoLix.NFe;
using Consumer.Utils.Extensions.Logging;
using Consumer.Services.Financeiro;
using static Consumer.Services.Financeiro.PagamentoService;
using Consumer.Core.Json;
using Consumer.Common.Idiomas;
using MelvoLix.Commom.NFeNFCe;
using MelvoLix.Commom;
using System.Diagnostics;
using Consumer.ServiceAbstractions.Services.Fiscal;
using CYSAREX.Componente.Fiscal;
using Newtonsoft.Json;
using Consumer.Services.Fiscal.NFCe;
using Consumer.Services.Infra.Repositories;

namespace Consumer.Services.Fiscal
{
    /// <summary>
    /// Service that turns saved invoice data into emission content. The three fields below are
    /// shared by every fill step, so each instance depends on Inicializar having run.
    /// </summary>
    public class ConteudoService : ServiceContext
    {
        #region Métodos privados
        /// <summary>
        /// First CONFIG row. Only its UF is used here, to decide the technical-responsible block.
        /// </summary>
        private CALVONO.Consumer.Data.Entities.CONFIG config;
        /// <summary>
        /// First CONFIGNFCE row. CriarConteudo and PreencherDadosSat read it without a null check,
        /// so an empty table makes content building fail.
        /// </summary>
        private CALVONO.Consumer.Data.Entities.CONFIGNFCE configNfce;
        /// <summary>
        /// Supplies the emitter block through SelecionarDadosEmitente.
        /// </summary>
        NFService srvNf;

        public ConteudoService(ILogger logger, ConsumerContext context)
            : base(logger, context) { }

        /// <summary>
        /// Loads the shared state. Until this runs, config, configNfce and srvNf are null.
        /// </summary>
        public override void Inicializar()
        {
            // FirstOrDefault with no ordering, so a table with several rows yields whichever row
            // the query returns first.
            config = Db.CONFIG.FirstOrDefault();
            configNfce = Db.CONFIGNFCE.FirstOrDefault();
            srvNf = new NFService(Logger, Db);
        }

        /// <summary>
        /// Assembles the whole emission content for one NFInfo code. Header fields come from the
        /// NFInfo row and the numbering from the series service or the resend info. Each block is
        /// then filled by a Preencher step in a fixed order. Missing NFInfo, an invalid series or
        /// an unconvertible tax regime raise RuleValidationException. A failed emitter lookup
        /// raises ResponseException.
        /// </summary>
        private MelvoLix.NFe.ConteudoEmissao CriarConteudo(long codNFInfo, IEnvioParam param)
        {
            // This repository instance is created but not used later in the method.
            var nfInfoRepository = new NFInfoRepository(Db);
            Logger?.WriteInfo($"Início - NFInfo {codNFInfo}");
            var nfinfo = Db.NFINFO.Where(r => r.CODIGO == codNFInfo).FirstOrDefault();

            if (nfinfo == null)
                throw new RuleValidationException($"NFInfo não localizada {codNFInfo}");
            // Reloads the entity from the database so values changed since it was cached are seen.
            Db.RefreshEntity(nfinfo);

            // One timestamp is used for both the emission time and the exit/entry time, so the two
            // are identical.
            var dataAgora = System.DateTimeOffset.Now;

            MelvoLix.NFe.ConteudoEmissao conteudo = new MelvoLix.NFe.ConteudoEmissao()
            {
                Reenvio = false,
                ModeloFiscal = param.ModeloFiscal,
                CodNFTipo = nfinfo.CODNFTIPO,
                CodigoNFInfo = nfinfo.CODIGO,
                CodigoPedido = nfinfo.CODPEDIDO,
                CodigoProfudoNFReclas = nfinfo.CODPRODUTONFRECLAS,
                // A01
                versao_A02 = nfinfo.A02_VERSAO,
                Id_A03 = 0, // será preenchido posteriormente
                // B01
                cUF_B02 = nfinfo.B02_CUF,
                cNF_B03 = nfinfo.B03_CNF,
                natOp_B04 = nfinfo.B04_NATOP,
                mod_B06 = nfinfo.B06_MOD,
                serie_B07 = nfinfo.B07_SERIE,
            };

            // The number is only requested from the station series when the document is issued
            // through the component and in normal emission mode. In other modes, and outside the
            // component, nNF_B08 stays unset here unless this is a resend.
            if (configNfce.EMITENFVIACOMPONENTE == 1 && param.TipoEmissao == TiposEmissaoNF.Normal)
            {
                // Model 55 is used for ModelosDocumentoFiscal.NFe. Every other model maps to 65.
                var modelo = param.ModeloFiscal == ModelosDocumentoFiscal.NFe ? (short)55 : (short)65;

                // A resend keeps the number it already had, so no new number is taken from the
                // series.
                if (!param.Reenvio)
                {
                    var serieNf = new SerieNFService(Logger, Db);
                    var nfserieRequest = new NFSERIE() { CODIGOESTACAO = param.CodigoEstacao, MODELODOCUMENTOFISCAL = modelo, SERIE = conteudo.serie_B07 };

                    // Checks that this station may use the series on the stored record for this
                    // model. On failure the series error is logged and thrown as a rule error.
                    var validarRetorno = serieNf.ValidarSerieEstacao(nfserieRequest);

                    if (!validarRetorno.Success)
                    {
                        Logger.WriteError($"Erro ao validar série: {validarRetorno.ErrorMessage}");
                        throw new RuleValidationException(
                        $"Validação da série: {validarRetorno.ErrorMessage}"
                        );
                    }

                    // Gets the next number for this model and station. A failed response stops the
                    // build before the number is read.
                    var responseNumNf = serieNf.RetornarNumeroNFPorEstacao(modelo, param.CodigoEstacao);
                    responseNumNf.ThrowWhenFalse();
                    conteudo.nNF_B08 = responseNumNf.Model.NUMERO;
                }
            }

            // A resend always takes its number from InfoReenvio, whatever the component and
            // emission-type settings are.
            if (param.Reenvio)
            {
                conteudo.Reenvio = true;
                conteudo.nNF_B08 = param.InfoReenvio.NumNF;
            }

            conteudo.dhEmi_B09 = dataAgora;
            conteudo.dhSaiEnt_B10 = dataAgora;
            conteudo.tpNF_B11 = (MelvoLix.NFe.TiposOperacao)nfinfo.B11_TPNF;
            conteudo.idDest_B11a = (MelvoLix.NFe.IdentificadoresLocalDestinoOperacao)nfinfo.B11A_IDDEST;
            conteudo.cMunFG_B12 = nfinfo.B12_CMUNFG;


            // Model 65 gets the electronic consumer print format. Every other model, for example
            // 55, gets normal portrait.
            if (conteudo.mod_B06 == 65)
                conteudo.tpImp_B21 = MelvoLix.NFe.FormatosImpressaoDanfe.DanfeNfceEletronica;
            else
                conteudo.tpImp_B21 = MelvoLix.NFe.FormatosImpressaoDanfe.DanfeNormalRetrato;


            // The emission type comes from the call parameters, not from the stored record.
            conteudo.tpEmis_B22 = (int)param.TipoEmissao;
            conteudo.cDV_B23 = 0; // será recalculado
            conteudo.tpAmb_B24 = (TiposAmbiente)nfinfo.B24_TPAMB;

            conteudo.finNFe_B25 = (MelvoLix.NFe.FinalidadesEmissao)nfinfo.B25_FINNFE;
            conteudo.indFinal_B25a = (MelvoLix.NFe.IndicadoresOperacaoConsumidor)nfinfo.B25A_INDFINAL;
            conteudo.indPres_B25b = (IndicadoresPresenca)nfinfo.B25B_INDPRES;
            conteudo.indIntermed_B25c = (MelvoLix.Commom.NFeNFCe.IndicadoresIntermediacao)nfinfo.B25C_INDINTERMED;

            conteudo.procEmi_B26 = nfinfo.B26_PROCEMI;
            conteudo.verProc_B27 = nfinfo.B27_VERPROC;

            // Reference documents and the emitter are filled first. PreencherDadosEmitente sets
            // BlocoC, which the regime assignment, the SAT step and the transport step all write
            // to or read.
            PreencherDocumentoReferenciado(conteudo);
            PreencherDadosEmitente(conteudo);

            // SAT data is cleared and only rebuilt for model 65 when the configured document model
            // passes VerificarSat.
            conteudo.Sat = null;
            if (conteudo.mod_B06 == 65 && configNfce.MODELODOCUMENTOFISCAL.VerificarSat())
            {
                PreencherDadosSat(conteudo, param);
            }

            // BlocoC comes from the emitter lookup above, so this must stay after
            // PreencherDadosEmitente. Any exception from the cast or the assignment is logged and
            // turned into a rule error that names the stored value.
            try
            {
                conteudo.BlocoC.CRT_C21 = (RegimesTributarios)nfinfo.C21_CRT;
            }
            catch (Exception e)
            {
                Logger.WriteError(e, $"Erro ao converter regime tributário: {nfinfo.C21_CRT}");
                throw new RuleValidationException($"Falha na conversão do regime tributário: {nfinfo.C21_CRT}");
            }

            // PreencherDetalhamentoProdutos uses CRT_C21 to choose between CST and CSOSN, so the
            // regime must be set before the items are filled. The transport step reads
            // indPres_B25b and BlocoC, both set earlier.
            PreencherDadosIdentificacaoDestinatario(conteudo);

            conteudo.CNPJ_GA02 = configNfce.CNPJESCRITORIOCONTABIL;

            PreencherDetalhamentoProdutos(conteudo);
            PreencherDadosTotalizacao(conteudo, nfinfo);
            PreencherDadosTransporte(conteudo);
            PreencherPagamentos(conteudo);
            PreencherDadosIntermediador(conteudo);

            // Z
            conteudo.infAdFisco_Z02 = nfinfo.Z02_INFADFISCO;
            // The technical-responsible block is filled last. It reads tpAmb_B24 and mod_B06,
            // which were set above.
            conteudo.infCpl_Z03 = nfinfo.Z03_INFCPL;

            PreencherDadosResponsavelTecnico(conteudo);

            return conteudo;
        }

        /// <summary>
        /// Adds one reference entry per NFREFERENCIA row of this NFInfo, in CODIGO order. Only the
        /// referenced access key is copied, and no rows leave the list untouched.
        /// </summary>
        private void PreencherDocumentoReferenciado(MelvoLix.NFe.ConteudoEmissao conteudo)
        {
            Logger?.WriteInfo($"Início - NFInfo {conteudo.CodigoNFInfo}");
            foreach (var referencia in Db.NFREFERENCIA.Where(r => r.CODNFINFO == conteudo.CodigoNFInfo).OrderBy(r => r.CODIGO).ToList())
            {
                var cDocRef = new MelvoLix.NFe.ConteudoEmissaoDocReferenciado()
                {
                    BA02_refNFe = referencia.BA02_REFNFE
                };
                conteudo.ListaReferencias.Add(cDocRef);
            }
        }

        /// <summary>
        /// Replaces BlocoC with the model returned by the NF service. A failed lookup is thrown as
        /// ResponseException carrying that response, which GerarConteudoEnvio logs and returns.
        /// </summary>
        private void PreencherDadosEmitente(MelvoLix.NFe.ConteudoEmissao conteudo)
        {
            Logger?.WriteInfo($"Início - NFInfo {conteudo.CodigoNFInfo}");
            var response = srvNf.SelecionarDadosEmitente();

            if (!response.Success)
                throw new ResponseException(response);

            conteudo.BlocoC = response.Model;
        }

        private void PreencherDadosIdentificacaoDestinatario(MelvoLix.NFe.ConteudoEmissao conteudo)
        {
            Logger?.WriteInfo($"Início - NFInfo {conteudo.CodigoNFInfo}");
            // The recipient row shares its CODIGO with the NFInfo code. With that equality filter
            // the OrderBy has a single key value.
            var nfinfodest = Db.NFINFODEST.Where(r => r.CODIGO == conteudo.CodigoNFInfo)
                .OrderBy(r => r.CODIGO)
                .FirstOrDefault();

            // With no recipient row, BlocoE stays null. ValidarConteudoGerado then rejects the
            // document only for model 55.
            if (nfinfodest == null)
            {
                conteudo.BlocoE = null;
                return;
            }

            // The document type starts as Nenhum and is set below from whichever identifier is
            // present. The IE indicator falls back to 0 when the column is null.
            conteudo.BlocoE = new NFeBlocoEDestinatario()
            {
                TipoDocumentoDestinatario = TiposDocumentoDestinatario.Nenhum,
                CodigoContato = nfinfodest.CODCONTATO,
                CNPJ_E02 = nfinfodest.E02_CNPJ,
                CPF_E03 = nfinfodest.E03_CPF,
                idEstrangeiro_E03a = nfinfodest.E03A_IDESTRANGEIRO,
                xNome_E04 = nfinfodest.E04_XNOME,
                indIEDest_E16a = nfinfodest.E16A_INDIEDEST ?? 0,
                IE_E17 = nfinfodest.E17_IE,
                email_E19 = nfinfodest.E19_EMAIL
            };

            // The address block is only created when a street is stored. Country code and name
            // fall back to the fiscal constants when they are null.
            if (nfinfodest.E06_XLGR != null)
            {
                conteudo.BlocoE.EnderecoDestinatario = new NFeBlocoEEnderDest()
                {
                    xLgr_E06 = nfinfodest.E06_XLGR,
                    nro_E07 = nfinfodest.E07_NRO,
                    xCpl_E08 = nfinfodest.E08_XCPL,
                    xBairro_E09 = nfinfodest.E09_XBAIRRO,
                    cMun_E10 = nfinfodest.E10_CMUN,
                    xMun_E11 = nfinfodest.E11_XMUN,
                    UF_E12 = nfinfodest.E12_UF,
                    CEP_E13 = nfinfodest.E13_CEP,
                    cPais_E14 = nfinfodest.E14_CPAIS ?? ConstantesFiscal.CodigoPais,
                    xPais_E15 = nfinfodest.E15_XPAIS ?? ConstantesFiscal.NomePais,
                    fone_E16 = nfinfodest.E16_FONE
                };
            }

            // Priority is CNPJ, then CPF, then foreign id. For example, a row with both CNPJ and
            // CPF is typed as CNPJ. A row with none stays Nenhum, which ValidarConteudoGerado
            // reports as invalid.
            if (!string.IsNullOrEmpty(conteudo.BlocoE.CNPJ_E02))
                conteudo.BlocoE.TipoDocumentoDestinatario = TiposDocumentoDestinatario.Cnpj;
            else if (!string.IsNullOrEmpty(conteudo.BlocoE.CPF_E03))
                conteudo.BlocoE.TipoDocumentoDestinatario = TiposDocumentoDestinatario.Cpf;
            else if (!string.IsNullOrEmpty(conteudo.BlocoE.idEstrangeiro_E03a))
                conteudo.BlocoE.TipoDocumentoDestinatario = TiposDocumentoDestinatario.IdentificacaoEstrangeira;
        }

        /// <summary>
        /// Builds one item per NFITEM row of the NFInfo, in CODIGO order. Each item takes product
        /// data from the linked product detail and product, and tax values from the item's ICMS,
        /// PIS, COFINS, IS and IBS/CBS rows. The loop variables are declared outside and fully
        /// reassigned on each pass.
        /// </summary>
        private void PreencherDetalhamentoProdutos(MelvoLix.NFe.ConteudoEmissao conteudo)
        {
            string descprod = "";
            string ean = null;
            string cst = "";

            MelvoLix.NFe.ConteudoEmissaoItem cItem;
            CALVONO.Consumer.Data.Entities.PRODUTOS produtos = null;
            CALVONO.Consumer.Data.Entities.PRODUTODETALHE produtosdetalhe = null;

            Logger?.WriteInfo($"Início - NFInfo {conteudo.CodigoNFInfo}");
            foreach (var item in Db.NFITEM.Where(r => r.CODNFINFO == conteudo.CodigoNFInfo).OrderBy(r => r.CODIGO).ToList())
            {
                // Loads the detail row for the item and reaches the product through its navigation
                // property. The NCM, unit and benefit values come from the product.
                produtosdetalhe = Db.PRODUTODETALHE.FirstOrDefault(r => r.CODIGO == item.CODPRDUTODETALHE);
                produtos = produtosdetalhe.PRODUTOS;
                // The extended name wins over the product name. Either is passed through
                // TratarCaracteresEspeciais and then cut with LadoEsquerdo(120).
                if (produtosdetalhe.NomeExtendido != null)
                {
                    descprod = produtosdetalhe.NomeExtendido.TratarCaracteresEspeciais().LadoEsquerdo(120);
                }
                else
                {
                    descprod = produtos.NOME.TratarCaracteresEspeciais().LadoEsquerdo(120);
                }

                // Outside production, the first item's description is replaced by the homologation
                // constant. Every other item keeps its real name.
                if (item.H02_NITEM == 1 && conteudo.tpAmb_B24 != TiposAmbiente.Producao)
                    descprod = ConstantesNF.NotaFiscalAmbienteHomologacao;

                // The same code is used for both the commercial and the taxable EAN below. The
                // product unit abbreviation is likewise used for both units.
                ean = ObterCodigoBarras(conteudo.ModeloFiscal, produtosdetalhe.CODIGOBARRA);

                // Nullable discount, other-value and presumed-credit values fall back to 0 or an
                // empty string here.
                cItem = new MelvoLix.NFe.ConteudoEmissaoItem()
                {
                    nItem_H02 = item.H02_NITEM,
                    cProd_I02 = item.I02_CPROD,
                    cEAN_I03 = ean,
                    xProd_I04 = descprod,
                    NCM_I05 = produtos.NCM?.Trim(),
                    CEST_I05c = produtos.CEST,
                    cBenef_I05f = produtos.CODBENEFISCAL ?? "",
                    cCredPresumido_I05h = produtos.CODCREDPRESUMIDO ?? "",
                    pCredPresumido_I05i = produtos.PERCREDPRESUMIDO ?? 0,
                    CFOP_I08 = item.I08_CFOP,
                    uCom_I09 = produtos.UNIDADECOMERCIALIZACAO1.SIGLA,
                    qCom_I10 = item.I10_QCOM,
                    vUnCom_I10a = item.I10A_VUNCOM,
                    vProd_I11 = item.I11_VPROD,
                    cEANTrib_I12 = ean,
                    uTrib_I13 = produtos.UNIDADECOMERCIALIZACAO1.SIGLA,
                    qTrib_I14 = item.I14_QTRIB,
                    vUnTrib_I14a = item.I14A_VUNTRIB,
                    vDesc_I17 = item.I17_VDESC ?? 0,
                    vOutro_I17a = item.I17A_VOUTRO ?? 0,
                    indTot_I17b = item.I17B_INDTOT,
                };

                // EXTIPI is only assigned when the product has a non-empty value, so an empty
                // value leaves the item default.
                if (!string.IsNullOrEmpty(produtos.EXTIPI))
                    cItem.EXTIPI_I06 = produtos.EXTIPI;

                // a tag DI - declaração de importação não está sendo gerada, pois isso ainda não é gestionado
                cItem.vTotTrib_M02 = item.M02_VTOTTRIB.GetValueOrDefault();
                cItem.vItem_VB01 = item.VB01_VITEM.GetValueOrDefault();
                // The ICMS group fields are copied one to one from the item's ICMS row.
                cItem.orig_N11 = item.NFITEMICMS.N11_ORIG;

                cst = item.NFITEMICMS.N12_CST;

                // Under the normal regime the stored code is sent as CST. Under any other regime
                // the same stored code is sent as CSOSN, and the other field stays empty.
                if (conteudo.BlocoC.CRT_C21 == RegimesTributarios.RegimeNormal)
                {
                    cItem.CST_N12 = cst;
                }
                else
                {
                    cItem.CSOSN_N12a = cst;
                }

                cItem.modBC_N13 = item.NFITEMICMS.N13_MODBC;
                cItem.pRedBC_N14 = item.NFITEMICMS.N14_PREDBC;
                cItem.vBC_N15 = item.NFITEMICMS.N15_VBC;
                cItem.pICMS_N16 = item.NFITEMICMS.N16_PICMS;
                cItem.vICMS_N17 = item.NFITEMICMS.N17_VICMS;
                cItem.pFCP_N17b = item.NFITEMICMS.N17B_PFCP;
                cItem.vFCP_N17c = item.NFITEMICMS.N17C_VFCP;
                cItem.modBCST_N18 = item.NFITEMICMS.N18_MODBCST;
                cItem.pMVAST_N19 = item.NFITEMICMS.N19_PMVAST;
                cItem.pRedBCST_N20 = item.NFITEMICMS.N20_PREDBCST;
                cItem.vBCST_N21 = item.NFITEMICMS.N21_VBCST;
                cItem.pICMSST_N22 = item.NFITEMICMS.N22_PICMSST;
                cItem.vICMSST_N23 = item.NFITEMICMS.N23_VICMSST;
                cItem.pFCPST_N23b = item.NFITEMICMS.N23B_PFCPST;
                cItem.vFCPST_N23d = item.NFITEMICMS.N23D_VFCPST;
                cItem.vBCSTRet_N26 = item.NFITEMICMS.N26_VBCSTRET;
                cItem.pST_N26a = item.NFITEMICMS.N26A_PST;
                cItem.vICMSSubstituto_N26b = item.NFITEMICMS.N26B_VICMSSUBSTITUTO;
                cItem.vICMSSTRet_N27 = item.NFITEMICMS.N27_VICMSSTRET;
                cItem.vBCFCPSTRet_N27a = item.NFITEMICMS.N27A_VBCFCPSTRET;
                cItem.pFCPSTRet_N27b = item.NFITEMICMS.N27B_PFCPSTRET;
                cItem.vFCPSTRet_N27d = item.NFITEMICMS.N27D_VFCPSTRET;
                cItem.motDesICMS_N28 = item.NFITEMICMS.N28_MOTDESICMS;
                cItem.vICMSDeson_N28a = item.NFITEMICMS.N28A_VICMSDESON;
                cItem.vICMSDesonDescNF_N28 = item.NFITEMICMS.N28_VICMSDESONDESCNF;
                cItem.pCredSN_N29 = item.NFITEMICMS.N29_PCREDSN;
                cItem.vCredICMSSN_N30 = item.NFITEMICMS.N30_VCREDICMSSN;
                cItem.pRedBCEfet_N34 = item.NFITEMICMS.N34_PREDBCEFET;
                cItem.vBCEfet_N35 = item.NFITEMICMS.N35_VBCEFET;
                cItem.pICMSEfet_N36 = item.NFITEMICMS.N36_PICMSEFET;
                cItem.vICMSEfet_N37 = item.NFITEMICMS.N37_VICMSEFET;
                // These three assignments run after the initializer, so the item ICMS row's
                // presumed-credit values replace the product's values set above.
                cItem.cCredPresumido_I05h = item.NFITEMICMS.I05H_CCREDPRESUMIDO;
                cItem.pCredPresumido_I05i = item.NFITEMICMS.I05I_PCREDPRESUMIDO;
                cItem.vCredPresumido_I05j = item.NFITEMICMS.I05J_VCREDPRESUMIDO;

                // Preenche o bloco Q
                cItem.CST_Q06 = item.NFITEMPIS.Q06_CST;
                // PIS values are converted with ToDecimal before being assigned. The COFINS, IS
                // and IBS/CBS blocks below are converted the same way.
                cItem.TipoAliquotaPis = item.NFITEMPIS.TIPOALIQUOTA;
                cItem.vBC_Q07 = item.NFITEMPIS.Q07_VBC.ToDecimal();
                cItem.pPIS_Q08 = item.NFITEMPIS.Q08_PPIS.ToDecimal();
                cItem.vPIS_Q09 = item.NFITEMPIS.Q09_VPIS.ToDecimal();
                cItem.qBCProd_Q10 = item.NFITEMPIS.Q10_QBCPROD.ToDecimal();
                cItem.vAliqProd_Q11 = item.NFITEMPIS.Q11_VALIQPROD.ToDecimal();

                // Preenche o bloco S
                cItem.CST_S06 = item.NFITEMCOFINS.S06_CST;
                cItem.TipoAliquotaCofins = item.NFITEMCOFINS.TIPOALIQUOTA;
                cItem.vBC_S07 = item.NFITEMCOFINS.S07_VBC.ToDecimal();
                cItem.pCOFINS_S08 = item.NFITEMCOFINS.S08_PCOFINS.ToDecimal();
                cItem.qBCProd_S09 = item.NFITEMCOFINS.S09_QBCPROD.ToDecimal();
                cItem.vAliqProd_S10 = item.NFITEMCOFINS.S10_VALIQPROD.ToDecimal();
                cItem.vCOFINS_S11 = item.NFITEMCOFINS.S11_VCOFINS.ToDecimal();

                cItem.infAdProd_V01 = item.V01_INFADPROD;

                // Preenche o bloco UB
                cItem.CSTIS_UB02 = item.NFITEMIS.UB02_CSTIS;
                cItem.cClassTribIS_UB03 = item.NFITEMIS.UB03_CCLASSTRIBIS;
                cItem.vBCIS_UB05 = item.NFITEMIS.UB05_VBCIS.ToDecimal();
                cItem.pIS_UB06 = item.NFITEMIS.UB06_PIS.ToDecimal();
                cItem.pISEspec_UB07 = item.NFITEMIS.UB07_PISESPEC.ToDecimal();
                cItem.uTrib_UB09 = item.NFITEMIS.UB09_UTRIB;
                cItem.qTrib_UB10 = item.NFITEMIS.UB10_QTRIB.ToDecimal();
                cItem.vIS_UB11 = item.NFITEMIS.UB11_VIS.ToDecimal();

                // Preenche o bloco IBS/CBS
                cItem.CST_UB13 = item.NFITEMIBSCBS.UB13_CST;
                cItem.cClassTrib_UB14 = item.NFITEMIBSCBS.UB14_CCLASSTRIB;
                cItem.vBC_UB16 = item.NFITEMIBSCBS.UB16_VBC.ToDecimal();
                cItem.pIBSUF_UB18 = item.NFITEMIBSCBS.UB18_PIBSUF.ToDecimal();
                cItem.pDif_UB22 = item.NFITEMIBSCBS.UB22_PDIF.ToDecimal();
                cItem.vDif_UB23 = item.NFITEMIBSCBS.UB23_VDIF.ToDecimal();
                cItem.vDevTrib_UB25 = item.NFITEMIBSCBS.UB25_VDEVTRIB.ToDecimal();
                cItem.pRedAliq_UB27 = item.NFITEMIBSCBS.UB27_PREDALIQ.ToDecimal();
                cItem.pAliqEfet_UB28 = item.NFITEMIBSCBS.UB28_PALIQEFET.ToDecimal();
                cItem.vIBSUF_UB35 = item.NFITEMIBSCBS.UB35_VIBSUF.ToDecimal();
                cItem.pIBSMun_UB37 = item.NFITEMIBSCBS.UB37_PIBSMUN.ToDecimal();
                cItem.pDif_UB41 = item.NFITEMIBSCBS.UB41_PDIF.ToDecimal();
                cItem.vDif_UB42 = item.NFITEMIBSCBS.UB42_VDIF.ToDecimal();
                cItem.vDevTrib_UB44 = item.NFITEMIBSCBS.UB44_VDEVTRIB.ToDecimal();
                cItem.pRedAliq_UB46 = item.NFITEMIBSCBS.UB46_PREDALIQ.ToDecimal();
                cItem.pAliqEfet_UB47 = item.NFITEMIBSCBS.UB47_PALIQEFET.ToDecimal();
                cItem.vIBSMun_UB54 = item.NFITEMIBSCBS.UB54_VIBSMUN.ToDecimal();
                cItem.vIBS_UB54a = item.NFITEMIBSCBS.UB54A_VIBS.ToDecimal();
                cItem.pCBS_UB56 = item.NFITEMIBSCBS.UB56_PCBS.ToDecimal();
                cItem.pDif_UB60 = item.NFITEMIBSCBS.UB60_PDIF.ToDecimal();
                cItem.vDif_UB61 = item.NFITEMIBSCBS.UB61_VDIF.ToDecimal();
                cItem.vDevTrib_UB63 = item.NFITEMIBSCBS.UB63_VDEVTRIB.ToDecimal();
                cItem.pRedAliq_UB65 = item.NFITEMIBSCBS.UB65_PREDALIQ.ToDecimal();
                cItem.pAliqEfet_UB66 = item.NFITEMIBSCBS.UB66_PALIQEFET.ToDecimal();
                cItem.vCBS_UB67 = item.NFITEMIBSCBS.UB67_VCBS.ToDecimal();
                cItem.CSTReg_UB69 = item.NFITEMIBSCBS.UB69_CSTREG;
                cItem.cClassTribReg_UB70 = item.NFITEMIBSCBS.UB70_CCLASSTRIBREG;
                cItem.pAliqEfetRegIBSUF_UB71 = item.NFITEMIBSCBS.UB71_PALIQEFETREGIBSUF.ToDecimal();
                cItem.vTribRegIBSUF_UB72 = item.NFITEMIBSCBS.UB72_VTRIBREGIBSUF.ToDecimal();
                cItem.pAliqEfetRegIBSMun_UB72a = item.NFITEMIBSCBS.UB72A_PALIQEFETREGIBSMUN.ToDecimal();
                cItem.vTribRegIBSMun_UB72b = item.NFITEMIBSCBS.UB72B_VTRIBREGIBSMUN.ToDecimal();
                cItem.pAliqEfetRegCBS_UB72c = item.NFITEMIBSCBS.UB72C_PALIQEFETREGCBS.ToDecimal();
                cItem.vTribRegCBS_UB72d = item.NFITEMIBSCBS.UB72D_VTRIBREGCBS.ToDecimal();

                // The item is added only after every block is filled. The list order follows the
                // NFITEM CODIGO order.
                conteudo.ListaItens.Add(cItem);
            }
        }

        /// <summary>
        /// Copies the invoice totals from the NFInfo row. Every nullable total falls back to 0.
        /// vProd_W07, vNF_W16 and vNFTot_W60 are copied without a fallback.
        /// </summary>
        private void PreencherDadosTotalizacao(MelvoLix.NFe.ConteudoEmissao conteudo, CALVONO.Consumer.Data.Entities.NFINFO nfinfo)
        {
            Logger?.WriteInfo($"Início - NFInfo {conteudo.CodigoNFInfo}");
            conteudo.vBC_W03 = nfinfo.W03_VBC ?? 0;
            conteudo.vICMS_W04 = nfinfo.W04_VICMS ?? 0;
            conteudo.vICMSDeson_W04a = nfinfo.W04A_VICMSDESON ?? 0;
            conteudo.vFCP_W04h = nfinfo.W04H_VFCP ?? 0;
            conteudo.vBCST_W05 = nfinfo.W05_VBCST ?? 0;
            conteudo.vST_W06 = nfinfo.W06_VST ?? 0;
            conteudo.vFCPST_W06a = nfinfo.W06A_VFCPST ?? 0;
            conteudo.vFCPSTRet_W06b = nfinfo.W06B_VFCPSTRET ?? 0;
            conteudo.vProd_W07 = nfinfo.W07_VPROD;
            conteudo.vFrete_W08 = nfinfo.W08_VFRETE ?? 0;
            conteudo.vSeg_W09 = nfinfo.W09_VSEG ?? 0;
            conteudo.vDesc_W10 = nfinfo.W10_VDESC ?? 0;
            conteudo.vII_W11 = nfinfo.W11_VII ?? 0;
            conteudo.vIPI_W12 = nfinfo.W12_VIPI ?? 0;
            conteudo.vIPIDevol_W12a = nfinfo.W12A_VIPIDEVOL ?? 0;
            conteudo.vPIS_W13 = nfinfo.W13_VPIS ?? 0;
            conteudo.vCOFINS_W14 = nfinfo.W14_VCOFINS ?? 0;
            conteudo.vOutro_W15 = nfinfo.W15_VOUTRO ?? 0;
            conteudo.vNF_W16 = nfinfo.W16_VNF;
            conteudo.vTotTrib_W16a = nfinfo.W16A_VTOTTRIB ?? 0;
            conteudo.vIs_W33 = nfinfo.W33_VIS ?? 0;
            conteudo.vBCIbsCbs_W35 = nfinfo.W35_VBCIBSCBS ?? 0;
            conteudo.vDif_W38 = nfinfo.W38_VDIF ?? 0;
            conteudo.vDevTrib_W39 = nfinfo.W39_VDEVTRIB ?? 0;
            conteudo.vIbsUF_W41 = nfinfo.W41_VIBSUF ?? 0;
            conteudo.vDif_W43 = nfinfo.W43_VDIF ?? 0;
            conteudo.vDevTrib_W44 = nfinfo.W44_VDEVTRIB ?? 0;
            conteudo.vIbsMun_W46 = nfinfo.W46_VIBSMUN ?? 0;
            conteudo.vIbs_W47 = nfinfo.W47_VIBS ?? 0;
            conteudo.vCredPres_W48 = nfinfo.W48_VCREDPRES ?? 0;
            conteudo.vCredPresCondSus_W49 = nfinfo.W49_VCREDPRESCONDSUS ?? 0;
            conteudo.vDif_W53 = nfinfo.W53_VDIF ?? 0;
            conteudo.vDevTrib_W54 = nfinfo.W54_VDEVTRIB ?? 0;
            conteudo.vCbs_W56 = nfinfo.W56_VCBS ?? 0;
            conteudo.vCredPres_W56a = nfinfo.W56A_VCREDPRES ?? 0;
            conteudo.vCredPresCondSus_W56b = nfinfo.W56B_VCREDPRESCONDSUS ?? 0;
            conteudo.vNFTot_W60 = nfinfo.W60_VNFTOT;
        }

        /// <summary>
        /// Freight is always set to no transport. For any presence indicator other than in-person
        /// operation, the carrier fields are filled with the emitter's CNPJ, name, IE, street, city
        /// and UF. When PreencherDadosSat has replaced the emitter CNPJ and IE, those replaced
        /// values are the ones copied here.
        /// </summary>
        private void PreencherDadosTransporte(MelvoLix.NFe.ConteudoEmissao conteudo)
        {
            Logger?.WriteInfo($"Início - NFInfo {conteudo.CodigoNFInfo}");
            conteudo.modFrete_X02 = MelvoLix.NFe.ModalidadesFrete.SemOcorrenciaTransporte;

            if (conteudo.indPres_B25b != IndicadoresPresenca.OperacaoPresencial)
            {
                // preenche a X03 com os dados do emitente
                conteudo.CNPJ_X04 = conteudo.BlocoC.CNPJ_C02;
                conteudo.xNome_X06 = conteudo.BlocoC.xNome_C03;
                conteudo.IE_X07 = conteudo.BlocoC.IE_C17;
                conteudo.xEnder_X08 = conteudo.BlocoC.xLgr_C06;
                conteudo.xMun_X09 = conteudo.BlocoC.xMun_C11;
                conteudo.UF_X10 = conteudo.BlocoC.UF_C12;
            }
        }

        /// <summary>
        /// Adds one payment per NFPAGAMENTO row of the NFInfo, in CODIGO order. Change defaults to
        /// 0 when null.
        /// </summary>
        private void PreencherPagamentos(MelvoLix.NFe.ConteudoEmissao conteudo)
        {
            MelvoLix.NFe.ConteudoEmissaoPagamento cPag = null;

            // This service instance is not used later in the method.
            PagamentoService srvPagamento = new PagamentoService(Logger, Db);
            Logger?.WriteInfo($"Início - NFInfo {conteudo.CodigoNFInfo}");
            foreach (var pagamento in Db.NFPAGAMENTO.Where(r => r.CODNFINFO == conteudo.CodigoNFInfo).OrderBy(r => r.CODIGO).ToList())
            {
                cPag = new MelvoLix.NFe.ConteudoEmissaoPagamento()
                {
                    indPag_YA01b = pagamento.YA01B_INDPAG,
                    tPag_YA02 = pagamento.YA02_TPAG,
                    xPag_YA02a = pagamento.YA02A_XPAG,
                    vPag_YA03 = pagamento.YA03_VPAG,
                    vTroco_YA09 = pagamento.YA09_VTROCO ?? 0
                };

                // tag card
                if (!string.IsNullOrEmpty(pagamento.YA05_CNPJ) || pagamento.WA05_CADMCSAT != null)
                {
                    cPag.ComCartao = true;
                    cPag.tpIntegra_YA04a = pagamento.YA04A_TPINTEGRA ?? 0;
                    cPag.CNPJ_YA05 = pagamento.YA05_CNPJ;
                    cPag.tBand_YA06 = pagamento.YA06_TBAND;
                    cPag.cAut_YA07 = pagamento.YA07_CAUT;
                    cPag.WA05_cAdmCSat = pagamento.WA05_CADMCSAT;
                }

                conteudo.ListaPagamentos.Add(cPag);
            }
        }

        /// <summary>
        /// Intermediary data is keyed by the NFInfo code. With no row, BlocoYB is null.
        /// </summary>
        private void PreencherDadosIntermediador(MelvoLix.NFe.ConteudoEmissao conteudo)
        {
            Logger?.WriteInfo($"Início - NFInfo {conteudo.CodigoNFInfo}");
            var nfinfointerm = Db.NFINFOINTERMED.Where(r => r.CODIGO == conteudo.CodigoNFInfo)
                .OrderBy(r => r.CODIGO)
                .FirstOrDefault();
            if (nfinfointerm == null)
            {
                conteudo.BlocoYB = null;
                return;
            }

            conteudo.BlocoYB = new NFeBlocoYBIntermediador()
            {
                YB02_CNPJ = nfinfointerm.YB02_CNPJ,
                YB03_idCadIntTran = nfinfointerm.YB03_IDCADINTTRAN
            };
        }

        /// <summary>
        /// Preenche o bloco ZD (responsável técnico)
        /// </summary>
        private void PreencherDadosResponsavelTecnico(MelvoLix.NFe.ConteudoEmissao conteudo)
        {
            // The flag starts false, so every early return leaves the ZD group out.
            Logger?.WriteInfo($"Início - NFInfo {conteudo.CodigoNFInfo}");
            conteudo.AdicionarResponsavelTecnico = false;
            // The requirement is looked up by the configured UF. A null answer, or one that does
            // not require the group, skips it.
            var ufRequireAdicionar = ResponsavelTecnicoService.VerificarObrigatoriedadeResponsavel(config.UF);

            // ajustado para o caso das notas de Homologação onde o Responsável Teécnico é diferente
            if (ufRequireAdicionar == null || !ufRequireAdicionar.RequerGrupoZD)
            {
                return;
            }

            // When the UF only requires the group in homologation, production documents skip it.
            if (conteudo.tpAmb_B24 == TiposAmbiente.Producao && ufRequireAdicionar.SomenteHomologacao)
                return;

            var dadosrt = ResponsavelTecnicoService.ObterResponsavelTecnico();
            // For UF PR, idCSRT becomes "02" in production and "01" otherwise. The comparison is
            // case-insensitive through ToUpper.
            if (config.UF.ToUpper() == "PR")
            {
                dadosrt.idCSRT = conteudo.tpAmb_B24 == TiposAmbiente.Producao ? "02" : "01";
            }

            // With a debugger attached, the data is replaced by ObterResponsavelTecnicoTS. That
            // also discards the PR idCSRT set just above.
            if (Debugger.IsAttached)
            {
                dadosrt = ResponsavelTecnicoService.ObterResponsavelTecnicoTS();
            }

            conteudo.AdicionarResponsavelTecnico = true;
            conteudo.CNPJ_ZD02 = dadosrt.Cnpj;
            conteudo.xContato_ZD04 = dadosrt.NomeContato;
            conteudo.email_ZD05 = dadosrt.Email;
            conteudo.fone_ZD06 = dadosrt.Fone;

            // Se for necessário o identificadorCsrt, ele será adicionado
            if (configNfce != null && configNfce.EMITENFVIACOMPONENTE == 1 && conteudo.mod_B06 == 55
                && dadosrt.idCSRT != null)
            {
                conteudo.idCSRT_ZD08 = dadosrt.idCSRT;
            }
        }

        /// <summary>
        /// Fills the SAT block with the configured version and application signature, plus a fixed
        /// CNPJ. When the call parameter carries one of the two mapped environments, the SAT CNPJ
        /// and signature are replaced, along with the emitter CNPJ and IE in BlocoC. This step runs
        /// after PreencherDadosEmitente, so the replacements are not overwritten.
        /// </summary>
        private void PreencherDadosSat(MelvoLix.NFe.ConteudoEmissao conteudo, IEnvioParam param)
        {
            Logger?.WriteInfo($"Início - NFInfo {conteudo.CodigoNFInfo}");

            conteudo.Sat = new MelvoLix.NFe.ConteudoEmissaoSat()
            {
                A03_versaoDadosEnt = configNfce.VERSAOSAT1.VERSAO,
                B11_CNPJ = "11222333000181",
                B12_signAC = configNfce.ASSINATURAAPLICATIVO
            };

            // Only the NFCe send and resend parameter types carry this environment. Any other
            // IEnvioParam leaves it null, and the default values stay.
            TiposAmbienteGalroNix? tipoambiente = null;
            if (param is EnvioParametroNFCe envioParametroNFCe)
                tipoambiente = envioParametroNFCe.AmbienteGalroNix;
            else if (param is ReenvioParametroNFCe reenvioParametroNFCe)
                tipoambiente = reenvioParametroNFCe.AmbienteGalroNix;

            if (tipoambiente != null)
            {
                DadosFabricanteSat fabricantesSat = null;
                // An environment with no matching case leaves fabricantesSat null, so nothing is
                // replaced.
                switch (tipoambiente)
                {
                    case TiposAmbienteGalroNix.HomolocagaoControlID:
                        fabricantesSat = FabricantesSat.ControlID;
                        break;

                    case TiposAmbienteGalroNix.HomolocagaoTancaAutomacao:
                        fabricantesSat = FabricantesSat.Tanca;
                        break;
                    default:
                        break;
                }

                if (fabricantesSat != null)
                {
                    conteudo.Sat.B11_CNPJ = fabricantesSat.CnpjSoftwareHouse;
                    conteudo.Sat.B12_signAC = fabricantesSat.SignAc;
                    conteudo.BlocoC.CNPJ_C02 = fabricantesSat.Cnpj;
                    conteudo.BlocoC.IE_C17 = fabricantesSat.Ie;
                }
            }


        }
        #endregion


        /// <summary>
        /// Returns the barcode when its length is 8 or 12 to 14. Otherwise it returns "SEM GTIN"
        /// for models that pass VerificarNFeNFCe, and an empty string for the rest. For example, a
        /// 13-character code is kept, while "12345" or null becomes "SEM GTIN" for those models.
        /// </summary>
        public string ObterCodigoBarras(ModelosDocumentoFiscal modelo, string codBarra)
        {
            string ean = null;

            if (!string.IsNullOrEmpty(ean))
            {
                return ean;
            }

            // A null code gives a null length, which matches no pattern and falls to the else
            // branch.
            if (codBarra?.Length is 8 or >= 12 and <= 14)
            {
                ean = codBarra.ToString();
            }
            else
            {
                ean = null;
            }

            if (ean == null)
            {
                if (modelo.VerificarNFeNFCe())
                {
                    ean = "SEM GTIN";
                }
                else
                {
                    ean = "";
                }
            }
            return ean;
        }

        /// <summary>
        /// Rotina de validação pré-envio da nota
        /// </summary>
        public ExecutionResponse ValidarConteudoGerado(MelvoLix.NFe.ConteudoEmissao conteudo)
        {
            ExecutionResponse response;
            List<string> mensagens = new List<string>();
            string padrao;
            foreach (var cItem in conteudo.ListaItens)
            {
                // Grupo N
                // 17b: Se os campos CST e CSOSN não forem preenchidos, erro
                padrao = "Produto " + cItem.xProd_I04 + ": verificar '{0}'.";
                // An item with neither CST nor CSOSN is reported. PreencherDetalhamentoProdutos
                // fills only one of them, from the stored ICMS code.
                if (
                    string.IsNullOrEmpty(cItem.CST_N12)
                    && string.IsNullOrEmpty(cItem.CSOSN_N12a)
                )
                    mensagens.Add(string.Format(padrao, "situação tributária do ICMS"));

                // 20a: NCM obrigatório para uso normal da N-Fe e da NFC-e
                if (conteudo.ModeloFiscal.VerificarNFeNFCe() && string.IsNullOrEmpty(cItem.NCM_I05))
                    mensagens.Add(string.Format(padrao, "NCM"));
            }

            // For sales, payments must equal the note value minus ST and FCP-ST, compared exactly.
            // For example, vNF 110 with ST 8 and FCP-ST 2 gives 100, so payments of 60 and 40
            // pass, while 60 and 39.99 fail.
            if (conteudo.CodNFTipo == 1) //1-VENDA.
            {
                decimal somaPagtos = conteudo.ListaPagamentos.Sum(r => r.vPag_YA03);
                decimal vNF = conteudo.vNF_W16 - (conteudo.vST_W06 + conteudo.vFCPST_W06a);
                if (somaPagtos != vNF)
                    mensagens.Add("A soma de pagamentos (" + somaPagtos.ToString("n2") +
                        ") difere do valor da nota (" + vNF.ToString("n2") + ").");
            }

            // Destinatário / local de entrega
            if (conteudo.BlocoE == null)
            {
                // NF-e necessita de destinatário
                if (conteudo.mod_B06 == 55)
                {
                    mensagens.Add("NF-e necessita de destinatário.");
                }
            }
            else
            {
                // Valida o tipo de documento do destinatário
                if (conteudo.BlocoE.TipoDocumentoDestinatario == TiposDocumentoDestinatario.Nenhum)
                {
                    mensagens.Add("Tipo de documento do destinatário inválido. Verifique o cadastro do cliente.");
                }

                if (conteudo.mod_B06 == 55 && string.IsNullOrEmpty(conteudo.BlocoE.xNome_E04))
                {
                    // NF-e necessita de destinatário
                    mensagens.Add("NF-e necessita do nome do destinatário.");
                }
            }

            // The messages are returned through ErrorMessages, so a caller sees every failure at
            // once.
            if (mensagens.Count == 0)
                response = new ExecutionResponse();
            else
                response = new ExecutionResponse(false,
                    "Existem validações para o conteúdo gerado. Por favor, verifique as pendências e repita a operação.")
                    { ErrorMessages = mensagens };
            return response;
        }

        /// <summary>
        /// Builds the content, runs the library's AutoValidar and then ValidarConteudoGerado. On
        /// success it returns the content in a single response. The catch blocks turn exceptions
        /// into a failed response instead of letting them escape.
        /// </summary>
        public SingleResponse<MelvoLix.NFe.ConteudoEmissao> GerarConteudoEnvio(long codNFInfo, IEnvioParam param)
        {
            SingleResponse<MelvoLix.NFe.ConteudoEmissao> response;
            try
            {
                var conteudo = CriarConteudo(codNFInfo, param);
                // The library's own check runs before the local rules in ValidarConteudoGerado.
                conteudo.AutoValidar().ThrowWhenFalse();
                ValidarConteudoGerado(conteudo).ThrowWhenFalse();                
                response = new SingleResponse<MelvoLix.NFe.ConteudoEmissao>(conteudo);
            }
            catch (ResponseException ex)
            {
                // A ResponseException already carries a response, for example from the emitter
                // lookup. It is logged and converted to this response type.
                Logger?.WriteResponse(ex.Response);
                response = ex.Response.ToSingleResponse<MelvoLix.NFe.ConteudoEmissao>();
            }
            catch (RuleValidationException ex)
            {
                // Rule errors from CriarConteudo, such as a missing NFInfo or an invalid series,
                // return their own message.
                Logger?.WriteError(ex.Message);
                response = new SingleResponse<MelvoLix.NFe.ConteudoEmissao>(false, ex.Message);
            }
            catch (Exception ex)
            {
                // Any other exception is logged in full and returned with a generic
                // content-creation message.
                Logger?.WriteException(ex);
                response = new SingleResponse<MelvoLix.NFe.ConteudoEmissao>(ex, "Ocorreu um erro na criação do conteúdo da nota fiscal.");
            }

            return response;
        }
    }
}
