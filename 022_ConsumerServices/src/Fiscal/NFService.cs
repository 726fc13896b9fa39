/*
 * Gathers the data a fiscal note needs from the database: option lists for the configuration
 * screens, the issuer block from the CONFIG and CONFIGNFCE rows, and the recipient block for NFC-e
 * and NF-e built from an order, its delivery record and its contact. The recipient builders load
 * the order with DELIVERY and CONTATOS included, choose where the address comes from, pass text
 * through TratarCaracteresEspeciais and LadoEsquerdo, and fill blanks with fixed fallbacks such as
 * "N/D" and "S/N". Several methods read the configNfce field, so Inicializar must run before them.
 * The remaining methods look up intermediary data for an order, store an issued note's XML file
 * through the NF XML service, and map a local XML path to its place under the shared folder.
 * Failures are mostly logged and returned as SingleResponse values rather than thrown.
 */
using CALVONO.Consumer.Data.Entities;
using CALVONO.Common.Extensions;
using CALVONO.Common.Fiscal;
using CALVONO.Common;
using Consumer.Services.Cliente;
using MelvoLix.Commom;
using NFeNFCe = MelvoLix.Commom.NFeNFCe;
using Consumer.CommonObjects.Logging;
using Consumer.Common.Db;
using Consumer.Services.Fiscal.Info.Modelos;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.Services.V20;
using System.Net;
using CALVONO.Consumer.Data.Context;
using System;
using Consumer.Services.Config;
using System.Data.Entity;
using Consumer.Utils.Extensions.Responses;

namespace Consumer.Services.Fiscal
{
    /// <summary>
    /// Works over the ServiceContext's Db and Logger; methods run their own queries and return
    /// plain lists, deferred queries or SingleResponse wrappers.
    /// </summary>
    public class NFService : ServiceContext
    {
        /// <summary>
        /// Set by Inicializar from the first CONFIG row; the methods below read CONFIG again into
        /// locals of the same name.
        /// </summary>
        private CONFIG config;
        /// <summary>
        /// Set by Inicializar from the first CONFIGNFCE row and read for the note-model flags and
        /// the AMBIENTE and AMBIENTENFE flags, so Inicializar must run before those methods.
        /// </summary>
        private CONFIGNFCE configNfce;
        /// <summary>
        /// Created in Inicializar over the same Logger and Db.
        /// </summary>
        private DbService dbService;

        /// <summary>
        /// Builds the context from connection settings; the fields stay unset until Inicializar
        /// runs.
        /// </summary>
        public NFService(ILogger logger, DbAccessSettings settings) : base(logger, settings)
        {
        }

        /// <summary>
        /// Reuses an existing ConsumerContext, the same form this class uses when it creates
        /// ClienteService, ConfiguracaoService and OpcoesPreenchimentoService over its own Db.
        /// </summary>
        public NFService(ILogger logger, ConsumerContext context) : base(logger, context)
        {
        }

        public override void Inicializar()
        {
            this.dbService = new DbService(this.Logger, this.Db);
            // FirstOrDefault leaves the fields null on an empty table instead of throwing, unlike
            // the First calls further down.
            this.config = this.Db.CONFIG.FirstOrDefault();
            this.configNfce = this.Db.CONFIGNFCE.FirstOrDefault();
        }

        /// <summary>
        /// Key 0 (NFe) and key 1 (NFCe) each appear only when the matching flag equals exactly 1;
        /// with both flags off the list is empty, and with both on NFe comes first.
        /// </summary>
        public List<KeyValuePair<short, string>> RetornarModelosNota()
        {
            List<KeyValuePair<short, string>> list = new List<KeyValuePair<short, string>>();
            if (this.configNfce.UTILIZANFE == 1)
            {
                KeyValuePair<short, string> item2 = new KeyValuePair<short, string>(0, EnumHelper.GetDescription<ModelosDocumentoFiscal>(ModelosDocumentoFiscal.NFe) + " (Nota Grande)");
                list.Add(item2);
            }
            if (this.configNfce.UTILIZANFCE == 1)
            {
                KeyValuePair<short, string> item2 = new KeyValuePair<short, string>(1, EnumHelper.GetDescription<ModelosDocumentoFiscal>(ModelosDocumentoFiscal.NFCe) + " (Cupom)");
                list.Add(item2);
            }
            return list;
        }

        /// <summary>
        /// Returns a deferred query ordered by CODIGO; it runs when the caller enumerates it, so Db
        /// must still be usable then.
        /// </summary>
        public IQueryable<TIPODOCUMENTODESTINATARIO> RetornarTiposDocumentoDestinatario()
        {
            return from r in this.Db.TIPODOCUMENTODESTINATARIO
                   orderby r.CODIGO
                   select r;
        }

        /// <summary>
        /// Only codes 1, 3 and 4 are offered; any other REGIMETRIBUTARIO rows are left out.
        /// </summary>
        public List<REGIMETRIBUTARIO> ListarRegimesTributarios()
        {
            return (from r in this.Db.REGIMETRIBUTARIO
                    where r.CODIGO == 1 || r.CODIGO == 3 || r.CODIGO == 4
                    select r).ToList();
        }

        /// <summary>
        /// Key 2 is homologation and key 1 production; key 0 for development is added only when
        /// incluirDesenvolvimento is true.
        /// </summary>
        public Dictionary<short, string> ListarTiposAmbiente(bool incluirDesenvolvimento)
        {
            Dictionary<short, string> dictionary = new Dictionary<short, string>();
            dictionary.Add(2, EnumHelper.GetDescription<TiposAmbiente>(TiposAmbiente.Homologacao));
            dictionary.Add(1, EnumHelper.GetDescription<TiposAmbiente>(TiposAmbiente.Producao));
            // dictionary2 is the same instance as dictionary, not a copy.
            Dictionary<short, string> dictionary2 = dictionary;
            if (incluirDesenvolvimento)
            {
                dictionary2.Add(0, EnumHelper.GetDescription<TiposAmbiente>(TiposAmbiente.Desenvolvimento));
            }
            return dictionary2;
        }

        /// <summary>
        /// The empty-string key stands for no ICMS desoneration calculation and is listed first.
        /// </summary>
        public List<KeyValuePair<string, string>> ListarFormaCalculoIcmsDeson()
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            list.Add(new KeyValuePair<string, string>("", "Não se aplica"));
            list.Add(new KeyValuePair<string, string>(ConstantesICMSDeson.BaseSimples, "Base Simples"));
            list.Add(new KeyValuePair<string, string>(ConstantesICMSDeson.BasePorDentro, "Base por Dentro"));
            return list;
        }

        public List<VERSAOSAT> ListarVersoesSat()
        {
            return this.Db.VERSAOSAT.ToList();
        }

        /// <summary>
        /// Keys are the ModeloImpressaoNFCe constants; the values are the labels shown to the user.
        /// </summary>
        public List<KeyValuePair<string, string>> ListarModelosImpressaoNFCe()
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            list.Add(new KeyValuePair<string, string>(ModeloImpressaoNFCe.Retrato, "PADRAO"));
            list.Add(new KeyValuePair<string, string>(ModeloImpressaoNFCe.RetratoTexto, "PADRAO TEXTO"));
            list.Add(new KeyValuePair<string, string>(ModeloImpressaoNFCe.Retrato58mm, "PADRAO 58mm"));
            list.Add(new KeyValuePair<string, string>(ModeloImpressaoNFCe.RetratoA4, "PADRAO A4"));
            return list;
        }

        /// <summary>
        /// Key and value are the same constant, so the text chosen is the text stored.
        /// </summary>
        public List<KeyValuePair<string, string>> ListarRecursosHttpLibsNF()
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            list.Add(new KeyValuePair<string, string>(RecursosHttpLibsNF.WininetSBB, RecursosHttpLibsNF.WininetSBB));
            list.Add(new KeyValuePair<string, string>(RecursosHttpLibsNF.Wininet, RecursosHttpLibsNF.Wininet));
            list.Add(new KeyValuePair<string, string>(RecursosHttpLibsNF.SBB, RecursosHttpLibsNF.SBB));
            return list;
        }

        /// <summary>
        /// Key and value are the same TimeOutComponenteNF constant, as in the HTTP library list.
        /// </summary>
        public List<KeyValuePair<string, string>> ListarTimeOutComponenteNF()
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            list.Add(new KeyValuePair<string, string>(TimeOutComponenteNF.Zero, TimeOutComponenteNF.Zero));
            list.Add(new KeyValuePair<string, string>(TimeOutComponenteNF.TresMil, TimeOutComponenteNF.TresMil));
            list.Add(new KeyValuePair<string, string>(TimeOutComponenteNF.SeisMil, TimeOutComponenteNF.SeisMil));
            return list;
        }

        /// <summary>
        /// Text fields go through TratarCaracteresEspeciais and LadoEsquerdo with 60 for names and
        /// address and 14 for CNPJ, phone and IE; CEP is trimmed and reduced to digits before
        /// LadoEsquerdo(8). Country code and name are fixed ConstantesFiscal values, and CRT is the
        /// stored REGIMETRIBUTARIO cast to RegimesTributarios.
        /// </summary>
        public SingleResponse<NFeBlocoCEmitente> SelecionarDadosEmitente()
        {
            // Reads both rows afresh with First, so an empty table throws here instead of falling
            // back to the cached fields.
            CONFIG config = this.Db.CONFIG.First();
            CONFIGNFCE configNfce = this.Db.CONFIGNFCE.First();
            return new SingleResponse<NFeBlocoCEmitente>(new NFeBlocoCEmitente
            {
                CNPJ_C02 = config.CNPJ.RetornarCnpjCpfSemMascara().LadoEsquerdo(14).Trim(),
                xNome_C03 = config.RAZAOSOCIAL.TratarCaracteresEspeciais().LadoEsquerdo(60).Trim(),
                xFant_C04 = config.NOMEESTABELECIMENTO.TratarCaracteresEspeciais().LadoEsquerdo(60).Trim(),
                xLgr_C06 = config.ENDERECO.TratarCaracteresEspeciais().LadoEsquerdo(60).Trim(),
                nro_C07 = config.NUMERO.TratarCaracteresEspeciais().LadoEsquerdo(60).Trim(),
                xCpl_C08 = config.COMPLEMENTO.TratarCaracteresEspeciais().LadoEsquerdo(60).Trim(),
                xBairro_C09 = config.BAIRRO.TratarCaracteresEspeciais().LadoEsquerdo(60).Trim(),
                cMun_C10 = Helper.ToInt32(config.CODIGOMUNICIPIO),
                xMun_C11 = config.CIDADE.TratarCaracteresEspeciais().LadoEsquerdo(60).Trim(),
                UF_C12 = config.UF.LadoEsquerdo(2).Trim(),
                CEP_C13 = config.CEP.Trim().SelecionarDigitosNumericos().Trim().LadoEsquerdo(8),
                cPais_C14 = Consumer.ServiceAbstractions.Services.Fiscal.ConstantesFiscal.CodigoPais,
                xPais_C15 = Consumer.ServiceAbstractions.Services.Fiscal.ConstantesFiscal.NomePais,
                fone_C16 = config.TELEFONE.SelecionarDigitosNumericos().LadoEsquerdo(14).Trim(),
                IE_C17 = config.IE.SelecionarDigitosNumericos().LadoEsquerdo(14).Trim(),
                CRT_C21 = (RegimesTributarios)configNfce.REGIMETRIBUTARIO
            });
        }

        /// <summary>
        /// Builds the NFC-e recipient for an order; a missing document, name or address yields a
        /// response holding the message and the partial model, and entregaDomicilio only switches
        /// the presence indicator.
        /// </summary>
        public SingleResponse<DadosDestinatarioResp> SelecionarDadosDestinatarioNFCe(int codPedido, bool entregaDomicilio = false)
        {
            SingleResponse<DadosDestinatarioResp> response = null;

            try
            {
                CONFIG config = this.Db.CONFIG.First();
                // The order comes with DELIVERY and CONTATOS included and is passed to
                // RefreshEntity before any field is read.
                PEDIDOS pedidos = (from r in this.Db.PEDIDOS.Include("DELIVERY").Include("CONTATOS")
                                   where r.CODIGO == codPedido
                                   select r).FirstOrDefault();
                this.Db.RefreshEntity<PEDIDOS>(pedidos);
                DadosDestinatarioResp dadosDest = new DadosDestinatarioResp();
                dadosDest.Indicador = (entregaDomicilio ? NFeNFCe.IndicadoresPresenca.NFCeEntregaDomicilio : NFeNFCe.IndicadoresPresenca.OperacaoPresencial);
                NFeInfoDestinatario destinatario = new NFeInfoDestinatario();
                destinatario.CodContato = pedidos.CODIGOCONTATOCLIENTE;
                // The IE indicator is fixed at 9 for every NFC-e recipient, whatever the document
                // type.
                destinatario.E16a_indIEDest = 9;
                // EhValido(2) guards the number and the type must be set; on failure the model
                // carries only the indicator, with no Destinatario.
                if (!pedidos.NUMERODOCUMENTODESTINATARIO.EhValido(2) || !pedidos.TIPODOCUMENTODESTINATARIO.HasValue)
                {
                    response = new SingleResponse<DadosDestinatarioResp>(true, "Número ou tipo de documento do destinatário inválido!")
                    {
                        Model = dadosDest
                    };
                    return response;
                }
                // A type outside these three leaves every document field empty.
                switch ((TiposDocumentoDestinatario)pedidos.TIPODOCUMENTODESTINATARIO.Value)
                {
                    case TiposDocumentoDestinatario.Cnpj:
                        destinatario.E02_CNPJ = pedidos.NUMERODOCUMENTODESTINATARIO.RetornarCnpjCpfSemMascara();
                        break;
                    case TiposDocumentoDestinatario.Cpf:
                        destinatario.E03_CPF = pedidos.NUMERODOCUMENTODESTINATARIO.SelecionarDigitosNumericos();
                        break;
                    case TiposDocumentoDestinatario.IdentificacaoEstrangeira:
                        destinatario.E03a_idEstrangeiro = pedidos.NUMERODOCUMENTODESTINATARIO;
                        break;
                }
                LocaisDadosDestinatarioNota locaisEntrega = LocaisDadosDestinatarioNota.Nenhum;
                // The delivery address is chosen only when the delivery record names a contact and
                // has CODIGOTIPOENTREGA 1; otherwise any linked contact is used, else Nenhum,
                // which fails validation below.
                if (pedidos.DELIVERY != null && pedidos.DELIVERY.CODIGOCONTATO.HasValue && pedidos.DELIVERY.CODIGOTIPOENTREGA == 1)
                {
                    locaisEntrega = LocaisDadosDestinatarioNota.Delivery;
                }
                else if (pedidos.CONTATOS != null)
                {
                    locaisEntrega = LocaisDadosDestinatarioNota.Cliente;
                }
                // AMBIENTE 1 takes the real name; any other value writes the fixed homologation
                // name, which then passes the null check below.
                if (this.configNfce.AMBIENTE == 1)
                {
                    if (locaisEntrega == LocaisDadosDestinatarioNota.Delivery)
                    {
                        destinatario.E04_xNome = ((string.IsNullOrEmpty(pedidos.DELIVERY.NOME)) ? string.Empty : (pedidos.DELIVERY.NOME.TratarCaracteresEspeciais()?.LadoEsquerdo(60).Trim())) ?? string.Empty;
                    }
                    else if (locaisEntrega == LocaisDadosDestinatarioNota.Cliente)
                    {
                        destinatario.E04_xNome = ((string.IsNullOrEmpty(pedidos.CONTATOS.NOME)) ? string.Empty : (pedidos.CONTATOS.NOME.TratarCaracteresEspeciais()?.LadoEsquerdo(60).Trim())) ?? string.Empty;
                    }
                    // Names of 0 or 1 characters become null so the check below rejects them; with
                    // Nenhum the name was never set and stays null as well.
                    if (destinatario.E04_xNome?.Length < 2)
                    {
                        destinatario.E04_xNome = null;
                    }
                }
                else
                {
                    destinatario.E04_xNome = ConstantesNF.NFeAmbienteHomologacao;
                }
                string validaErro = null;
                ENDERECO enderecoCliente = null;
                // Checks run in the order name, location, address, so only the first failure's
                // message is returned.
                if (destinatario.E04_xNome == null)
                {
                    validaErro = "Nome do destinatário não definido.";
                }
                else if (locaisEntrega == LocaisDadosDestinatarioNota.Nenhum)
                {
                    validaErro = "Sem identificação de endereço.";
                }
                else if (locaisEntrega == LocaisDadosDestinatarioNota.Delivery)
                {
                    if (string.IsNullOrEmpty(pedidos.DELIVERY.ENDERECO))
                    {
                        validaErro = "Sem identificação de endereço.";
                    }
                }
                else if (locaisEntrega == LocaisDadosDestinatarioNota.Cliente)
                {
                    enderecoCliente = pedidos.CONTATOS.ENDERECOS.Where((ENDERECO r) => r.PRINCIPAL).FirstOrDefault();
                    // A client address needs a principal entry with a street and a municipality
                    // code either on that entry or in CONFIG.
                    if (enderecoCliente == null || string.IsNullOrEmpty(enderecoCliente.LOGRADOURO) || (!enderecoCliente.CODIGOMUNICIPIO.HasValue && !config.CODIGOMUNICIPIO.HasValue))
                    {
                        validaErro = "Sem identificação de endereço.";
                    }
                }
                if (validaErro != null)
                {
                    // The partly filled recipient is attached to the failure response together
                    // with the message.
                    dadosDest.Destinatario = destinatario;
                    response = new SingleResponse<DadosDestinatarioResp>(true, validaErro)
                    {
                        Model = dadosDest
                    };
                    return response;
                }
                if (locaisEntrega == LocaisDadosDestinatarioNota.Delivery)
                {
                    destinatario.E06_xLgr = pedidos.DELIVERY.ENDERECO.TratarCaracteresEspeciais().LadoEsquerdo(60);
                    destinatario.E07_nro = pedidos.DELIVERY.NUMERO.TratarCaracteresEspeciais().LadoEsquerdo(60);
                    destinatario.E08_xCpl = pedidos.DELIVERY.COMPLEMENTO.TratarCaracteresEspeciais().LadoEsquerdo(60);
                    destinatario.E09_xBairro = pedidos.DELIVERY.BAIRRO.TratarCaracteresEspeciais().LadoEsquerdo(60);
                    destinatario.E13_CEP = pedidos.DELIVERY.CEP.SelecionarDigitosNumericos().LadoEsquerdo(8);
                    destinatario.E16_fone = pedidos.DELIVERY.FONEPRINCIPAL.SelecionarDigitosNumericos();
                    // The delivery municipality code always comes from CONFIG, and is 0 when
                    // CONFIG has none.
                    destinatario.E10_cMun = config.CODIGOMUNICIPIO ?? 0;
                    destinatario.E11_xMun = pedidos.DELIVERY.CIDADE.TratarCaracteresEspeciais().LadoEsquerdo(60);
                    destinatario.E12_UF = pedidos.DELIVERY.UF;
                    // When the delivery UF differs from CONFIG.UF, city and UF are replaced by the
                    // store's; e.g. delivery UF "RJ" with CONFIG UF "SP" gives E12_UF "SP" and the
                    // CONFIG city, while street and CEP stay from the delivery.
                    if (destinatario.E12_UF != config.UF)
                    {
                        destinatario.E11_xMun = config.CIDADE.TratarCaracteresEspeciais().Trim();
                        destinatario.E12_UF = config.UF;
                    }
                }
                else if (locaisEntrega == LocaisDadosDestinatarioNota.Cliente)
                {
                    // Looked up again; validation above has already required this entry to exist
                    // and to have a street.
                    enderecoCliente = pedidos.CONTATOS.ENDERECOS.Where((ENDERECO r) => r.PRINCIPAL).FirstOrDefault();
                    destinatario.E06_xLgr = enderecoCliente.LOGRADOURO.TratarCaracteresEspeciais().LadoEsquerdo(60);
                    destinatario.E07_nro = enderecoCliente.NUMERO.TratarCaracteresEspeciais().LadoEsquerdo(60);
                    destinatario.E08_xCpl = enderecoCliente.COMPLEMENTO.TratarCaracteresEspeciais().LadoEsquerdo(60);
                    destinatario.E09_xBairro = enderecoCliente.BAIRRO.TratarCaracteresEspeciais().LadoEsquerdo(60);
                    destinatario.E13_CEP = enderecoCliente.CEP.SelecionarDigitosNumericos().LadoEsquerdo(8);
                    destinatario.E16_fone = pedidos.CONTATOS.FONEPRINCIPAL.SelecionarDigitosNumericos();
                    destinatario.E10_cMun = enderecoCliente.CODIGOMUNICIPIO;
                    destinatario.E11_xMun = enderecoCliente.CIDADE.TratarCaracteresEspeciais().LadoEsquerdo(60);
                    destinatario.E12_UF = enderecoCliente.UF;
                    // The CONFIG code fills a missing address code only when the address UF
                    // matches CONFIG.UF; e.g. address UF "MG", CONFIG UF "SP" and no code leaves
                    // E10_cMun null.
                    if (!destinatario.E10_cMun.HasValue && destinatario.E12_UF == config.UF)
                    {
                        destinatario.E10_cMun = config.CODIGOMUNICIPIO ?? 0;
                    }
                }
                // Country starts from the fixed constants and changes only for foreign recipients
                // below.
                destinatario.E14_cPais = Consumer.ServiceAbstractions.Services.Fiscal.ConstantesFiscal.CodigoPais;
                destinatario.E15_xPais = Consumer.ServiceAbstractions.Services.Fiscal.ConstantesFiscal.NomePais;
                // A foreign id replaces city, UF and code with fixed values; the country comes
                // from the principal address only when enderecoCliente was loaded, that is on the
                // client path, so delivery orders keep the default country.
                if (destinatario.E03a_idEstrangeiro != null)
                {
                    destinatario.E11_xMun = "EXTERIOR";
                    destinatario.E12_UF = "EX";
                    destinatario.E10_cMun = 9999999;
                    if (enderecoCliente != null && enderecoCliente.CODIGOPAIS.HasValue)
                    {
                        destinatario.E14_cPais = enderecoCliente.CODIGOPAIS;
                        destinatario.E15_xPais = new OpcoesPreenchimentoService(null, this.Db).SelecionarPaisBacem(enderecoCliente.CODIGOPAIS.Value);
                    }
                }
                // A null street stays null, because a lifted comparison with null is false; only
                // streets of 0 or 1 characters become "N/D".
                if (destinatario.E06_xLgr?.Count() < 2)
                {
                    destinatario.E06_xLgr = "N/D";
                }
                // Unlike street and neighbourhood, the number is replaced only when null or empty.
                if (string.IsNullOrEmpty(destinatario.E07_nro))
                {
                    destinatario.E07_nro = "S/N";
                }
                if (destinatario.E09_xBairro?.Count() < 2)
                {
                    destinatario.E09_xBairro = "N/D";
                }
                // A non-empty CEP shorter than 8 characters, e.g. "1234567", is passed to
                // PreencherComZerosEsquerda(8); a null or empty CEP is left as is.
                if (!string.IsNullOrEmpty(destinatario.E13_CEP) && destinatario.E13_CEP.Count() < 8)
                {
                    destinatario.E13_CEP = destinatario.E13_CEP.PreencherComZerosEsquerda(8);
                }
                dadosDest.Destinatario = destinatario;
                response = new SingleResponse<DadosDestinatarioResp>(dadosDest);
            }
            catch (ResponseException rex)
            {
                // A ResponseException is logged by its message only and wrapped as the response.
                this.Logger?.WriteError(rex.Message);
                response = new SingleResponse<DadosDestinatarioResp>(rex);
            }
            catch (Exception tex)
            {
                // Any other exception is logged in full and reported with a generic message.
                this.Logger?.WriteError(tex);
                response = new SingleResponse<DadosDestinatarioResp>(tex, "Ocorreu um erro ao selecionar os dados do destinatário.");
            }
            return response;
        }

        /// <summary>
        /// Builds the NF-e recipient from the order's client contact; there is no try/catch here,
        /// so exceptions from the queries or helpers reach the caller.
        /// </summary>
        public SingleResponse<DadosDestinatarioResp> SelecionarDadosDestinatarioNFe(int codPedido, int codMunicipioIbge)
        {
            DadosDestinatarioResp dadosDest = new DadosDestinatarioResp
            {
                Indicador = NFeNFCe.IndicadoresPresenca.OperacaoPresencial
            };
            NFeInfoDestinatario destinatario = new NFeInfoDestinatario();
            string nomeCliente = null;
            IndicadoresIEDestinatario ieCliente = IndicadoresIEDestinatario.NaoContribuinte;
            CONFIG config = this.Db.CONFIG.First();
            PEDIDOS pedidos = (from r in this.Db.PEDIDOS.Include("DELIVERY").Include("CONTATOS")
                               where r.CODIGO == codPedido
                               select r).FirstOrDefault();
            // Document data comes from ClienteService, while name, address and phone come from the
            // CONTATOS row found by the order's client code.
            ClienteService clienteService = new ClienteService(base.Logger, this.Db);
            DocumentoCliente docCliente = clienteService.ObterDocumentoCliente(pedidos.CODIGOCONTATOCLIENTE.Value);
            CALVONO.Consumer.Data.Entities.CONTATOS contatos = this.Db.CONTATOS.Find(pedidos.CODIGOCONTATOCLIENTE);
            ENDERECO enderecoCliente = pedidos.CONTATOS.ENDERECOS.Where((ENDERECO r) => r.PRINCIPAL).FirstOrDefault();
            // An explicit CONTRIBUINTEICMS wins; its text is parsed into the enum, where a numeric
            // string parses even without a matching member, and only an unparsable one falls back
            // to NaoContribuinte. Without it, CPF clients and an empty or ISENT-prefixed IE
            // (compared in upper case, e.g. "Isento") are non-contributors, and any other IE makes
            // a contributor.
            if (contatos.CONTRIBUINTEICMS.HasValue)
            {
                if (!Enum.TryParse<IndicadoresIEDestinatario>(contatos.CONTRIBUINTEICMS.ToString(), out ieCliente))
                {
                    ieCliente = IndicadoresIEDestinatario.NaoContribuinte;
                }
            }
            else if (docCliente.TipoDocumento == TiposDocumentoDestinatario.Cpf)
            {
                ieCliente = IndicadoresIEDestinatario.NaoContribuinte;
            }
            else if (string.IsNullOrEmpty(docCliente.IE) || docCliente.IE.ToUpper().StartsWith("ISENT"))
            {
                ieCliente = IndicadoresIEDestinatario.NaoContribuinte;
            }
            else
            {
                ieCliente = IndicadoresIEDestinatario.Contribuinte;
            }
            destinatario.CodContato = pedidos.CODIGOCONTATOCLIENTE;
            destinatario.E16a_indIEDest = (short)ieCliente;
            destinatario.E17_IE = null;
            // Indicator and contact code are set before this check, but this early response
            // carries no model.
            if (docCliente.TipoDocumento == TiposDocumentoDestinatario.Nenhum)
            {
                return new SingleResponse<DadosDestinatarioResp>(false, "Tipo de documento do destinatário não definido");
            }
            switch (docCliente.TipoDocumento)
            {
                case TiposDocumentoDestinatario.Cpf:
                    destinatario.E03_CPF = docCliente.Cpf;
                    // A CPF contributor sends its RG digits as IE, passed through
                    // LadoEsquerdo(14).
                    if (ieCliente == IndicadoresIEDestinatario.Contribuinte)
                    {
                        destinatario.E17_IE = docCliente.Rg.SelecionarDigitosNumericos().LadoEsquerdo(14).Trim();
                    }
                    break;
                case TiposDocumentoDestinatario.Cnpj:
                    destinatario.E02_CNPJ = docCliente.Cnpj;
                    if (ieCliente == IndicadoresIEDestinatario.Contribuinte)
                    {
                        destinatario.E17_IE = docCliente.IE.SelecionarDigitosNumericos().LadoEsquerdo(14).Trim();
                    }
                    break;
                case TiposDocumentoDestinatario.IdentificacaoEstrangeira:
                    destinatario.E03a_idEstrangeiro = docCliente.Estrangeiro;
                    break;
            }
            // Reads AMBIENTENFE, not the AMBIENTE flag used by the NFC-e builders; any value other
            // than 1 writes the homologation name.
            if (this.configNfce.AMBIENTENFE == 1)
            {
                nomeCliente = contatos.NOME.TratarCaracteresEspeciais().LadoEsquerdo(60).Trim();
            }
            else
            {
                nomeCliente = ConstantesNF.NFeAmbienteHomologacao;
            }
            destinatario.E04_xNome = nomeCliente;
            // Address fields come from the contact row itself, not its principal ENDERECOS entry,
            // which is read only for a foreign country.
            destinatario.E06_xLgr = contatos.ENDERECO.TratarCaracteresEspeciais().LadoEsquerdo(60, true);
            // The number alone is null-guarded with ?. and is not passed to LadoEsquerdo.
            destinatario.E07_nro = contatos.NUMERO?.TratarCaracteresEspeciais().Trim();
            destinatario.E08_xCpl = contatos.COMPLEMENTO.TratarCaracteresEspeciais().LadoEsquerdo(60, true);
            destinatario.E09_xBairro = contatos.BAIRRO.TratarCaracteresEspeciais().LadoEsquerdo(60, true);
            destinatario.E11_xMun = contatos.CIDADE.TratarCaracteresEspeciais().LadoEsquerdo(60, true);
            destinatario.E12_UF = contatos.UF;
            destinatario.E14_cPais = Consumer.ServiceAbstractions.Services.Fiscal.ConstantesFiscal.CodigoPais;
            destinatario.E15_xPais = Consumer.ServiceAbstractions.Services.Fiscal.ConstantesFiscal.NomePais;
            // The contact's municipality code wins; codMunicipioIbge from the caller fills it only
            // when absent.
            destinatario.E10_cMun = contatos.CODIGOMUNICIPIO;
            if (!destinatario.E10_cMun.HasValue)
            {
                destinatario.E10_cMun = codMunicipioIbge;
            }
            // Same foreign override as in the NFC-e builder, applied after the municipality
            // fallback so 9999999 replaces any code chosen above.
            if (destinatario.E03a_idEstrangeiro != null)
            {
                destinatario.E11_xMun = "EXTERIOR";
                destinatario.E12_UF = "EX";
                destinatario.E10_cMun = 9999999;
                if (enderecoCliente != null && enderecoCliente.CODIGOPAIS.HasValue)
                {
                    destinatario.E14_cPais = enderecoCliente.CODIGOPAIS;
                    destinatario.E15_xPais = new OpcoesPreenchimentoService(null, this.Db).SelecionarPaisBacem(enderecoCliente.CODIGOPAIS.Value);
                }
            }
            // CEP and phone are reduced to digits before LadoEsquerdo(8, true) and
            // LadoEsquerdo(14, true); the CEP is not zero-padded here.
            destinatario.E13_CEP = contatos.CEP.SelecionarDigitosNumericos().LadoEsquerdo(8, true);
            destinatario.E16_fone = contatos.FONEPRINCIPAL.SelecionarDigitosNumericos().LadoEsquerdo(14, true);
            // Email is only trimmed; a null email stays null.
            destinatario.E19_email = contatos.EMAIL?.Trim();
            dadosDest.Destinatario = destinatario;
            return new SingleResponse<DadosDestinatarioResp>(dadosDest);
        }

        /// <summary>
        /// Fills a flat view model for an NFC-e recipient with the same document, name and fallback
        /// rules as SelecionarDadosDestinatarioNFCe, but municipality, city and UF always come from
        /// CONFIG.
        /// </summary>
        public SingleResponse<DadosDestinatarioViewModel> SelecionarDadosDestinatarioNfce00(int codPedido)
        {
            SingleResponse<DadosDestinatarioViewModel> response = null;
            DadosDestinatarioViewModel dest = null;
            try
            {
                CONFIG config = this.Db.CONFIG.First();
                PEDIDOS pedidos = (from r in this.Db.PEDIDOS.Include("DELIVERY").Include("CONTATOS")
                                   where r.CODIGO == codPedido
                                   select r).FirstOrDefault();
                // Failure here returns no model, unlike SelecionarDadosDestinatarioNFCe, which
                // returns the partial one.
                if (!pedidos.NUMERODOCUMENTODESTINATARIO.EhValido(2) || !pedidos.TIPODOCUMENTODESTINATARIO.HasValue)
                {
                    throw new ResponseException("Número ou tipo de documento do destinatário inválido!");
                }
                // Any delivery record selects Delivery, without the contact and CODIGOTIPOENTREGA
                // 1 checks that SelecionarDadosDestinatarioNFCe applies.
                LocaisDadosDestinatarioNota localEntrega = LocaisDadosDestinatarioNota.Nenhum;
                if (pedidos.DELIVERY != null)
                {
                    localEntrega = LocaisDadosDestinatarioNota.Delivery;
                }
                else if (pedidos.CONTATOS != null)
                {
                    localEntrega = LocaisDadosDestinatarioNota.Cliente;
                }
                dest = new DadosDestinatarioViewModel();
                // The cast keeps whatever type is stored; only Cnpj, Cpf and
                // IdentificacaoEstrangeira set a number.
                dest.TipoDocumentoDestinatario = (TiposDocumentoDestinatario)pedidos.TIPODOCUMENTODESTINATARIO.Value;
                switch (dest.TipoDocumentoDestinatario)
                {
                    case TiposDocumentoDestinatario.Cnpj:
                        dest.NumeroDocumentoDestinatario = pedidos.NUMERODOCUMENTODESTINATARIO.RetornarCnpjCpfSemMascara();
                        break;
                    case TiposDocumentoDestinatario.Cpf:
                        dest.NumeroDocumentoDestinatario = pedidos.NUMERODOCUMENTODESTINATARIO.SelecionarDigitosNumericos();
                        break;
                    case TiposDocumentoDestinatario.IdentificacaoEstrangeira:
                        dest.NumeroDocumentoDestinatario = pedidos.NUMERODOCUMENTODESTINATARIO;
                        break;
                }
                if (this.configNfce.AMBIENTE == 1)
                {
                    if (localEntrega == LocaisDadosDestinatarioNota.Delivery)
                    {
                        dest.Nome = ((string.IsNullOrEmpty(pedidos.DELIVERY.NOME)) ? string.Empty : (pedidos.DELIVERY.NOME.TratarCaracteresEspeciais()?.LadoEsquerdo(60).Trim())) ?? string.Empty;
                    }
                    else if (localEntrega == LocaisDadosDestinatarioNota.Cliente)
                    {
                        dest.Nome = ((string.IsNullOrEmpty(pedidos.CONTATOS.NOME)) ? string.Empty : (pedidos.CONTATOS.NOME.TratarCaracteresEspeciais()?.LadoEsquerdo(60)?.Trim())) ?? string.Empty;
                    }
                    // Names under 2 characters become null and trigger "Nome vazio." below.
                    if (dest.Nome != null && dest.Nome.Length < 2)
                    {
                        dest.Nome = null;
                    }
                }
                else
                {
                    dest.Nome = ConstantesNF.NFeAmbienteHomologacao;
                }
                // Validation failures are thrown and caught below, which logs the message and
                // returns it as a failure.
                if (dest.Nome == null)
                {
                    throw new ResponseException("Nome vazio.");
                }
                if (localEntrega == LocaisDadosDestinatarioNota.Nenhum)
                {
                    throw new ResponseException("Sem identificação de endereço.");
                }
                // A delivery without a street fails; the other fields are taken as stored, after
                // cleaning, LadoEsquerdo and Trim.
                if (localEntrega == LocaisDadosDestinatarioNota.Delivery)
                {
                    if (string.IsNullOrEmpty(pedidos.DELIVERY.ENDERECO))
                    {
                        throw new ResponseException("Endereço de delivery vazio.");
                    }
                    dest.Logradouro = pedidos.DELIVERY.ENDERECO.TratarCaracteresEspeciais().LadoEsquerdo(60).Trim();
                    dest.Numero = pedidos.DELIVERY.NUMERO.TratarCaracteresEspeciais().LadoEsquerdo(60).Trim();
                    dest.Complemento = pedidos.DELIVERY.COMPLEMENTO.TratarCaracteresEspeciais().LadoEsquerdo(60).Trim();
                    dest.Bairro = pedidos.DELIVERY.BAIRRO.TratarCaracteresEspeciais().LadoEsquerdo(60).Trim();
                    dest.Cep = pedidos.DELIVERY.CEP.SelecionarDigitosNumericos().LadoEsquerdo(8).Trim();
                    dest.Fone = pedidos.DELIVERY.FONEPRINCIPAL.SelecionarDigitosNumericos().Trim();
                }
                else if (localEntrega == LocaisDadosDestinatarioNota.Cliente)
                {
                    // Only the principal address is used; a missing entry or one without a street
                    // fails.
                    ENDERECO endCliente = pedidos.CONTATOS.ENDERECOS.Where((ENDERECO r) => r.PRINCIPAL).FirstOrDefault();
                    if (endCliente == null || string.IsNullOrEmpty(endCliente.LOGRADOURO))
                    {
                        throw new ResponseException("Endereço principal do cliente nulo ou vazio.");
                    }
                    dest.Logradouro = endCliente.LOGRADOURO.TratarCaracteresEspeciais().LadoEsquerdo(60).Trim();
                    dest.Numero = endCliente.NUMERO.TratarCaracteresEspeciais().LadoEsquerdo(60).Trim();
                    dest.Complemento = endCliente.COMPLEMENTO.TratarCaracteresEspeciais().LadoEsquerdo(60).Trim();
                    dest.Bairro = endCliente.BAIRRO.TratarCaracteresEspeciais().LadoEsquerdo(60).Trim();
                    dest.Cep = endCliente.CEP.SelecionarDigitosNumericos().LadoEsquerdo(8).Trim();
                    dest.Fone = pedidos.CONTATOS.FONEPRINCIPAL.SelecionarDigitosNumericos().Trim();
                }
                // Municipality code, city and UF come from CONFIG for delivery and client alike.
                dest.CodigoMunicipio = config.CODIGOMUNICIPIO;
                dest.Municipio = config.CIDADE.TratarCaracteresEspeciais();
                dest.UF = config.UF;
                // A null street stays null, since the lifted comparison is false; 0 or 1
                // characters become "N/D".
                if (dest.Logradouro?.Count() < 2)
                {
                    dest.Logradouro = "N/D";
                }
                if (string.IsNullOrEmpty(dest.Numero))
                {
                    dest.Numero = "S/N";
                }
                if (dest.Bairro?.Count() < 2)
                {
                    dest.Bairro = "N/D";
                }
                // A non-empty CEP under 8 characters goes to PreencherComZerosEsquerda(8); null or
                // empty stays.
                if (!string.IsNullOrEmpty(dest.Cep) && dest.Cep.Count() < 8)
                {
                    dest.Cep = dest.Cep.PreencherComZerosEsquerda(8);
                }
            }
            catch (ResponseException rex)
            {
                this.Logger?.WriteError(rex.Message);
                response = new SingleResponse<DadosDestinatarioViewModel>(rex);
            }
            catch (Exception tex)
            {
                this.Logger?.WriteError(tex);
                response = new SingleResponse<DadosDestinatarioViewModel>(false, "Ocorreu um erro ao selecionar os dados do destinatário: " + tex.GetInnerMostExceptionMessage());
            }
            // response stays null only when no catch ran, so null here marks success and the built
            // view model is returned.
            if (response == null)
            {
                response = new SingleResponse<DadosDestinatarioViewModel>(dest);
            }
            return response;
        }

        /// <summary>
        /// Marks the order as coming through an intermediary when any IFOODPEDIDO row has its code
        /// in CODIGOPEDIDOCONSUMER; it then sends a fixed CNPJ and takes the registration id from
        /// the IfoodMerchantId configuration value.
        /// </summary>
        public SingleResponse<DadosIntermediadorResp> SelecionarDadosIntermediador(int codPedido)
        {
            try
            {
                DadosIntermediadorResp intermed = new DadosIntermediadorResp();
                intermed.Existe = this.Db.IFOODPEDIDO.Where((IFOODPEDIDO r) => r.CODIGOPEDIDOCONSUMER == codPedido).Any();
                // Without a matching row, Intermediador stays null and Existe is false.
                if (intermed.Existe)
                {
                    intermed.Intermediador = new NFeInfoIntermediador
                    {
                        YB02_CNPJ = "14380200000121"
                    };
                    intermed.Intermediador.YB03_idCadIntTran = new ConfiguracaoService(this.Logger, this.Db).RetornarConfiguracao<string>(ParametrosEnum.IfoodMerchantId).Model;
                }
                return new SingleResponse<DadosIntermediadorResp>(intermed);
            }
            catch (Exception ex)
            {
                // Exceptions are wrapped without logging, unlike the other methods here.
                return new SingleResponse<DadosIntermediadorResp>(ex, "Ocorreu um erro ao selecionar o Intermediador.");
            }
        }

        /// <summary>
        /// Stores the XML of an issued note only in component mode: the file is found on disk by
        /// access key and XML type, read whole, and saved through the NF XML service, whose
        /// response is returned.
        /// </summary>
        public SingleResponse<long?> SalvarXmlNF(ParamSalvarXmlNF paramXml)
        {
            SingleResponse<long?> response = new SingleResponse<long?>();
            try
            {
                if (paramXml.EmiteViaComponente)
                {
                    // E.g. ChaveAcesso "123" and TipoXml "-nfe" give "123-nfe*.xml"; only the top
                    // folder is searched and the first match is taken, so with several matches the
                    // choice follows enumeration order.
                    string filePattern = paramXml.ChaveAcesso + paramXml.TipoXml + "*.xml";
                    // Directory.EnumerateFiles throws DirectoryNotFoundException for a missing
                    // folder, which ends in the generic catch below.
                    string arquivoXml = Directory.EnumerateFiles(paramXml.PastaXml, filePattern, SearchOption.TopDirectoryOnly).FirstOrDefault();
                    if (arquivoXml == null)
                    {
                        throw new FileNotFoundException("Arquivo XML com chave " + paramXml.ChaveAcesso + " não encontrado na pasta " + paramXml.PastaXml + ".");
                    }
                    paramXml.NFXml.ConteudoArquivo = File.ReadAllText(arquivoXml);
                    paramXml.NFXml.NomeArquivo = Path.GetFileName(arquivoXml);
                    // The save goes through a new ServiceFactory built from DbSettings rather than
                    // through Db.
                    response = ((IServiceFactory)new ServiceFactory(Logger, DbSettings)).CriarNFXmlService().Salvar(paramXml.NFXml);
                }
                else
                {
                    // Without the component the method fails before touching the disk.
                    throw new ResponseException("Não foi possível realizar a gravação do xml da nota, pois não está usando o componente.");
                }
            }
            catch (ResponseException rexcep)
            {
                this.Logger?.WriteError(rexcep.Message);
                // A ResponseException carries its own Response, converted to the long? response
                // type.
                response = rexcep.Response.ToSingleResponse<long?>();
            }
            catch (WebException webexp)
            {
                this.Logger?.WriteError(webexp, "Web");
                response = new SingleResponse<long?>(webexp, "Não foi possível realizar a gravação do xml da nota: " + webexp.Message);
            }
            catch (FileNotFoundException filexp)
            {
                // This catch must stay before the generic Exception catch; its log line names the
                // access key.
                this.Logger?.WriteError("XML da nota " + paramXml.ChaveAcesso + " não foi gravado na base: " + filexp.Message);
                response = new SingleResponse<long?>(filexp, "Não foi possível realizar a gravação do xml da nota: " + filexp.Message);
            }
            catch (Exception ex)
            {
                // Anything else is logged in full and wrapped without an extra message.
                this.Logger?.WriteError(ex);
                response = new SingleResponse<long?>(ex);
            }
            return response;
        }

        /// <summary>
        /// Maps a local XML path to its path under the shared folder from the fiscal sync
        /// configuration; tpOperacao decides how many trailing segments are kept, and tpCaminho
        /// Local returns the local path without mapping.
        /// </summary>
        public SingleResponse<string> ConverterCaminhoXml(string caminhoCompletoArquivo, TiposCaminhoServidor tpCaminho = TiposCaminhoServidor.Compartilhado, TiposOperacaoXml tpOperacao = TiposOperacaoXml.Consulta)
        {
            SingleResponse<string> resp = new SingleResponse<string>();
            try
            {
                // Both configured directories must be set even for Local, since the checks run
                // before that branch; diretorioXml is only checked, not used in the mapping.
                FiscalSyncConfig cfg = ConfiguracaoFlyweight.GetFiscalSyncConfig(true);
                string diretorioXml = cfg.DiretorioXml;
                string diretorioCompartilhado = cfg.DiretorioXmlCompartilhado;
                if (string.IsNullOrWhiteSpace(caminhoCompletoArquivo))
                {
                    throw new ArgumentException("Caminho do xml inválido.");
                }
                if (string.IsNullOrWhiteSpace(diretorioXml))
                {
                    throw new ArgumentException("Pasta que centraliza os xmls no servidor não existe ou não informada.");
                }
                if (string.IsNullOrWhiteSpace(diretorioCompartilhado))
                {
                    throw new ArgumentException("Compartilhamento não existe ou não informado.");
                }
                // GetFullPath resolves a relative path against the process's current directory.
                string caminhoCompleto = Path.GetFullPath(caminhoCompletoArquivo);
                string diretorio = caminhoCompleto;
                // Consulta keeps only the folder; other operations keep the full path as given,
                // file name included if there is one.
                if (tpOperacao == TiposOperacaoXml.Consulta)
                {
                    diretorio = Path.GetDirectoryName(caminhoCompleto);
                }
                string caminhoConvertido = diretorio;
                if (tpCaminho == TiposCaminhoServidor.Local)
                {
                    resp = new SingleResponse<string>(caminhoConvertido);
                    return resp;
                }
                // Splits on the platform separator; e.g. Consulta on "C:\xml\a\b\c\d\n.xml" gives
                // folder "C:\xml\a\b\c\d", six parts, last four "a\b\c\d", and with share
                // "\\srv\xml\" the result is "\\srv\xml\a\b\c\d".
                string[] partes = diretorio.Split(Path.DirectorySeparatorChar);
                string caminhoRelativo = "";
                if (tpOperacao == TiposOperacaoXml.Consulta)
                {
                    if (partes.Length < 4)
                    {
                        throw new Exception("Estrutura de diretórios inesperada na pasta centralizadora de xmls.");
                    }
                    caminhoRelativo = Path.Combine(partes.Skip(partes.Length - 4).ToArray());
                }
                else if (tpOperacao == TiposOperacaoXml.Cancelamento)
                {
                    // Cancelamento keeps the last five segments of the full path.
                    if (partes.Length < 5)
                    {
                        throw new Exception("Estrutura de diretórios inesperada na pasta centralizadora de xmls.");
                    }
                    caminhoRelativo = Path.Combine(partes.Skip(partes.Length - 5).ToArray());
                }
                else
                {
                    // Any other operation keeps the last two segments, after requiring at least
                    // three.
                    if (partes.Length < 3)
                    {
                        throw new Exception("Estrutura de diretórios inesperada na pasta centralizadora de xmls.");
                    }
                    caminhoRelativo = Path.Combine(partes.Skip(partes.Length - 2).ToArray());
                }
                // Trailing backslashes on the share are removed before the relative part is joined
                // to it.
                caminhoConvertido = Path.Combine(diretorioCompartilhado.TrimEnd('\\'), caminhoRelativo);
                resp = new SingleResponse<string>(caminhoConvertido);
            }
            catch (Exception ex)
            {
                // Every failure, including the argument checks above, is logged and returned with
                // the server-share message plus the exception text.
                Logger?.WriteError(ex);
                resp = new SingleResponse<string>(ex, "Não foi possível encontrar o xml da nota no servidor ou a pasta que centraliza não está compartilhada: " + ex.Message);
            }
            return resp;
        }
    }
}
