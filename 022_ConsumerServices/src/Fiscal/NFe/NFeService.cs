/*
 * Manages electronic invoices (NF-e) for orders: issuing and resending, querying, printing,
 * resolving, cancelling, voiding number ranges and deleting local records, while keeping the local
 * NFE table and the request records (srvSolicitacao) in step with SEFAZ. Every remote operation
 * takes one of two paths, chosen once in Inicializar from EMITENFVIACOMPONENTE: a web service
 * reached through ServicoTSNFe with the licence parameters, or a locally installed component
 * configured per station. Emission runs EmitirAsync, then content generation, then
 * SolicitarEnvioAsync, then ArmazenarDadosNota and SalvarNota, which also refreshes the order's
 * emission status. Situation refreshes run AtualizarSituacaoNotaViaComponenteAsync, then
 * AtualizarSituacao, then RegistrarAtualizacao. Inicializar must run before any other method, and
 * most failures come back as response objects rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Consumer;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Resultados;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels;
using Consumer.Services;
using Consumer.Services.Fiscal.Info;
using Consumer.Services.Pedido;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Common.Fiscal;
using CALVONO.Consumer.Data;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using CYSAREX.Componente.Fiscal;
using CYSAREX.Componente.Fiscal.NFe;
using MelvoLix;
using MelvoLix.Commom;
using MelvoLix.NFe;
using Consumer.Services.Fiscal.NFCe;

namespace Consumer.Services.Fiscal.NFe
{
    /// <summary>
    /// Classe de serviço de NFe 
    /// </summary>
    public partial class NFeService : ServiceContext
    {
        /// <summary>
        /// First row of the CONFIG table, loaded in Inicializar. Its CNPJ feeds component
        /// cancellation and access-key recovery, and it is passed with configNfce to the fiscal
        /// time-zone lookup.
        /// </summary>
        private CONFIG config;
        /// <summary>
        /// First row of CONFIGNFCE. It decides emiteNFViaComponente and supplies DATAINICIALUSO,
        /// the cut-off date used when listing orders still pending fiscal emission.
        /// </summary>
        private CONFIGNFCE configNfce;
        private Services.Geral.LogGeralService srvLogGeral;
        private DbService srvDb;
        private Services.Pedido.PedidoService srvPedido;
        private ConteudoService srvConteudo;
        private InfoService srvInfo;
        private SolicitacaoService srvSolicitacao;
        /// <summary>
        /// Set once in Inicializar. True sends emission, printing, cancellation and situation
        /// refresh through the component. False sends them through ServicoTSNFe with the licence
        /// parameters. InutilizarNotas works only when it is true.
        /// </summary>
        private bool emiteNFViaComponente;
        /// <summary>
        /// Builds the per-station configuration dictionary through RetornaDadosConfig. Every
        /// component operation creates a fresh ComponenteNFe and initialises it with that
        /// dictionary.
        /// </summary>
        ParametrosComponenteTS parametrosComponenteTS;
        private Services.Geral.EstacaoService srvEstacao;
        /// <summary>
        /// Result of selecting or registering this machine's station. The whole response is kept so
        /// EmitirAsync can return its failure when the lookup failed.
        /// </summary>
        private SingleResponse<ESTACAO> estacao;
        /// <summary>
        /// Station code stamped on every saved note. It also selects the station's component
        /// configuration, XML folder and printer. It stays 0 when the station lookup returned no
        /// model.
        /// </summary>
        private short codigoEstacao;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="settings"></param>
        public NFeService(ILogger logger, Common.Db.DbAccessSettings settings) : base(logger, settings)
        {

        }

        /// <summary>
        /// Neither constructor prepares anything. Helper services, configuration rows and the
        /// station are all loaded by Inicializar, and every other method reads those fields, so
        /// Inicializar has to be called first.
        /// </summary>
        public NFeService(ILogger logger, CALVONO.Consumer.Data.Context.ConsumerContext context) : base(logger, context)
        {
              
        }

        /// <summary>
        /// Inicializar Service, regras que não podem estar no construtor
        /// </summary>
        public override void Inicializar()
        {
            // All helper services receive this instance's Logger and Db context, so entities they
            // load or change are tracked by the same context as the notes handled here.
            this.srvDb = new DbService(this.Logger, this.Db);
            this.srvPedido = new Services.Pedido.PedidoService(this.Logger, this.Db);
            this.srvConteudo = new ConteudoService(this.Logger, this.Db); 
            this.srvInfo = new InfoService(this.Logger, this.Db);
            this.srvSolicitacao = new SolicitacaoService(this.Logger, this.Db);
            srvLogGeral = new Services.Geral.LogGeralService(this.Logger, this.Db);
            this.srvEstacao = new Services.Geral.EstacaoService(Logger, this.Db);
            // FirstOrDefault yields null on an empty table. configNfce is read below without a
            // check, so both configuration tables are expected to hold a row.
            this.config = this.Db.CONFIG.FirstOrDefault();

            this.configNfce = this.Db.CONFIGNFCE.FirstOrDefault();

            //Retornando estação.
            this.estacao = srvEstacao.SelecionarOuCadastrar(Helper.NomeEstacao);
            // When the station response has no model, the field keeps its current value, which is
            // 0 on a fresh instance.
            this.codigoEstacao = this.estacao.Model != null ? this.estacao.Model.CODIGO : codigoEstacao;

            // Only the stored value 1 enables the component path. 0 or any other value selects the
            // web service path.
            this.emiteNFViaComponente = this.configNfce.EMITENFVIACOMPONENTE == 1;

            Logger?.WriteInfo($"Emissão NFe via componente: {this.emiteNFViaComponente}");

            // Created last so it shares the context already assigned above; it is used by every
            // component call that reads the station configuration.
            parametrosComponenteTS = new ParametrosComponenteTS(this.Logger, this.Db);
        }

        /// <summary>
        /// Returns the note with the given primary key, or a failed response when no row matches or
        /// the query throws. RegistrarAtualizacao uses it to load the entity it then modifies and
        /// saves.
        /// </summary>
        public SingleResponse<NFE> SelecionarNFe(long codigoNFe)
        {
            SingleResponse<NFE> response = null;

            try
            {
                var nfe = this.Db.NFE.Where(r => r.CODIGO == codigoNFe).FirstOrDefault();
                if (nfe == null)
                {
                    response = new SingleResponse<NFE>(false, $"Nota fiscal {codigoNFe} não localizada.");
                    return response;
                }

                response = new SingleResponse<NFE>() { Model = nfe };
            }
            catch (Exception ex)
            {
                // Query errors are not rethrown; they are reported through the innermost exception
                // message with the requested code.
                response = new SingleResponse<NFE>(false, $"Erro ao consultar a NFe código {codigoNFe}: " + ex.GetInnerMostExceptionMessage());
            }

            return response;
        }

        /// <summary>
        /// Persists a note as Added when novo is true or Modified otherwise, then refreshes the
        /// linked order's emission status. The returned Model is the note's CODIGO read after
        /// SaveChanges, which ArmazenarDadosNota and SolicitarEnvioAsync then use as the note's
        /// code.
        /// </summary>
        private SingleResponse<long> SalvarNota(NFE item, bool novo)
        {
            SingleResponse<long> response;

            try
            {
                // Setting the entry state directly lets one method handle both a newly built
                // entity and one already loaded from this context.
                this.Db.Entry(item).State = novo ? System.Data.Entity.EntityState.Added : System.Data.Entity.EntityState.Modified;
                this.Db.SaveChanges();

                // A cancellation protocol marks the note as cancelled. Saves from
                // ArmazenarDadosCancelamentoNota therefore get the 'cancelada' text, and emission
                // saves get 'emitida'.
                var situacao = item.PROTOCOLOCANCELAMENTO == null ? "emitida" : "cancelada";

                response = new SingleResponse<long>()
                {
                    Message = $"Nota fiscal: {item.NUMERO} - Série: {item.SERIE} {situacao} com sucesso.",
                    Model = item.CODIGO
                };

                // The order status is refreshed only after the note is committed. A failure there
                // is only logged and does not turn the save into a failure, so the caller still
                // receives the note code.
                if (item.CODIGOPEDIDO != null)
                {
                    var respAtualizaPedido = this.srvPedido.AtualizarSituacaoEmissaoNotaPedido(item.CODIGOPEDIDO.Value);
                    if (!respAtualizaPedido.Success)
                    {
                        Logger?.WriteResponse(respAtualizaPedido);
                    }
                }
            }
            catch (Exception ex)
            {
                // Save errors are logged with the exception and returned as a failed response
                // carrying the innermost message.
                Logger?.WriteError(ex, "Erro ao salvar nota");
                response = new SingleResponse<long>(false, "Erro ao salvar nota: " + ex.GetInnerMostExceptionMessage());
            }

            return response;
        }

        /// <summary>
        /// Turns a parsed send reply into a stored note. The situation comes from the SEFAZ status
        /// code and message. codigoNota chooses between inserting a first emission and updating the
        /// note being resent. The result pairs the saved code with the situation so
        /// SolicitarEnvioAsync can react to rejections and missing replies.
        /// </summary>
        private SingleResponse<NotaSalvaViewModel> ArmazenarDadosNota(long? codigoNota, ConteudoEmissao conteudo, RetornoEnvioNFe retorno)
        {
            SingleResponse<NotaSalvaViewModel> response = null;
            bool novo = true;
            NFE item = null;

            try
            {
                // Parse splits the returned access key into its parts. The Numero taken from it
                // becomes the note number for new rows.
                var chaveAcesso = ChaveAcessoNF.Parse(this.Logger, retorno.Chave, ModelosDocumentoFiscal.NFe);
                // VerificarAutorizacao maps the status code, with the message, to a SituacoesNFCe
                // value. That value is stored as CODIGOSITUACAO and drives the checks after
                // storage.
                var situacao = CupomFiscalHelper.VerificarAutorizacao(retorno.CodigoStatus.ToInt16(), retorno.Mensagem, ModelosDocumentoFiscal.NFe);

                // Na emissão via componente o retorno pode vir sem a chave de acesso. Para não gravar a chave
                // vazia, monta uma chave provisória com CNPJ + número + série da nota.
                if (emiteNFViaComponente && string.IsNullOrEmpty(chaveAcesso.Chave))
                {
                    Logger?.WriteInfo($"Emissão via componente sem chave de acesso no retorno. Gravando placeholder para nNF {conteudo.nNF_B08}/série {conteudo.serie_B07}.");
                    // Example: CNPJ 12345678000199, nNF 150 and series 1 give
                    // '123456780001991501'. That is far shorter than the 44-character access key,
                    // so AtualizarSituacaoNotaViaComponenteAsync later treats it as incomplete and
                    // tries to recover the real key before querying.
                    chaveAcesso.Chave = $"{conteudo.BlocoC?.CNPJ_C02}{conteudo.nNF_B08}{conteudo.serie_B07}";
                    chaveAcesso.Numero = conteudo.nNF_B08;
                    chaveAcesso.Serie = conteudo.serie_B07;
                }

                // A null code means a first emission. All identifying fields, including series,
                // random numeric code, order, NF info and recipient document, are set only here
                // and never changed on resend.
                if (codigoNota == null)
                {
                    // The recipient document is the first non-null of CNPJ, CPF and foreign id. A
                    // missing protocol is stored as an empty string rather than null.
                    item = new NFE()
                    {
                        CHAVEACESSO = chaveAcesso.Chave,
                        DATAHORAEMISSAO = conteudo.dhEmi_B09.DateTime,
                        CODNFINFO = conteudo.CodigoNFInfo,
                        CODIGOPEDIDO = conteudo.CodigoPedido,
                        CODIGOSITUACAO = (short)situacao,
                        CODIGONUMERICOALEATORIO = conteudo.cNF_B03,
                        SERIE = conteudo.serie_B07,
                        NUMERO = chaveAcesso.Numero,
                        VALOR = conteudo.vNF_W16,
                        CODIGOTIPODOCUMENTO = (short)conteudo.BlocoE.TipoDocumentoDestinatario,
                        NUMERODOCUMENTODESTINATARIO = conteudo.BlocoE.CNPJ_E02 ?? conteudo.BlocoE.CPF_E03 ?? conteudo.BlocoE.idEstrangeiro_E03a,
                        NUMEROPROTOCOLO = retorno.NumeroProtocolo ?? "",
                        CODIGOESTACAO = this.codigoEstacao
                    };
                }
                else
                {
                    // For a resend the existing row is reloaded. Only key, emission time,
                    // situation, value, protocol and station are overwritten; number, series and
                    // recipient stay as first stored.
                    novo = false;
                    item = this.Db.NFE.Where(r => r.CODIGO == codigoNota).FirstOrDefault();
                    item.CHAVEACESSO = chaveAcesso.Chave;
                    item.DATAHORAEMISSAO = conteudo.dhEmi_B09.DateTime;
                    item.CODIGOSITUACAO = (short)situacao;
                    item.VALOR = conteudo.vNF_W16;
                    item.NUMEROPROTOCOLO = retorno.NumeroProtocolo ?? "";
                    item.CODIGOESTACAO = this.codigoEstacao;
                }


                // SalvarNota commits the row and refreshes the order. Its failure is converted and
                // returned without a view model.
                var respSaveNFe = this.SalvarNota(item, novo);

                if (!respSaveNFe.Success)
                {
                    response = respSaveNFe.ToSingleResponse<NotaSalvaViewModel>();
                    return response;
                }

                response = new SingleResponse<NotaSalvaViewModel>()
                {
                    Model = new NotaSalvaViewModel()
                    {
                        Codigo = respSaveNFe.Model,
                        Situacao = situacao
                    }
                };

            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, "Erro ao salvar dados da nota");
                response = new SingleResponse<NotaSalvaViewModel>(false, "Ocorreu um erro ao armazenar os dados da nota: " + ex.GetInnerMostExceptionMessage());
            }

            return response;
        }

        /// <summary>
        /// Sends one prepared note. It builds TX2 text, registers a request record, transmits
        /// through the web service or the component, parses the reply, stores the note and updates
        /// the request. Every failure, including rejection, ends as a failed response rather than
        /// an exception. The request record is updated on the success path and on the failure path
        /// alike.
        /// </summary>
        private async Task<SingleResponse<NotaSalvaViewModel>> SolicitarEnvioAsync(ParametroServicoComponenteNFe paramSrvCompoTS, ParametroServicoGalroNix paramServico, EnvioParametroNFe paramEnvio, ConteudoEmissao conteudo)
        {
            string mensagem = "";
            IExecutionResponse respostaatualizacao = null;
            SingleResponse<string> respostaenvio = null;
            long? codsolic = null;
            long? codigonfe = null;
            SingleResponse<NotaSalvaViewModel> response;
            var acao = AcoesNF.Nenhuma;


            // A resend targets the note already stored, so ArmazenarDadosNota updates that row
            // instead of inserting a second one.
            if (paramEnvio.Reenvio)
            {
                acao = AcoesNF.Reenviar;
                codigonfe = paramEnvio.InfoReenvio.CodigoNotaFiscal;
            }

            try
            {
                // ConverterParaTx2 receives emiteNFViaComponente, so the same content can yield
                // different TX2 text on the two paths.
                var geradorTx2 = new GeradorTx2NFeNFCe()
                {
                    Conteudo = conteudo
                };
                var paramDadosEnvio = new DadosEnvioNFe()
                {
                    ConteudoTx2 = geradorTx2.ConverterParaTx2(emiteNFViaComponente),
                    

                };

                // The whole TX2 text is logged between start and end markers, so it can be
                // compared with the parsed reply that follows in the log.
                Logger?.WriteInfo($"Conteúdo TX2 - Início");
                Logger?.WriteInfo($"{Environment.NewLine}{paramDadosEnvio.ConteudoTx2}");
                Logger?.WriteInfo($"Conteúdo TX2 - Fim{Environment.NewLine}");

                // The request record is created before anything is sent. If creation fails nothing
                // is transmitted. Its code later receives the outcome through AtualizarEnvio.
                var respAddSolic = srvSolicitacao.Adicionar(acao, conteudo);
                if (!respAddSolic.Success)
                {
                    response = respAddSolic.ToSingleResponse<NotaSalvaViewModel>();
                    return response;
                }

                codsolic = respAddSolic.Model;

                if (!emiteNFViaComponente)
                {
                    if (paramServico == null)
                        throw new Exception("Não foi possível obter as configurações fiscais da licença");

                    // Environment and authorization come from the licence parameters. Group and
                    // CNPJ are added to the send data to identify the issuer to ServicoTSNFe.
                    var ambienteNfeTS = FactoryNFe.Selecionar(paramServico.TipoAmbiente);
                    ambienteNfeTS.Autorizacao = paramServico.ObterAutorizacao();

                    paramDadosEnvio.Grupo = paramServico.Grupo;
                    paramDadosEnvio.Cnpj = paramServico.Cnpj;

                    var servicoNFe = new ServicoTSNFe(Logger);
                    respostaenvio = await servicoNFe.EnviarAsync(ambienteNfeTS, paramDadosEnvio);

                    if (respostaenvio?.Model != null)
                        Logger?.WriteInfo(respostaenvio.Model);
                }

                else
                {
                    // The component path needs the component parameters. Without them it throws,
                    // and the general catch below returns the message.
                    if (paramSrvCompoTS == null)
                        throw new Exception("O Componente Fiscal NFe da GalroNix não está instalado! Faça a instalação antes de prosseguir.");

                    var xmldocRetorno = new System.Xml.XmlDocument();

                    var componenteNFe = new ComponenteNFe(paramSrvCompoTS, Logger);

                    // The component is initialised with this station's configuration before every
                    // send. Initialisation does not carry over between operations.
                    var vetConfigTS = parametrosComponenteTS.RetornaDadosConfig(codigoEstacao);

                    componenteNFe.Inicializar(vetConfigTS).ThrowWhenFalse();

                    respostaenvio = componenteNFe.EnviarNFe(paramDadosEnvio.ConteudoTx2);

                    xmldocRetorno = componenteNFe.xDoc;

                    if (respostaenvio == null)
                        throw new ResponseException(respostaenvio);

                    // When the component returns no body, its error text becomes the body. This
                    // lets the emptiness check below pass and hands the error to
                    // TratarRetornoEnvioComponente for parsing.
                    if (string.IsNullOrEmpty(respostaenvio?.Model))
                        respostaenvio.Model = respostaenvio.ErrorMessage;

                    Logger?.WriteInfo($"{respostaenvio.Model}");
                }

                // Only the web path treats Success false as fatal here. A component failure still
                // goes on to parsing, where the returned status decides the outcome.
                if (!respostaenvio.Success && !emiteNFViaComponente)
                {
                    throw new ResponseException(respostaenvio);
                }

                if (string.IsNullOrEmpty(respostaenvio.Model))
                {
                    throw new ResponseException("Resposta do envio nula ou vazia");
                }

                Logger?.WriteInfo("Retorno: " + respostaenvio.Model);

                SingleResponse<RetornoEnvioNFe> respTratamento = null;

                // Web replies are parsed as pipe-separated fields and component replies by
                // TratarRetornoEnvioComponente. Both produce the same RetornoEnvioNFe model for
                // storage.
                if (!emiteNFViaComponente)
                {
                    respTratamento = new TratamentoRetornoNFe(Logger, respostaenvio.Model).TratarRetornoEnvio(MelvoLix.SeparadoresResultado.Pipe);
                }
                else
                {
                    respTratamento = new TratamentoRetornoNFe(Logger, respostaenvio.Model).TratarRetornoEnvioComponente();
                }

                if (!respTratamento.Success)
                {
                    throw new ResponseException(respTratamento);
                }

                if (respTratamento.Model == null)
                {
                    throw new ResponseException("Resposta do tratamento de envio inválida!");
                }

                // The note is stored before its situation is checked, so even a rejected send
                // leaves a row with situation Rejeitada. ValidarNotaAnteriorNaSefaz looks for
                // exactly such rows before a later emission of the same order.
                response = this.ArmazenarDadosNota(codigonfe, conteudo, respTratamento.Model);

                if (response.Success)
                {
                    // codigonfe is set here so that both the normal request update and the
                    // fallback after an exception link the request to the stored note.
                    codigonfe = response.Model.Codigo;

                    // A rejection becomes a failed response through a thrown ResponseException.
                    // Only the component path puts the SEFAZ status code and reason into the
                    // message.
                    if (response.Model.Situacao == SituacoesNFCe.Rejeitada)
                    {
                        if (!emiteNFViaComponente)
                            throw new ResponseException($"Nota fiscal Rejeitada. Por favor, verifique o motivo, realize a correção e tente novamente.");
                        else
                            throw new ResponseException($"Nota fiscal Rejeitada: {respTratamento.Model.CodigoStatus} - {respTratamento.Model.Mensagem}. Por favor, verifique o motivo, realize a correção e tente novamente.");
                    }

                    // A situation equal to CodigosControleInternoNF.SemRetornoSefaz raises one of
                    // two messages. Text mentioning the licence server gets
                    // FiscalServiceRes.MensagemTratadaServidorLicenca plus the code and reason;
                    // anything else gets the generic retry text.
                    if ((int)response.Model.Situacao == (int)CodigosControleInternoNF.SemRetornoSefaz)
                    {
                        if (respTratamento.Model.Mensagem.ToLower().Contains("conexão com servidor de licença"))
                        {
                            throw new ResponseException($"{FiscalServiceRes.MensagemTratadaServidorLicenca}\r\n\r\nErro: {respTratamento.Model.CodigoStatus} - {respTratamento.Model.Mensagem}.");
                        }
                        else
                        {
                            throw new ResponseException($"Erro ao relizar a emissão da nota fiscal. Não foi possível obter o retorno da Sefaz. \n\n Erro: {respTratamento.Model.CodigoStatus} - {respTratamento.Model.Mensagem}. \n\n Por favor, aguarde 180 segundos e tente novamente.");
                        }
                    }

                    // On the component path, an authorized note or one whose status equals
                    // LoteEmProcessamento has its XML saved to the station's
                    // DiretorioXmlDestinatarioNFe folder. A save failure is only logged, and the
                    // emission still succeeds.
                    if (emiteNFViaComponente)
                    {
                        if (response.Model.Situacao == SituacoesNFCe.Autorizada || (int)response.Model.Situacao == (int)RetornosStatusSefaz.LoteEmProcessamento)
                        {
                            using (var factory = new ServiceFactory(Logger, DbSettings))
                            {
                                //Buscar DiretorioXmlDestinatarioNFe pelo CODIGOESTACAO
                                string pastaxml = factory.CriarNFConfigService()
                                    .SelecionarConfigEstacao(codigoEstacao).Model.DiretorioXmlDestinatarioNFe?.ToString();

                                var parxml = new NFXml
                                {
                                    CodigoEstacao = this.codigoEstacao,
                                    ModeloDocumentoFiscal = ModelosDocFiscal.NFe.ToInt16(),
                                    SituacaoNF = response.Model.Situacao.ToInt16(),
                                    CodigoPedido = conteudo.CodigoPedido.ToInt32()
                                };

                                var par = new ParamSalvarXmlNF
                                {
                                    EmiteViaComponente = emiteNFViaComponente,
                                    ChaveAcesso = respTratamento.Model.Chave,
                                    PastaXml = pastaxml,
                                    TipoXml = TiposExtensaoXmlNF.AutorizadaNFe,
                                    NFXml = parxml
                                };

                                using (var serviceNF = new NFService(this.Logger, this.DbSettings))
                                {
                                    var rsalvarxml = serviceNF.SalvarXmlNF(par);
                                    if (!rsalvarxml.Success)
                                        Logger?.WriteResponse(rsalvarxml);
                                }
                            }
                        }
                    }
                }

                // Reached only on the success path. Any exception above skips it and leaves
                // respostaatualizacao null for the fallback further down.
                if (codsolic != null)
                {
                    respostaatualizacao = srvSolicitacao.AtualizarEnvio(codsolic.Value, respTratamento.Model.CodigoStatus, respTratamento.Model.MensagemOriginal, null, codigonfe);
                }
            }
            catch (ResponseException ex)
            {
                // ResponseException messages are already meant for the user and pass through
                // unchanged. Null-reference and other exceptions get a prefix and are logged with
                // their stack.
                Logger?.WriteError(ex.Message);
                mensagem = ex.Message;
                response = new SingleResponse<NotaSalvaViewModel>(false, mensagem);
            }
            catch (System.NullReferenceException ex)
            {
                Logger?.WriteError(ex, "NullReference");
                mensagem = "Erro de referência nula : " + ex.GetInnerMostExceptionMessage();
                response = new SingleResponse<NotaSalvaViewModel>(false, mensagem);
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, "General");
                mensagem = "Não foi possível emitir a nota: " + ex.GetInnerMostExceptionMessage();
                response = new SingleResponse<NotaSalvaViewModel>(false, mensagem);
            }

            // Fallback request update for every path that threw after the request was created. On
            // the web path a non-empty raw reply replaces the error text, so the request keeps
            // what the service answered. codigonfe is still null if no note was stored.
            if (respostaatualizacao == null && codsolic != null)
            {
                try
                {
                    if (!string.IsNullOrEmpty(respostaenvio?.Model) && !emiteNFViaComponente)
                        mensagem = respostaenvio.Model;

                    respostaatualizacao = srvSolicitacao.AtualizarEnvio(codsolic.Value, null, mensagem, null, codigonfe);
                    if (!respostaatualizacao.Success)
                    {
                        Logger?.WriteResponse(respostaatualizacao);
                    }
                }
                catch (Exception ex)
                {
                    // A failure while updating the request is only logged and never replaces the
                    // response already built.
                    mensagem = $"Erro ao atualizar solicitação {codsolic.Value} ";
                    Logger?.WriteError(ex, mensagem);
                }
            }

            return response;
        }

        /// <summary>
        /// No reenvio mantendo a numeração, consulta na SEFAZ a situação da nota anterior antes de reenviar.
        /// Retorna Success false quando a situação atualizada da nota impede o reenvio com a mesma numeração.
        /// </summary>
        public IExecutionResponse ConfirmarSituacaoAntesDoReenvio(ParametroServicoComponenteNFe paramSrvCompoTS, ParametroServicoGalroNix paramServico, long codigoNota, TiposEmissaoNF tipoEmissao)
        {
            // A confirmação só existe com a emissão feita pelo componente TS.
            if (!emiteNFViaComponente || paramSrvCompoTS == null || codigoNota == 0)
                return new ExecutionResponse();

            // Somente o reenvio mantendo a numeração precisa ser conferido.
            if (tipoEmissao != TiposEmissaoNF.Reemissao)
                return new ExecutionResponse();

            // Loaded by primary key. A missing row, or a provisional key like the one built in
            // ArmazenarDadosNota, skips the SEFAZ check below.
            var nota = this.Db.NFE.Where(r => r.CODIGO == codigoNota).FirstOrDefault();

            // Sem chave de acesso completa não há o que consultar na SEFAZ: segue o reenvio normal.
            if (nota == null || (nota.CHAVEACESSO ?? "").Trim().Length != 44)
                return new ExecutionResponse();

            Logger?.WriteInfo($"Confirmando na SEFAZ a situação da nota {nota.CHAVEACESSO} antes do reenvio mantendo a numeração.");

            // Consulta a SEFAZ e atualiza a situação local e o XML de distribuição.
            var respIns = this.AtualizarSituacaoNotaViaComponenteAsync(paramSrvCompoTS, paramServico, nota);
            // A failed refresh does not block the resend. It is logged, and the decision below
            // uses whatever situation is stored.
            if (respIns?.Success == false)
            {
                Logger?.WriteInfo("Confirmação de situação não concluída: " + respIns.ErrorMessage);
            }

            // The situation is read back from the database after the refresh, so the check sees
            // the value just saved. After a failed refresh it is the old situation.
            var situacaoTs = this.Db.NFE.Where(r => r.CODIGO == codigoNota).Select(r => r.CODIGOSITUACAO).FirstOrDefault();
            // MensagemReenvio.ImpedeReenvio decides which stored situations forbid reusing the
            // number. MontarBloqueio builds the blocking text from that situation, series and
            // number.
            if (!MensagemReenvio.ImpedeReenvio(situacaoTs))
                return new ExecutionResponse();

            var msgConflito = MensagemReenvio.MontarBloqueio(situacaoTs, nota.SERIE, nota.NUMERO);
            // A blocked resend returns a failure carrying both a RuleValidationException and the
            // same message.
            return new ExecutionResponse(new RuleValidationException(msgConflito), msgConflito);
        }

        // Antes de emitir o pedido com nova numeração, consulta na SEFAZ a última nota rejeitada do pedido e
        // atualiza a situação dela no sistema. Se ela estiver autorizada, a emissão é bloqueada para evitar
        // duplicidade fiscal.
        private IExecutionResponse ValidarNotaAnteriorNaSefaz(ParametroServicoComponenteNFe paramSrvCompoTS, ParametroServicoGalroNix paramServico, int codigoPedido)
        {
            // Runs only on the component path with component parameters and a real order; an order
            // code of 0 skips it.
            if (!emiteNFViaComponente || paramSrvCompoTS == null || codigoPedido == 0)
                return new ExecutionResponse();

            // Only the order's latest note, the one with the highest CODIGO, is considered;
            // earlier notes of the same order are never re-checked.
            var nota = this.Db.NFE
                .Where(r => r.CODIGOPEDIDO == codigoPedido)
                .OrderByDescending(r => r.CODIGO)
                .FirstOrDefault();

            // Sem nota anterior, nota não rejeitada ou sem chave de acesso: não há o que consultar na SEFAZ.
            if (nota == null || nota.CODIGOSITUACAO != (short)SituacoesNFCe.Rejeitada || (nota.CHAVEACESSO ?? "").Trim().Length != 44)
                return new ExecutionResponse();

            Logger?.WriteInfo($"Confirmando na SEFAZ a situação da nota {nota.CHAVEACESSO} antes de emitir o pedido {codigoPedido} com nova numeração.");

            // Consulta a SEFAZ e atualiza a situação local e o XML de distribuição.
            var respIns = this.AtualizarSituacaoNotaViaComponenteAsync(paramSrvCompoTS, paramServico, nota);
            if (respIns?.Success == false)
            {
                Logger?.WriteInfo("Confirmação de situação não concluída: " + respIns.ErrorMessage);
            }

            // Re-read after the refresh. Only a situation now stored as Autorizada blocks the new
            // emission; every other outcome, including a failed refresh, lets it go ahead.
            var situacao = this.Db.NFE.Where(r => r.CODIGO == nota.CODIGO).Select(r => r.CODIGOSITUACAO).FirstOrDefault();
            if (situacao != (short)SituacoesNFCe.Autorizada)
                return new ExecutionResponse();

            return new ExecutionResponse(false, $"A nota fiscal série {nota.SERIE} nº {nota.NUMERO} deste pedido está AUTORIZADA na SEFAZ " +
                "e sua situação acabou de ser corrigida no sistema. Emitir uma nova numeração geraria duplicidade fiscal. Se a nota autorizada não serve, cancele-a antes de emitir outra.");
        }

        /// <summary>
        /// Entry point for issuing or resending a note. The order is: station check; SEFAZ
        /// confirmation of the previous note (resend) or of the order's last rejected note (new
        /// emission); content generation; numbering changes around the send on web-path resends;
        /// then SolicitarEnvioAsync.
        /// </summary>
        public async Task<SingleResponse<NotaSalvaViewModel>> EmitirAsync(ParametroServicoComponenteNFe paramSrvCompoTS, ParametroServicoGalroNix paramServico, EnvioParametroNFe paramEnvio, long codNFInfo)
        {
            SingleResponse<NotaSalvaViewModel> resultado;

            // The station is resolved once in Inicializar. Without it no note is issued, because
            // every stored note and every component configuration needs its code.
            if (!this.estacao.Success || this.estacao.Model == null)
            {
                Logger?.WriteResponse(this.estacao);
                resultado = this.estacao.ToSingleResponse<NotaSalvaViewModel>();
                return resultado;
            }

            // The station code is copied into the send parameters so content generation receives
            // the same station stored on the note.
            paramEnvio.CodigoEstacao = this.codigoEstacao;

            // Reenvio mantendo a numeração: confirma na SEFAZ a situação da nota anterior antes de reenviar.
            if (paramEnvio.Reenvio && !paramEnvio.SituacaoConfirmada)
            {
                // Without InfoReenvio the code 0 is passed, and the confirmation returns success
                // at once. SituacaoConfirmada lets a caller that already confirmed skip a second
                // SEFAZ query.
                var respIns = this.ConfirmarSituacaoAntesDoReenvio(paramSrvCompoTS, paramServico, paramEnvio.InfoReenvio?.CodigoNotaFiscal ?? 0, paramEnvio.TipoEmissao);
                if (!respIns.Success)
                {
                    resultado = respIns.ToSingleResponse<NotaSalvaViewModel>();
                    return resultado;
                }
            }

            // Content is built from the NF info record and the send parameters. Its CodigoPedido
            // is what the previous-note check below uses.
            var respGeraConteudo = srvConteudo.GerarConteudoEnvio(codNFInfo, paramEnvio);
            if (!respGeraConteudo.Success)
            {
                resultado = respGeraConteudo.ToSingleResponse<NotaSalvaViewModel>();
                return resultado;
            }

            var conteudo = respGeraConteudo.Model;

            // Nova emissão: confirma na SEFAZ a situação da nota anterior do pedido antes de emitir.
            if (!paramEnvio.Reenvio)
            {
                // Runs after content generation because the order code comes from the generated
                // content, not from the parameters.
                var respIns = this.ValidarNotaAnteriorNaSefaz(paramSrvCompoTS, paramServico, conteudo.CodigoPedido.ToInt32());
                if (!respIns.Success)
                {
                    resultado = respIns.ToSingleResponse<NotaSalvaViewModel>();
                    return resultado;
                }
            }

            // On web-path resends, ConfigurarNumeracaoAutomaticaAsync is called with false before
            // the send and with true after it, so the send runs between the two calls. The second
            // call runs whatever the send returned, and its failure replaces the send result.
            if (paramEnvio.Reenvio && !emiteNFViaComponente)
            {
                ExecutionResponse respConfigNumAuto = await this.ConfigurarNumeracaoAutomaticaAsync(paramServico, paramEnvio, false);
                if (!respConfigNumAuto.Success)
                {
                    Logger?.WriteResponse(respConfigNumAuto);
                    resultado = respConfigNumAuto.ToSingleResponse<NotaSalvaViewModel>();
                    return resultado;
                }
            }

            resultado = await SolicitarEnvioAsync(paramSrvCompoTS, paramServico, paramEnvio, conteudo);

            if (paramEnvio.Reenvio && !emiteNFViaComponente)
            {
                ExecutionResponse respConfigNumAuto = await this.ConfigurarNumeracaoAutomaticaAsync(paramServico, paramEnvio, true);
                if (!respConfigNumAuto.Success)
                {
                    Logger?.WriteResponse(respConfigNumAuto);
                    resultado = respConfigNumAuto.ToSingleResponse<NotaSalvaViewModel>();
                    return resultado;
                }
            }

            return resultado;
        }

        /// <summary>
        /// Queries notes through ServicoTSNFe with filters and a list of requested fields, then
        /// parses the pipe-separated reply into RetornoConsultaNF. A missing licence parameter
        /// throws before the try block, so callers have to catch it; ConsultarSolicitacaoAsync
        /// does.
        /// </summary>
        public async Task<SingleResponse<RetornoConsultaNF>> ConsultarAsync(ParametroServicoGalroNix paramServico, ConsultaParametroNFe parametro)
        {
            SingleResponse<RetornoConsultaNF> response = null;

            if (paramServico == null)
                throw new Exception("Não foi possível obter as configurações fiscais da licença");

            var ambienteNfeTS = FactoryNFe.Selecionar(paramServico.TipoAmbiente);
            ambienteNfeTS.Autorizacao = paramServico.ObterAutorizacao();

            var paramDadosConsultaNfe = new DadosConsultaNFe()
            {
                Grupo = paramServico.Grupo,
                Cnpj = paramServico.Cnpj,
                Filtro = parametro.Filtros,
                Campos = parametro.Campos,
                Ordem = "",
                Origem = 1 // 0:SATCFe ; 1: NFe-NFC-e
            };

            var servicoNFe = new ServicoTSNFe(Logger);

            try
            {
                var respStrResultado = await servicoNFe.ConsultarAsync(ambienteNfeTS, paramDadosConsultaNfe);
                if (!respStrResultado.Success)
                {
                    throw new ResponseException(respStrResultado);
                }

                // The requested fields are passed to the parser in the same order, so each
                // pipe-separated column maps to its field. A parse failure also logs the raw
                // reply.
                response = new RetornoConsultaNFParser(Logger, ModelosDocumentoFiscal.NFe).Parse(respStrResultado.Model, paramDadosConsultaNfe.Campos.ToArray(), "|");
                if (!response.Success)
                {
                    Logger?.WriteInfo(respStrResultado.Model);
                }
            }
            catch (ResponseException ex)
            {
                Logger?.WriteError(ex.Message);
                response = new SingleResponse<RetornoConsultaNF>(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, "General");
                response = new SingleResponse<RetornoConsultaNF>(false, ex.GetInnerMostExceptionMessage());
            }

            // Every outcome, success or failure, is written to the log before returning.
            Logger?.WriteResponse(response);
            return response;
        }

        /// <summary>
        /// Prints a stored note by its access key. The web path asks ServicoTSNFe for a
        /// memory-stream result. The component path prints directly on the printer set in the
        /// station's configuration.
        /// </summary>
        public async Task<SingleResponse<RetornoImpressaoNFe>> ImprimirAsync(ParametroServicoComponenteNFe paramCompoTS, ParametroServicoGalroNix paramServico, ImpressaoParametroNFe parametro)
        {
            SingleResponse<RetornoImpressaoNFe> response = null;

            // Find looks the note up by primary key. A missing note returns a failure before
            // either path runs.
            var nfe = this.Db.NFE.Find(parametro.CodigoNFe);
            if (nfe == null)
            {
                response = new SingleResponse<RetornoImpressaoNFe>(false, $"Nota Fiscal {parametro.CodigoNFe} não localizada!");
            }

            if (response != null)
                return response;

            var paramDadosConsultaNfe = new DadosImpressaoNFe()
            {
                ChaveNota = nfe.CHAVEACESSO,
                Url = TiposRetornoImpressao.MemoryStream
            };

            if (!emiteNFViaComponente)
            {

                // On this path a missing licence parameter throws instead of returning a failed
                // response.
                if (paramServico == null)
                    throw new Exception("Não foi possível obter as configurações fiscais da licença");

                var ambienteNfeTS = FactoryNFe.Selecionar(paramServico.TipoAmbiente);
                ambienteNfeTS.Autorizacao = paramServico.ObterAutorizacao();

                paramDadosConsultaNfe.Grupo = paramServico.Grupo;
                paramDadosConsultaNfe.Cnpj = paramServico.Cnpj;

                var servicoNFe = new ServicoTSNFe(Logger);
                var respStrResultado = await servicoNFe.ImprimirAsync(ambienteNfeTS, paramDadosConsultaNfe);

                // Success and text come from the returned RetornoImpressaoNFe itself. On failure
                // the original message is appended in parentheses.
                if (respStrResultado.Sucesso)
                {
                    response = new SingleResponse<RetornoImpressaoNFe>() { Model = respStrResultado };
                }
                else
                {
                    response = new SingleResponse<RetornoImpressaoNFe>(false, respStrResultado.Mensagem + " (" + respStrResultado.MensagemOriginal + ")");
                }

            }
            else
            {
                var componenteNFe = new ComponenteNFe(paramCompoTS, Logger);
                //Trazendo as informações do CONFIGEST (Estacao)
                var vetConfigTS = parametrosComponenteTS.RetornaDadosConfig(codigoEstacao);
                //Caso seja app web, o diretório precisa ser tratado
                if (nfe != null && !string.IsNullOrEmpty(nfe.CAMINHOXML))
                {
                    // A stored XML path is converted for web or local builds and replaces
                    // DiretorioXmlDestinatarioNFe in the station configuration before
                    // initialisation, so the component reads the note's XML from the converted
                    // location. A failed conversion stops printing.
                    var appserverDir = parametro.TipoBuild == Common.TipoBuildEnum.AppWeb ? TiposCaminhoServidor.Web : TiposCaminhoServidor.Local;

                    var nfService = new NFService(this.Logger, this.DbSettings);
                    var respPath = nfService.ConverterCaminhoXml(nfe.CAMINHOXML, appserverDir, TiposOperacaoXml.Consulta);

                    if (respPath.Success)
                    {
                        vetConfigTS["DiretorioXmlDestinatarioNFe"] = respPath.Model;
                    }
                    else
                    {
                        response = new SingleResponse<RetornoImpressaoNFe>(false, "Não foi possível realizar a solicitação de impressão. Info: " + respPath.ErrorMessage);
                        return response;
                    }
                }

                // A null or failed initialisation ends printing with a failed response.
                var respInicializacao = componenteNFe.Inicializar(vetConfigTS);
                if (respInicializacao == null || !respInicializacao.Success)
                {
                    response = new SingleResponse<RetornoImpressaoNFe>(false, "Não foi possível realizar a solicitação de impressão. Info: " + respInicializacao.Message);
                    return response;
                }

                // The printer name comes from the station's NF configuration service.
                var impressora = new ServiceFactory(this.Logger, this.DbSettings).CriarNFConfigService().SelecionarConfigEstacao(codigoEstacao).Model.ImpressoraNFe;


                var respStrResultado = componenteNFe.ImprimirNFe("", paramDadosConsultaNfe.ChaveNota, impressora, false);

                // Success mirrors Sucesso, and the message joins Mensagem with InfoDados. Model
                // stays empty on this path.
                response = new SingleResponse<RetornoImpressaoNFe>(respStrResultado.Sucesso, respStrResultado.Mensagem + " (" + respStrResultado.InfoDados + ")");
            }

            return response;
        }

        /// <summary>
        /// Saves the situation derived from a resolution reply only when it differs from the stored
        /// one. An unchanged situation is reported as a failure with an explanatory message.
        /// </summary>
        private IExecutionResponse ArmazenarDadosResolucaoNota(ResolucaoParametroNFe param, RetornoResolucaoNFe retorno)
        {
            IExecutionResponse response = null;
            var nota = this.Db.NFE.Where(r => r.CODIGO == param.CodigoNFe).FirstOrDefault();

            var situacao = CupomFiscalHelper.VerificarAutorizacao(retorno.CodigoStatus.ToInt16(), retorno.Mensagem, ModelosDocumentoFiscal.NFe);

            if ((int)situacao != nota.CODIGOSITUACAO)
            {
                nota.CODIGOSITUACAO = (short)situacao;
                response = this.SalvarNota(nota, false).ToExecutionResponse();
                // SalvarNota normally returns its own message; this default text applies only when
                // that message is empty.
                if (response.Success && string.IsNullOrEmpty(response.Message))
                    response.Message = "Nota fiscal atualizada com sucesso!";
            }
            else
            {
                response = new ExecutionResponse(false, "A Nota Fiscal não possui atualização em sua situação!");
            }

            return response;
        }

        /// <summary>
        /// Web-path resolution. It calls ServicoTSNFe for the note's key and stores any situation
        /// change. Missing licence parameters throw before any request is registered.
        /// </summary>
        private async Task<IExecutionResponse> SolicitarResolucaoAsync(ParametroServicoGalroNix paramServico, ResolucaoParametroNFe paramResolucao, string chaveAcesso)
        {

            if (paramServico == null)
                throw new Exception("Não foi possível obter as configurações fiscais da licença");

            IExecutionResponse response;
            var ambienteTS = FactoryNFe.Selecionar(paramServico.TipoAmbiente);
            ambienteTS.Autorizacao = paramServico.ObterAutorizacao();

            var paramRes = new DadosResolucaoNFe()
            {
                Grupo = paramServico.Grupo,
                Cnpj = paramServico.Cnpj,
                ChaveNota = chaveAcesso
            };

            var servicoNFe = new ServicoTSNFe(Logger);
            // The request is registered before the call. A registration failure does not stop the
            // call; it is only logged at the end.
            var solicitregistro = srvSolicitacao.AdicionarNFe(paramResolucao.CodigoNFe, AcoesNF.Resolver);

            var retornoResolucao = await servicoNFe.ResolverAsync(ambienteTS, paramRes);

            if (!retornoResolucao.Sucesso)
            {
                response = new ExecutionResponse(false, retornoResolucao.Mensagem + " (" + retornoResolucao.MensagemOriginal + ")");
            }
            else
            {
                response = this.ArmazenarDadosResolucaoNota(paramResolucao, retornoResolucao);
            }

            // The request record receives the raw reply whether resolution succeeded or not.
            if (solicitregistro.Success)
            {
                IExecutionResponse respinfo = srvSolicitacao.AtualizarRetorno(solicitregistro.Model, retornoResolucao);
                if (!respinfo.Success) Logger?.WriteResponse(respinfo);
            }
            else { Logger?.WriteResponse(solicitregistro); }

            return response;
        }

        /// <summary>
        /// Validates the note and the request interval, then refreshes its situation through the
        /// web service or through the component.
        /// </summary>
        public async Task<ValidationResponse<bool>> ResolverAsync(ParametroServicoComponenteNFe paramNFeTS, ParametroServicoGalroNix paramServico, ResolucaoParametroNFe paramResolucao)
        {
            List<ValidationResult> lista = new List<System.ComponentModel.DataAnnotations.ValidationResult>();

            var nota = await this.Db.NFE.FindAsync(paramResolucao.CodigoNFe);
            if (nota == null)
            {
                lista.Add(new ValidationResult("Código de Nota Fiscal não localizado."));
            }

            // Notes with an NF info record are checked by VerificarIntervalo for the Resolver
            // action. A failure adds its message to the validation list.
            if (nota?.CODNFINFO != null)
            {
                var respVerifIntervalo = srvSolicitacao.VerificarIntervalo(nota.CODNFINFO.Value, AcoesNF.Resolver);
                if (!respVerifIntervalo.Success)
                    lista.Add(new ValidationResult(respVerifIntervalo.ErrorMessage));
            }

            // All problems are collected first, so the caller sees every reason in one response.
            if (lista.Count > 0)
                return new ValidationResponse<bool>(false, $"A Nota Fiscal {paramResolucao.CodigoNFe} não pode ser resolvida!") { Validations = lista };

            IExecutionResponse respResolucao = null;

            // Both branches return an execution response, which is converted to a validation
            // response for the caller.
            if (!emiteNFViaComponente)
                respResolucao = await SolicitarResolucaoAsync(paramServico, paramResolucao, nota.CHAVEACESSO);
            else
                respResolucao = this.AtualizarSituacaoNotaViaComponenteAsync(paramNFeTS, paramServico, nota);

            return respResolucao.ToValidationResponse();
        }

        private IExecutionResponse ArmazenarDadosCancelamentoNota(CancelamentoParametroNFe param, RetornoCancelamentoNFe retorno)
        {
            IExecutionResponse response = null;
            var nota = this.Db.NFE.Where(r => r.CODIGO == param.CodigoNFe).FirstOrDefault();

            var situacao = CupomFiscalHelper.VerificarAutorizacao(retorno.CodigoStatus.ToInt16(), retorno.Mensagem, ModelosDocumentoFiscal.NFe);

            // Either the derived SituacoesNFCe.Cancelada or a value equal to
            // RetornosStatusSefaz.Cancelada counts as cancelled. Any other value is reported with
            // the SEFAZ status and reason, and nothing is saved.
            if (situacao == SituacoesNFCe.Cancelada || (int)situacao == (int)RetornosStatusSefaz.Cancelada)
            {

                // The component path always stores SituacoesNFCe.Cancelada. The web path stores
                // the derived situation, which can be the RetornosStatusSefaz value accepted
                // above.
                nota.CODIGOSITUACAO = (short)(emiteNFViaComponente ? SituacoesNFCe.Cancelada : situacao);
                nota.JUSTIFICATIVACANCELAMENTO = param.Justificativa;
                // Setting PROTOCOLOCANCELAMENTO makes SalvarNota describe the note as cancelled
                // and makes CancelarAsync refuse any later cancellation request.
                nota.PROTOCOLOCANCELAMENTO = retorno.ProtocoloAutorizacao;
                response = this.SalvarNota(nota, false).ToExecutionResponse();
                if (response.Success && string.IsNullOrEmpty(response.Message))
                    response.Message = "Solicitação de cancelamento da Nota fiscal registrado com sucesso!";
            }
            else
            {
                response = new ExecutionResponse(false, $"A Nota Fiscal não está cancelada! Retorno Sefaz: {retorno.CodigoStatus}-{retorno.Mensagem}");
            }

            return response;
        }

        /// <summary>
        /// Cancels a note through the web service or the component, stores the cancellation and, on
        /// the component path, saves the cancelled XML. Exceptions are not caught here or in
        /// CancelarAsync, so they reach the caller.
        /// </summary>
        private async Task<IExecutionResponse> SolicitarCancelamentoAsync(ParametroServicoComponenteNFe paramCompoTS, ParametroServicoGalroNix paramServico, CancelamentoParametroNFe paramCancelamento, string chaveAcesso, string numeroProt, int? codPedido)
        {
            IExecutionResponse response;
            var paramCan = new DadosCancelamentoNFe()
            {
                ChaveNota = chaveAcesso,
                Justificativa = paramCancelamento.Justificativa
            };

            var servicoNFe = new ServicoTSNFe(Logger);
            // The request is registered before either path runs. Its result is checked only at the
            // end, where a failure is just logged.
            var solicitregistro = srvSolicitacao.AdicionarNFe(paramCancelamento.CodigoNFe, AcoesNF.Cancelar);

            RetornoCancelamentoNFe retornoCancelamento;

            if (!emiteNFViaComponente)
            {
                if (paramServico == null)
                    throw new Exception("Não foi possível obter as configurações fiscais da licença");

                var ambienteTS = FactoryNFe.Selecionar(paramServico.TipoAmbiente);
                ambienteTS.Autorizacao = paramServico.ObterAutorizacao();

                paramCan.Grupo = paramServico.Grupo;
                paramCan.Cnpj = paramServico.Cnpj;

                retornoCancelamento = await servicoNFe.CancelarAsync(ambienteTS, paramCan);
            }
            else
            {
                // The time zone comes from both configuration rows and the current time. Its
                // origin, and any discarded manual value, are logged so the offset used can be
                // traced.
                var fuso = FusoHorarioFiscal.Obter(config, configNfce, DateTime.Now);

                

                // The component receives the issuer CNPJ without mask, the stored authorization
                // protocol and the trimmed justification.
                var paramCancelar = new MelvoLix.CancelamentoParam
                {
                    Cnpj = config.CNPJ.RetornarCnpjCpfSemMascara(),
                    Chave = chaveAcesso,
                    Protocolo = numeroProt,
                    Justificativa = paramCancelamento.Justificativa.Trim(),
                    FusoHorario = fuso.Fuso
                };
                Logger?.WriteInfo($"Cancelamento da NFe {chaveAcesso} com o fuso horário {fuso.Fuso} (origem: {fuso.Origem})");

                if (fuso.ManualDescartado)
                {
                    Logger?.WriteInfo($"Fuso horário configurado manualmente ('{fuso.ValorManualDescartado}') ignorado por não estar no formato +HH:mm ou -HH:mm");
                }

                // The component parameters are checked only after the time-zone work; without them
                // the method throws.
                if (paramCompoTS == null) 
                    throw new Exception("O Componente Fiscal NFe da GalroNix não está instalado! Faça a instalação antes de prosseguir.");

                var xmldocRetorno = new System.Xml.XmlDocument();

                var componenteNFe = new ComponenteNFe(paramCompoTS, Logger);
                var vetConfigTS = parametrosComponenteTS.RetornaDadosConfig(codigoEstacao);
                componenteNFe.Inicializar(vetConfigTS).ThrowWhenFalse();

                var respCancelar = componenteNFe.CancelarNFe(paramCancelar);

                xmldocRetorno = componenteNFe.xDoc;

                // A null or failed component result throws before any parsing.
                if (respCancelar == null || !respCancelar.Success)
                    throw new ResponseException(respCancelar);

                

                //Lendo retorno resultante da chamada ao componente.
                var respnfe = System.Xml.Linq.XDocument.Parse(respCancelar.Model);

                // Sucesso is always true here. Whether SEFAZ accepted the cancellation is decided
                // later, from cStat and xMotivo, in ArmazenarDadosCancelamentoNota.
                retornoCancelamento = new RetornoCancelamentoNFe
                {
                    Sucesso = true,
                    MensagemOriginal = respCancelar.Model
                };

                var ProtocoloMercosul = new long?(0);

                //Obtendo status e informações após a operação de cancelamento!
                foreach (var xe in respnfe.Descendants())
                {

                    // Every descendant is scanned. For each name the last matching element in
                    // document order wins.
                    if (xe.Name.LocalName == "nProt")
                    {
                        retornoCancelamento.ProtocoloAutorizacao = xe.Value.ToInt64(); //cancelamento de NFe autorizada
                        ProtocoloMercosul = xe.Value.ToInt64();
                    }

                    if (xe.Name.LocalName == "cStat")
                        retornoCancelamento.CodigoStatus = xe.Value.ToInt16();

                    if (xe.Name.LocalName == "xMotivo")
                        retornoCancelamento.Mensagem = xe.Value;

                    if (xe.Name.LocalName == "xEvento")
                        retornoCancelamento.Evento = xe.Value;

                    if (xe.Name.LocalName == "chNFe")
                        retornoCancelamento.ChaveAcesso = xe.Value;
                }

                
                // ProtocoloMercosul holds the last nProt read, or 0 when none was found, and that
                // value is stored as the cancellation protocol.
                retornoCancelamento.ProtocoloAutorizacao = ProtocoloMercosul;
                
            }

            // Only the web path can arrive here with Sucesso false; such a reply is reported with
            // status, reason and the original message, and nothing is saved.
            if (!retornoCancelamento.Sucesso)
            {
                response = new ExecutionResponse(false, $"{retornoCancelamento.CodigoStatus}-{retornoCancelamento.Mensagem} ({retornoCancelamento.MensagemOriginal})");
            }
            else
            {
                response = this.ArmazenarDadosCancelamentoNota(paramCancelamento, retornoCancelamento);

                // After a component cancellation the cancelled XML is saved under the key read
                // from chNFe. A save failure is only logged.
                if (emiteNFViaComponente)
                {
                    var factory = new ServiceFactory(this.Logger, this.DbSettings);

                    //Buscar DiretorioXmlDestinatarioNFe pelo CODIGOESTACAO
                    string pastaxml = factory.CriarNFConfigService()
                        .SelecionarConfigEstacao(codigoEstacao).Model.DiretorioXmlDestinatarioNFe?.ToString();


                    var parxml = new NFXml
                    {
                        CodigoEstacao = this.codigoEstacao,
                        ModeloDocumentoFiscal = ModelosDocFiscal.NFe.ToInt16(),
                        SituacaoNF = SituacoesNFCe.Cancelada.ToInt16(),
                        CodigoPedido = codPedido.ToInt32()
                    };

                    var par = new ParamSalvarXmlNF
                    {
                        EmiteViaComponente = emiteNFViaComponente,
                        ChaveAcesso = retornoCancelamento.ChaveAcesso,
                        PastaXml = pastaxml,
                        TipoXml = TiposExtensaoXmlNF.CanceladaNF,
                        NFXml = parxml
                    };

                    var serviceNF = new NFService(this.Logger, this.DbSettings);
                    var rsalvarxml = serviceNF.SalvarXmlNF(par);
                    if (!rsalvarxml.Success)
                        Logger?.WriteResponse(rsalvarxml);
                }
            }

            // The request record receives the cancellation reply whatever the storage outcome.
            if (solicitregistro.Success)
            {
                IExecutionResponse respinfo = srvSolicitacao.AtualizarRetorno(solicitregistro.Model, retornoCancelamento);
                if (!respinfo.Success) Logger?.WriteResponse(respinfo);
            }
            else { Logger?.WriteResponse(solicitregistro); }

            return response;
        }

        public async Task<ValidationResponse<bool>> CancelarAsync(ParametroServicoComponenteNFe paramCompoTS, ParametroServicoGalroNix paramServico, CancelamentoParametroNFe paramCancelamento)
        {
            List<System.ComponentModel.DataAnnotations.ValidationResult> lista = new List<ValidationResult>();

            var nota = await this.Db.NFE.FindAsync(paramCancelamento.CodigoNFe);
            if (nota == null)
            {
                lista.Add(new ValidationResult("Código da Nota Fiscal não localizado."));
            }
            else if (nota.PROTOCOLOCANCELAMENTO != null)
            {
                // An existing cancellation protocol blocks a repeat request before anything is
                // sent.
                lista.Add(new ValidationResult($"A Nota Fiscal já está cancelada (protocolo: {nota.PROTOCOLOCANCELAMENTO})."));
            }

            if (lista.Count > 0)
                return new ValidationResponse<bool>(false, $"A Nota Fiscal {paramCancelamento.CodigoNFe} não pode ser cancelada!") { Validations = lista };

            // The stored key and authorization protocol identify the note to cancel. The order
            // code is used only for the saved XML.
            var respAtualizacao = await this.SolicitarCancelamentoAsync(paramCompoTS, paramServico, paramCancelamento, nota.CHAVEACESSO, nota.NUMEROPROTOCOLO, nota.CODIGOPEDIDO);

            return respAtualizacao.ToValidationResponse();
        }

        /// <summary>
        /// Any failure, including a missing row reported through RuleValidationException, comes
        /// back through the exception constructor of SingleResponse rather than being thrown.
        /// </summary>
        public async Task<SingleResponse<NFE>> SelecionarNotaAsync(long codNFe)
        {
            SingleResponse<NFE> response;

            try
            {
                var item = await this.Db.NFE.Where(r => r.CODIGO == codNFe).FirstOrDefaultAsync();

                if (item == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codNFe));

                response = new SingleResponse<NFE>(item);
            }
            catch (Exception ex)
            {
                response = new SingleResponse<NFE>(ex);
            }

            return response;
        }

        /// <summary>
        /// Gathers what a resend needs: code, random numeric code, series, number, order and, when
        /// present, the NF info DTO.
        /// </summary>
        public async Task<SingleResponse<NFeReenvioDto>> SelecionarNotaReenvioAsync(long codNFe)
        {
            SingleResponse<NFeReenvioDto> response;

            try
            {
                var item = await this.Db.NFE.Where(r => r.CODIGO == codNFe).FirstOrDefaultAsync();

                if (item == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codNFe));

                // CODIGONUMERICOALEATORIO.Value throws when the column is null; the catch turns
                // that into a failed response.
                var reenvioDto = new NFeReenvioDto()
                {
                    Codigo = item.CODIGO,
                    CodNF = item.CODIGONUMERICOALEATORIO.Value,
                    Serie = item.SERIE,
                    NumNF = item.NUMERO,
                    CodPedido = item.CODIGOPEDIDO
                };

                // An NF info lookup failure aborts the whole selection instead of returning a
                // partial DTO.
                if (item.CODNFINFO != null)
                {
                    var respInfo = this.srvInfo.SelecionarDto(item.CODNFINFO.Value);
                    if (!respInfo.Success)
                        throw new ResponseException(respInfo);

                    reenvioDto.NFInfo = respInfo.Model;
                }

                response = new SingleResponse<NFeReenvioDto>(reenvioDto);
            }
            catch (Exception ex)
            {
                response = new SingleResponse<NFeReenvioDto>(ex);
            }

            return response;
        }

        public async Task<ListResponse<NFeEmitidaDto>> PesquisarNotasEmitidasAsync(ParametroPesquisaNFeEmitida parametro)
        {
            // The bounds are widened to the first and last minute of the given days, so a one-day
            // search covers that whole day.
            var dhinicio = parametro.DataInicio.RetornarPrimeiroMinutoDoDia();
            var dhtermino = parametro.DataTermino.RetornarUltimoMinutoDoDia();
            ListResponse<NFeEmitidaDto> response;

            // Situation and document type are included because their names go into each DTO.
            // AsNoTracking keeps these read-only rows out of the shared context.
            var query = this.Db.NFE.Include(r => r.SITUACAONFCE).Include(r => r.TIPODOCUMENTODESTINATARIO).AsNoTracking().AsQueryable();

            // Filters on the note's emission time, or for any other filter choice on the opening
            // time of its order; notes without an order never match the second filter.
            if (parametro.FiltroData == FiltrosDataNFEmitida.EmissaoNota)
            {
                query = query.Where(r => r.DATAHORAEMISSAO >= dhinicio && r.DATAHORAEMISSAO <= dhtermino);
            }
            else
            {
                query = query.Where(r => r.PEDIDOS.DATAABERTURA >= dhinicio && r.PEDIDOS.DATAABERTURA <= dhtermino);
            }

            if (!string.IsNullOrEmpty(parametro.NroDocumento))
            {
                query = query.Where(r => r.NUMERODOCUMENTODESTINATARIO == parametro.NroDocumento);
            }

            query = query.OrderByDescending(r => r.DATAHORAEMISSAO);

            try
            {
                var lista = new List<NFeEmitidaDto>();

                // The query runs here, inside the try, so database errors become a failed list
                // response.
                foreach (var item in await query.ToListAsync())
                {
                    NFeEmitidaDto dto = new NFeEmitidaDto()
                    {
                        Codigo = item.CODIGO,
                        CodigoNFInfo = item.CODNFINFO,
                        CodigoPedido = item.CODIGOPEDIDO,
                        DataHoraEmissao = item.DATAHORAEMISSAO,
                        CodNF = item.CODIGONUMERICOALEATORIO,
                        Serie = item.SERIE,
                        Numero = item.NUMERO,
                        SituacaoDescricao = item.SITUACAONFCE.DESCRICAO,
                        TipoDocumentoDestinatarioNome = item.TIPODOCUMENTODESTINATARIO.NOME,
                        NumeroDocumentoDestinatario = item.NUMERODOCUMENTODESTINATARIO,
                        JustificativaCancelamento = item.JUSTIFICATIVACANCELAMENTO,
                        Valor = item.VALOR,
                        XmlCopiado = item.ARQUIVOCOPIADO,
                        CaminhoXml = item.CAMINHOXML,
                        ChaveAcesso = item.CHAVEACESSO
                    };

                    // Type id and name come from the NF info record. Order notes without one are
                    // labelled with the Venda description and no type id.
                    if (item.NFINFO != null)
                    {
                        dto.CodNFTipo = item.NFINFO.CODNFTIPO;
                        dto.NFTipoNome = item.NFINFO.NFTIPO.NOME;
                    }
                    else if (item.CODIGOPEDIDO != null)
                    {
                        dto.NFTipoNome = EnumHelper.GetDescription<NFTipos>(NFTipos.Venda);
                    }

                    lista.Add(dto);
                }

                response = new ListResponse<NFeEmitidaDto>(lista);
            }
            catch (Exception ex)
            {
                response = new ListResponse<NFeEmitidaDto>(ex);
            }

            return response;
        }

        public async Task<List<NFeEmitirDto>> PesquisarNotasEmitir(int? codigoPedido, int countNFe, PesquisaNotasEmitirParam param)
        {
            List<NFeEmitirDto> lista = new List<NFeEmitirDto>();

            // Starts from orders still pending fiscal emission since configNfce.DATAINICIALUSO,
            // including the collaborator contact for its name.
            var query = this.Db.PEDIDOS.ListarPendentesEmissaoFiscal(configNfce.DATAINICIALUSO).Include(r => r.CONTATOSCOLABORADOR).AsNoTracking();

            if (codigoPedido != null)
                query = query.Where(r => r.CODIGO == codigoPedido);

            if (param.Periodo.Inicio != null)
                query = query.Where(r => r.DATAABERTURA >= param.Periodo.Inicio.Value);

            if (param.Periodo.Termino != null)
                query = query.Where(r => r.DATAABERTURA <= param.Periodo.Termino.Value);

            query = query.OrderByDescending(r => r.CODIGO);

            // Without a specific order, only the countNFe orders with the highest codes are
            // returned. A single requested order is never limited.
            if (codigoPedido == null)
                query = query.Take(countNFe);

            foreach (var item in await query.ToListAsync())
            {
                var dto = new NFeEmitirDto()
                {
                    CodigoPedido = item.CODIGO,
                    DataFechamento = item.DATAFECHAMENTO,
                    Numero = item.NUMERO,
                    TotalItens = item.VALORTOTALITENS,
                    TotalServico = item.TOTALSERVICO,
                    ValorEntrega = item.VALORENTREGA,
                    TotalDesconto = item.TOTALDESCONTO,
                    TotalDescontoIcmsDeson = item.TOTALDESCONTOICMSDESON,
                    ValorTroco = item.VALORTROCO,
                    NomeColaborador = item.CONTATOSCOLABORADOR?.NOME,
                    Tipo = item.Tipo,
                    Total = item.ValorFinal,
                    Status = item.Status
                };

                lista.Add(dto);
            }

            return lista;
        }

        public int PesquisarQtdeNotasEmitir()
        {
            // Uses the same pending-orders query as PesquisarNotasEmitir, without period filters
            // or limit.
            return this.Db.PEDIDOS.ListarPendentesEmissaoFiscal(configNfce.DATAINICIALUSO).Count();
        }

        /// <summary>
        /// Deletes a local note record that is not authorized. Linked requests are unlinked with a
        /// history entry, the order's NOTAEMITIDA is cleared when no other note remains, and the
        /// deletion is written to the general log.
        /// </summary>
        public IExecutionResponse ExcluirRegistroNota(long codigoNota, ExcluirRegistroNotaParam param)
        {
            //Busca dados da nota
            IExecutionResponse respExecucao = null;
            string mensagem = null;
            int codigoPedido = 0;

            try
            {
                var nfe = this.Db.NFE.Where(r => r.CODIGO == codigoNota).FirstOrDefault();

                if (nfe == null)
                {
                    respExecucao = new ExecutionResponse(false, $"Nota NF-e {codigoNota} não encontrada!");
                    return respExecucao;
                }

                // Authorized notes cannot be removed. Every other situation, including rejected
                // and cancelled, can.
                if (nfe.CODIGOSITUACAO == (short)SituacoesNFCe.Autorizada)
                {
                    respExecucao = new ExecutionResponse(false, $"Nota NF-e {codigoNota} está com Situação AUTORIZADA e não pode ser excluída!");
                    return respExecucao;
                }


                // One history text is reused for every linked request and for the general order
                // log.
                var msghist = $"Exclusão NF-e {nfe.NUMERO} Série {nfe.SERIE} Situacao {nfe.CODIGOSITUACAO} por {param.Usuario}. Just: '{param.Justificativa}'.";

                codigoPedido = nfe.CODIGOPEDIDO ?? 0;

                // Desvincula as solicitações que referenciam a nota antes de excluí-la.
                var soList = this.Db.SOLICNFINFO.Where(r => r.CODNFE == nfe.CODIGO).ToList();
                // Requests pointing at the note are unlinked and given the history text before the
                // note is deleted.
                foreach (var soItem in soList)
                {
                    soItem.CODNFE = null;
                    this.Db.Entry(soItem).State = System.Data.Entity.EntityState.Modified;
                    this.srvSolicitacao.AdicionarHistorico(soItem.CODIGO, msghist);
                }


                //verifica se é a ultima para excluir a referencia do pedido
                if (nfe.CODIGOPEDIDO != null && this.Db.NFE.Where(r => r.CODIGOPEDIDO == nfe.CODIGOPEDIDO && r.CODIGO != nfe.CODIGO).Count() == 0)
                {
                    // NOTAEMITIDA is cleared only when this is the order's last remaining note.
                    var pedido = this.Db.PEDIDOS.Where(r => r.CODIGO == nfe.CODIGOPEDIDO).FirstOrDefault();
                    pedido.NOTAEMITIDA = null;
                    this.Db.Entry(pedido).State = System.Data.Entity.EntityState.Modified;
                }

                mensagem = $"Nota fiscal - NF-e {nfe.NUMERO} Série {nfe.SERIE} excluída com sucesso!";
                // A single SaveChanges commits the deletion together with the request and order
                // changes tracked on this context.
                this.Db.Entry(nfe).State = System.Data.Entity.EntityState.Deleted;
                this.Db.SaveChanges();


                // The log entry is written after the delete is committed. A log failure is
                // returned as the result even though the note is already gone.
                var logGlobal = srvLogGeral.Salvar("Pedido", codigoPedido, msghist, null);
                if (!logGlobal.Success)
                {
                    respExecucao = logGlobal;
                    return respExecucao;
                }
                respExecucao = new ExecutionResponse() { Message = mensagem };
            }
            catch (Exception ex)
            {
                respExecucao = new ExecutionResponse(false, "Erro ao excluir a NF-e: " + ex.GetInnerMostExceptionMessage());
            }

            Logger?.WriteResponse(respExecucao);
            return respExecucao;
        }

        /// <summary>
        /// Voids a number range through the component. It checks the SEFAZ status, saves the voided
        /// XML under a computed key, and returns the protocol as Model. Without the component path
        /// it always fails.
        /// </summary>
        public SingleResponse<string> InutilizarNotas(ParametroServicoComponenteNFe paramSrvCompoTS, ParametrosInutilizacaoNF paramInut)
        {
            var resultado = new SingleResponse<string>();

            try
            {
               
                if (emiteNFViaComponente)
                {
                    var xmldocRetorno = new System.Xml.XmlDocument();

                    var componenteNFe = new ComponenteNFe(paramSrvCompoTS, Logger);
                    var vetConfigTS = parametrosComponenteTS.RetornaDadosConfig(codigoEstacao);
                    componenteNFe.Inicializar(vetConfigTS).ThrowWhenFalse();

                    var respInutilizarNF = componenteNFe.InutilizarNF(paramInut);
                    xmldocRetorno = componenteNFe.xDoc;

                    if (respInutilizarNF == null || !respInutilizarNF.Success)
                        throw new ResponseException(respInutilizarNF);

                    // Model briefly holds the raw reply XML for logging; it is replaced by the
                    // protocol at the end.
                    resultado.Model = xmldocRetorno.InnerXml.ToString();
                    Logger?.WriteInfo(resultado.Model);

                    // The slots hold nProt, cStat and xMotivo in that order. Each keeps the last
                    // element of that name in document order.
                    string[] retorno = { "", "", "" };

                    var respnfe = System.Xml.Linq.XDocument.Parse(xmldocRetorno.InnerXml.ToString());

                    //Obtendo status e informações após a operação de inutilização!
                    foreach (var xe in respnfe.Descendants())
                    {
                        if (xe.Name.LocalName == "nProt")                        
                            retorno[0] = xe.Value;

                        if (xe.Name.LocalName == "cStat")
                            retorno[1] = xe.Value;

                        if (xe.Name.LocalName == "xMotivo")
                            retorno[2] = xe.Value;
                    }

                    // Only status 102 is accepted; any other code throws with status and reason.
                    // An empty cStat makes Convert.ToInt16 throw a FormatException, which the
                    // general catch returns.
                    if (!Convert.ToInt16(retorno[1]).In(102))
                    {                        
                        throw new ResponseException($"Rejeição: '{retorno[1] + " - " + retorno[2]}'");
                    }
                    
                    // A reason text of 'EXCEPTION', in any letter case, is treated as a failure
                    // and reported with the whole reply XML.
                    if (retorno[2].ToUpper() == "EXCEPTION")                        
                        throw new ResponseException($"Retorno com exceção: '{xmldocRetorno.InnerXml.ToString()}'");



                    //SALVAR XML INUTILIZADA EM PASTA SEGURANDO A CHAVE DE ACESSO
                    var respcalculachaveinut = componenteNFe.CalcularChaveInutilizacaoNF(paramInut);
                    // The void key computed from the same parameters names the saved XML. Without
                    // it no file is saved, but the void is still reported as done.
                    if (respcalculachaveinut != null && respcalculachaveinut.Success && respcalculachaveinut.Model != null)
                    {
                        var factory = new ServiceFactory(this.Logger, this.DbSettings);

                        //Buscar DiretorioXmlDestinatarioNFe pelo CODIGOESTACAO
                        string pastaxml = factory.CriarNFConfigService()
                            .SelecionarConfigEstacao(codigoEstacao).Model.DiretorioXmlDestinatarioNFe?.ToString();


                        var param = new NFXml  
                        {
                            CodigoEstacao = this.codigoEstacao,
                            ModeloDocumentoFiscal = ModelosDocFiscal.NFe.ToInt16(),
                            SituacaoNF = SituacoesNFCe.Inutilizada.ToInt16()
                        };

                        var parInut = new ParamSalvarXmlNF
                        {
                            EmiteViaComponente = emiteNFViaComponente,
                            ChaveAcesso = respcalculachaveinut.Model,
                            PastaXml = pastaxml,
                            TipoXml = TiposExtensaoXmlNF.InutilizadaNF,
                            NFXml = param
                        };

                        var serviceNF = new NFService(this.Logger, this.DbSettings);
                        var rsalvarxml = serviceNF.SalvarXmlNF(parInut);
                        if (!rsalvarxml.Success)
                            Logger?.WriteResponse(rsalvarxml);
                    }                                        
                    
                    // Model is the protocol number. Message joins the component's message and its
                    // Model.
                    resultado = new SingleResponse<string>()
                    {
                        Message = respInutilizarNF.Message + ": " + respInutilizarNF.Model,
                        Model = retorno[0].ToString()
                    };
                }
                else
                {
                    throw new ResponseException("Não foi possível realizar a inutilização das NFes, pois não está usando o componente.");
                }
            }
            catch (ResponseException ex)
            {
                Logger?.WriteError(ex.Message);
                // ResponseException carries its own response, which is converted and returned
                // instead of a new message.
                resultado = ex.Response.ToSingleResponse<string>();
            }
            catch (System.Net.WebException webex)
            {
                Logger?.WriteError(webex, "Web");
                resultado = new SingleResponse<string>(webex, "Não foi possível realizar a inutilização das NFes.: " + webex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, "General");
                resultado = new SingleResponse<string>(ex);
            }

            return resultado;
        }

        private async Task<SingleResponse<RetornoConsultaNF>> ConsultarSolicitacaoAsync(ParametroServicoGalroNix paramServico, SolicitacaoEnvioViewModel solic)
        {
            SingleResponse<RetornoConsultaNF> response = null;

            ConsultaParametroNFe paramConsulta = null;

            // The requested fields come from the comma-separated list in
            // CamposNF.CamposConsultaNFe, in that order.
            paramConsulta = new ConsultaParametroNFe()
            {
                Campos  = CamposNF.CamposConsultaNFe.Split(new string[] { "," }, StringSplitOptions.None).ToList()
            };

            // The request's random numeric code and series are the only filters.
            paramConsulta.Filtros.Add(new KeyValuePair<string, string>("codnf", solic.CodNF.ToString()));
            paramConsulta.Filtros.Add(new KeyValuePair<string, string>("serie", solic.Serie.ToString()));

            try
            {
                // ConsultarAsync throws when the licence parameters are missing; that exception is
                // caught here and returned as a failed response.
                response = await this.ConsultarAsync(paramServico, paramConsulta);                                
            }
            catch (Exception ex)
            {
                response = new SingleResponse<RetornoConsultaNF>(false, "Erro ao consultar solicitação: " + ex.GetInnerMostExceptionMessage());
                Logger?.WriteError(ex, "General");
            }

            // When the model carries the original message it is recorded in the request history,
            // even for a failed query. History errors are only logged.
            if (response.Model != null)
            {
                try
                {
                    if (!string.IsNullOrEmpty(response.Model.MensagemOriginal))
                    {
                        var respAdd = srvSolicitacao.AdicionarHistorico(solic.Codigo, response.Model.MensagemOriginal);
                        if (!respAdd.Success)
                            Logger?.WriteResponse(respAdd);                        
                    }
                    
                }
                catch (Exception ex)
                {
                    Logger?.WriteError(ex, "General");
                }
            }

            return response;
        }

        /// <summary>
        /// Queries SEFAZ for one request's notes, imports notes not found locally and updates the
        /// matching ones, then closes the request when anything changed.
        /// </summary>
        private async Task<SingleResponse<ResultadoProcessamentoNota>> ResolverSolicitacaoAsync(ParametroServicoGalroNix paramServico, SolicitacaoEnvioViewModel solic)
        {
            SingleResponse<ResultadoProcessamentoNota> response = null;

            ResultadoProcessamentoNota procnota = new ResultadoProcessamentoNota();

            IExecutionResponse respValidacao = null;            

            var acao = EnumHelper.GetDescription(AcoesNF.Nenhuma);
            var respConsultaNFSolic = await this.ConsultarSolicitacaoAsync(paramServico, solic);
            if (!respConsultaNFSolic.Success)
            {
                // When the query found no items, the request is closed through Baixar; the query
                // failure is still returned to the caller.
                if (respConsultaNFSolic.Model?.NenhumItemEncontrado == true)
                {
                    var respBaixar = this.srvSolicitacao.Baixar(solic.Codigo, "Nenhum item encontrado");
                    if (!respBaixar.Success)
                        Logger?.WriteResponse(respBaixar);
                }

                response = respConsultaNFSolic.ToSingleResponse<ResultadoProcessamentoNota>();
                return response;
            }

            foreach (var consultaitem in respConsultaNFSolic.Model.Itens)
            {
                // Items without a status code are treated as Rejeitada.
                var situacao = SituacoesNFCe.Rejeitada;

                if (consultaitem.CodStat != null)
                    situacao = CupomFiscalHelper.VerificarAutorizacao(consultaitem.CodStat.ToInt16(), "", ModelosDocumentoFiscal.NFe);

                // Local notes are matched by series and number only.
                var nota = this.Db.NFE.Where(r => r.SERIE == consultaitem.Serie && r.NUMERO == consultaitem.NumNF).FirstOrDefault();
                if (nota == null)
                {
                    // Unknown notes are imported with CNPJ as document type and default values for
                    // missing fields. They are linked to the request's order and NF info and to
                    // this station.
                    nota = new NFE()
                    {
                        CHAVEACESSO = consultaitem.Chave,
                        DATAHORAEMISSAO = consultaitem.DataEmissao.GetValueOrDefault(),
                        CODIGOSITUACAO = (short)situacao,
                        SERIE = (short)consultaitem.Serie.GetValueOrDefault(),
                        NUMERO = consultaitem.NumNF.GetValueOrDefault(),
                        VALOR = consultaitem.ValorTotal.GetValueOrDefault(),
                        CODIGOTIPODOCUMENTO = (short)TiposDocumentoDestinatario.Cnpj,
                        NUMERODOCUMENTODESTINATARIO = consultaitem.DocumentoDestinatario ?? "",
                        CODIGOPEDIDO = solic.CodigoPedido,
                        CODNFINFO = solic.CodNFInfo,
                        CODIGOESTACAO = this.codigoEstacao
                    };

                    var respSalvar = this.SalvarNota(nota, true);

                    if (respSalvar.Success)
                    {
                        procnota.NotasImportadas.Adicionar(solic.CodNF, nota.SERIE, nota.NUMERO);
                    }
                    else
                        Logger?.WriteResponse(respSalvar, "Erro ao salvar nota");
                }
                else
                {

                    // Existing notes get key, emission time, situation and value from the query;
                    // their order and recipient are left unchanged.
                    nota.CHAVEACESSO = consultaitem.Chave;
                    nota.DATAHORAEMISSAO = consultaitem.DataEmissao.GetValueOrDefault();
                    nota.CODIGOSITUACAO = (short)situacao;
                    nota.VALOR = consultaitem.ValorTotal.GetValueOrDefault();

                    var respSalvar = this.SalvarNota(nota, false);

                    if (respSalvar.Success)
                    {
                        procnota.NotasAtualizadas.Adicionar(solic.CodNF, nota.SERIE, nota.NUMERO);
                    }
                    else
                        Logger?.WriteResponse(respSalvar, "Erro ao salvar nota");
                }
            }

            // The request is closed only when at least one note was imported or updated. Otherwise
            // it is not closed here, and a failure is returned.
            if (procnota.NotasImportadas.Itens.Count > 0 || procnota.NotasAtualizadas.Itens.Count > 0)
            {
                var msgHistorico = $"A solicitação {solic.Codigo} importou {procnota.NotasImportadas.Itens.Count} e atualizou {procnota.NotasAtualizadas.Itens.Count} notas.";
                respValidacao = srvSolicitacao.Baixar(solic.Codigo, msgHistorico);

                response = new SingleResponse<ResultadoProcessamentoNota>(procnota)
                {
                    Message = msgHistorico
                };
            }
            else
            {
                var msgHistorico = $"A solicitação {solic.Codigo} não importou ou atualizou notas.";
                response = new SingleResponse<ResultadoProcessamentoNota>(false, msgHistorico);
            }

            return response;
        }

        /// <summary>
        /// Resolves every request returned for the filter and merges the per-request counts into
        /// one summary message.
        /// </summary>
        public async Task<ExecutionResponse> ResolverSolicitacoesAsync(ParametroServicoGalroNix paramServico, IFiltroSolicitacao filtro)
        {
            ExecutionResponse response = null;
            var procnota = new ResultadoProcessamentoNota(); //Armazena o processamento geral das notas

            //Consultar solicitacoes para atualizar
            var result = await srvSolicitacao.PesquisarAsync(filtro, AcoesNF.Nenhuma, true);

            if (!result.Success)
            {
                response = result.ToExecutionResponse();
                return response;
            }

            // Requests are resolved one at a time. Failed ones are skipped, and only successful
            // results are merged.
            foreach (var item in result.Model)
            {
                // Random numeric code, series and order come from the request's NF info record.
                var solic = new SolicitacaoEnvioViewModel()
                {
                    Codigo = item.CODIGO,
                    CodNF = item.NFINFO.B03_CNF,
                    Serie = item.NFINFO.B07_SERIE,
                    CodigoPedido = item.NFINFO.CODPEDIDO,
                    CodNFInfo = item.CODNFINFO
                };

                var respResolverNota = await ResolverSolicitacaoAsync(paramServico, solic);
                if (respResolverNota.Success && respResolverNota.Model != null)
                {
                    procnota.NotasAtualizadas.Incorporar(respResolverNota.Model.NotasAtualizadas);
                    procnota.NotasIgnoradas.Incorporar(respResolverNota.Model.NotasIgnoradas);
                    procnota.NotasImportadas.Incorporar(respResolverNota.Model.NotasImportadas);
                }

            }

            var msg = "";

            // The message starts with the NF info or order code when the filter is one of those
            // two kinds.
            if (filtro is FiltroSolicitacaoNFInfo f )
            {
                msg = $"Solicitação: {f.CodNFInfo}.";
            }
            else if (filtro is FiltroSolicitacaoPedido fp)
            {
                msg = $"Pedido: {fp.CodPedido}.";
            }

            if (msg != "") msg += Environment.NewLine;

            // Overall success means at least one note was imported or updated across all requests.
            if (procnota.NotasImportadas.Itens.Count > 0 || procnota.NotasAtualizadas.Itens.Count > 0)
            {               
                msg += $"Notas - importadas: {procnota.NotasImportadas.Itens.Count}, atualizadas: {procnota.NotasAtualizadas.Itens.Count}.";
                msg += Environment.NewLine;
                msg += "Por favor, atualize o status de emissão das notas.";
                response = new ExecutionResponse(true, msg);
            }
            else
            {                
                msg += "Nenhuma nota foi importada ou atualizada.";
                response = new ExecutionResponse(false, msg);
            }

            return response;
        }

        /// <summary>
        /// Registra no log geral a pendência de uma nota autorizada cujo XML de distribuição não pôde ser obtido.
        /// </summary>
        private IExecutionResponse RegistrarPendenciaXmlDistribuicao(CALVONO.Consumer.Data.Entities.NFE nota, string motivo)
        {
            // The text names series, number, key and order, followed by the reason, so the note
            // lacking its XML can be identified from the log alone.
            var msg = $"NF-e série {nota.SERIE} nº {nota.NUMERO} (chave {nota.CHAVEACESSO}), " +
                $"pedido {nota.CODIGOPEDIDO}: nota autorizada sem XML de distribuição. {motivo}";

            // Saved under the 'NFe' entity with the note's code and also written to the service
            // log.
            var resp = srvLogGeral.Salvar("NFe", nota.CODIGO, msg, null);
            Logger?.WriteResponse(resp);
            return resp;
        }

        /// <summary>
        /// Refreshes a note's situation through the component. It repairs an incomplete access key,
        /// queries SEFAZ, stores the distribution XML when the note is authorized, and saves the
        /// new situation through AtualizarSituacao. Used by ResolverAsync and by both pre-emission
        /// checks; errors come back as failed responses.
        /// </summary>
        public ExecutionResponse AtualizarSituacaoNotaViaComponenteAsync(ParametroServicoComponenteNFe paramSrvCompoTS, ParametroServicoGalroNix paramServico, CALVONO.Consumer.Data.Entities.NFE nota)
        {
            ExecutionResponse response;

            string mensagemPendenciaXml = null;
            try
            {
                SingleResponse<string> respostaatualizacao = null;

                if (paramSrvCompoTS == null)
                    throw new Exception("O Componente Fiscal NFe da GalroNix não está instalado! Faça a instalação antes de prosseguir.");

                var componenteNFe = new ComponenteNFe(paramSrvCompoTS, Logger);

                var vetConfigTS = parametrosComponenteTS.RetornaDadosConfig(codigoEstacao);
                componenteNFe.Inicializar(vetConfigTS).ThrowWhenFalse();

                // A key that is not 44 characters, such as the provisional one from
                // ArmazenarDadosNota, is replaced by the key the component finds for this CNPJ,
                // series and number. The new key is saved before querying.
                if (string.IsNullOrEmpty(nota.CHAVEACESSO) || nota.CHAVEACESSO.Trim().Length != 44)
                {
                    Logger?.WriteInfo($"Chave de acesso inválida (tamanho {nota.CHAVEACESSO?.Trim().Length ?? 0}) para a nota {nota.CODIGO}. Tentando recuperar a chave real.");

                    string chaveRecuperada = componenteNFe.RecuperarChaveAcesso(config.CNPJ, nota.SERIE, nota.NUMERO);

                    if (!string.IsNullOrEmpty(chaveRecuperada) && chaveRecuperada.Length == 44)
                    {
                        Logger?.WriteInfo($"Chave de acesso recuperada para a nota {nota.CODIGO}: {chaveRecuperada}. Atualizando o registro.");

                        nota.CHAVEACESSO = chaveRecuperada;
                        this.Db.Entry(nota).State = EntityState.Modified;
                        this.Db.SaveChanges();
                    }
                    else
                    {
                        // Without a recovered key nothing is queried, and a failed response
                        // explains that the note may never have been transmitted.
                        response = new ExecutionResponse(false, "Não foi possível atualizar o status: a chave de acesso da nota está incompleta e não foi localizada nos arquivos de envio. Verifique se a nota chegou a ser transmitida à SEFAZ.");
                        return response;
                    }
                }

                respostaatualizacao = componenteNFe.ConsultarNFe(nota.CHAVEACESSO);
                if (respostaatualizacao == null || !respostaatualizacao.Success)
                {
                    response = respostaatualizacao.ToExecutionResponse();
                    return response;
                }

                // Only the first element of each name in document order is kept, so later
                // duplicates never overwrite cStat and xMotivo.
                var parametros = new Dictionary<string, string>();

                var respXmlElements = XDocument.Parse(respostaatualizacao.Model);
                foreach (var xe in respXmlElements.Descendants())
                {
                    if (!parametros.ContainsKey(xe.Name.LocalName))
                        parametros[xe.Name.LocalName] = xe.Value;
                }
                // cStat and xMotivo must both be present. A missing one throws
                // KeyNotFoundException, which the general catch returns.
                var situacao = CupomFiscalHelper.VerificarSituacao(CupomFiscalHelper.RetornarSituacaoNF(parametros["cStat"], parametros["xMotivo"]));

                // Nota autorizada: registra a solicitação e armazena o XML de distribuição. Se o XML não puder
                // ser gerado ou armazenado, a pendência é registrada no log geral.
                if (situacao == SituacoesNFCe.Autorizada)
                {
                    // A request record is added for the authorized note before the XML work. It
                    // later receives cStat and xMotivo as its reply.
                    var respInfo = this.srvSolicitacao.AdicionarNFe(nota.CODIGO, AcoesNF.Nenhuma);

                    // The distribution XML is rebuilt from the key and the query reply. A failure
                    // to build or to save it only records a pending item and never fails the
                    // refresh.
                    var respXml = componenteNFe.GerarXMLEnvioDestinatario(nota.CHAVEACESSO, respostaatualizacao.Model);

                    if (respXml == null || !respXml.Success)
                    {
                        mensagemPendenciaXml = respXml?.ErrorMessage ?? "Não foi possível recriar o XML de distribuição da nota.";
                        Logger?.WriteResponse(respXml);
                        Logger?.WriteResponse(this.RegistrarPendenciaXmlDistribuicao(nota, mensagemPendenciaXml));
                    }
                    else
                    {
                        var factory = new ServiceFactory(this.Logger, this.DbSettings);

                        //Buscar DiretorioXmlDestinatarioNFe pelo CODIGOESTACAO
                        string pastaxml = factory.CriarNFConfigService()
                            .SelecionarConfigEstacao(codigoEstacao).Model.DiretorioXmlDestinatarioNFe?.ToString();


                        var parxml = new NFXml
                        {
                            CodigoEstacao = this.codigoEstacao,
                            ModeloDocumentoFiscal = ModelosDocFiscal.NFe.ToInt16(),
                            SituacaoNF = situacao.ToInt16(),
                            CodigoPedido = nota.CODIGOPEDIDO
                        };

                        var par = new ParamSalvarXmlNF
                        {
                            EmiteViaComponente = emiteNFViaComponente,
                            ChaveAcesso = nota.CHAVEACESSO,
                            PastaXml = pastaxml,
                            TipoXml = TiposExtensaoXmlNF.AutorizadaNFe,
                            NFXml = parxml
                        };

                        var serviceNF = new NFService(this.Logger, this.DbSettings);
                        var rsalvarxml = serviceNF.SalvarXmlNF(par);
                        if (rsalvarxml == null || !rsalvarxml.Success)
                        {
                            mensagemPendenciaXml = rsalvarxml?.ErrorMessage ?? "Não foi possível armazenar o XML de distribuição da nota.";
                            Logger?.WriteResponse(rsalvarxml);
                            Logger?.WriteResponse(this.RegistrarPendenciaXmlDistribuicao(nota, mensagemPendenciaXml));
                        }
                    }

                    if (respInfo.Success)
                    {
                        var retornoresolucao = new RetornoResolucaoNFe()
                        {
                            Chave = nota.CHAVEACESSO,
                            CodigoStatus = parametros["cStat"].ToInt16(),
                            Mensagem = parametros["xMotivo"]
                        };

                        var respAtualizacao = srvSolicitacao.AtualizarRetorno(respInfo.Model, retornoresolucao);
                        if (!respAtualizacao.Success)
                            Logger?.WriteResponse(respAtualizacao);
                    }
                    else
                    {
                        Logger?.WriteResponse(respInfo);
                    }

                }

                // The situation is saved for every query result, authorized or not.
                response = this.AtualizarSituacao(nota, respostaatualizacao.Model);

                // Mantém a mensagem de pendência do XML de distribuição sem reportar como falha a atualização
                // de situação, que já concluiu corretamente.
                if (!string.IsNullOrEmpty(mensagemPendenciaXml))
                {
                    // MensagemPendenciaXml.Montar adds the pending-XML text to the message, while
                    // Success stays as AtualizarSituacao set it.
                    response.Message = MensagemPendenciaXml.Montar(response.Message, mensagemPendenciaXml);
                }
            }
            catch (System.Net.WebException webex)
            {
                response = new ExecutionResponse(false, "Erro ao realizar requisição para o servidor/sefaz: " + webex.GetInnerMostExceptionMessage());
            }
            catch (Exception ex)
            {
                response = new ExecutionResponse(false, "Erro ao atualizar o status da nota: " + ex.GetInnerMostExceptionMessage());
            }

            Logger?.WriteResponse(response);

            return response;

        }

        /// <summary>
        /// Parses a status XML reply, maps cStat and xMotivo to a situation, and saves it with the
        /// protocol through RegistrarAtualizacao.
        /// </summary>
        public ExecutionResponse AtualizarSituacao(CALVONO.Consumer.Data.Entities.NFE nota, string statusConsulta)
        {
            ExecutionResponse response;
            try
            {                
                var retorno = new Dictionary<string, string>();

                var respXmlElements = XDocument.Parse(statusConsulta);
                foreach (var xe in respXmlElements.Descendants())
                {
                    // The first element wins for every name except nProt, where the last one in
                    // document order wins.
                    if (!retorno.ContainsKey(xe.Name.LocalName) || xe.Name.LocalName == "nProt")
                        retorno[xe.Name.LocalName] = xe.Value;
                }

                var situacaoNF = CupomFiscalHelper.RetornarSituacaoNF(retorno["cStat"], retorno["xMotivo"]);
                var situacaostatus = CupomFiscalHelper.VerificarSituacao(situacaoNF);
                // A missing nProt leaves the protocol null, so RegistrarAtualizacao keeps the
                // stored one.
                retorno.TryGetValue("nProt", out string numeroprotocolo);

                // A status pair that VerificarSituacao cannot map yields no value and a failure
                // naming the raw situation.
                if (!situacaostatus.HasValue)
                {
                    response = new ExecutionResponse(false, "Situação " + situacaoNF + " não identificada.");
                    return response;
                }

                // An unchanged situation is reported as a failure, which callers such as
                // ConfirmarSituacaoAntesDoReenvio only log.
                if (nota.CODIGOSITUACAO == (int)situacaostatus.Value)
                {
                    response = new ExecutionResponse(false, $"Situação atual do cupom fiscal é a mesma da operação solicitada ({situacaostatus}).");
                    return response;
                }

                response = RegistrarAtualizacao(nota.CODIGO, situacaostatus.Value, numeroprotocolo);

            }
            catch (Exception ex)
            {
                response = new ExecutionResponse(false, "Erro ao atualizar: " + ex.GetInnerMostExceptionMessage());
            }

            Logger?.WriteResponse(response);

            return response;
        }

        /// <summary>
        /// Loads the note, sets its situation and, for authorized notes that have no protocol yet,
        /// the protocol. It then saves and refreshes the order's emission status.
        /// </summary>
        public ExecutionResponse RegistrarAtualizacao(long codigoNFe, SituacoesNFCe situacao, string numeroProtocolo = null)
        {
            ExecutionResponse response;

            var responseRN = this.SelecionarNFe(codigoNFe);
            if (!responseRN.Success)
            {
                response = responseRN.ToExecutionResponse();
                return response;
            }

            try
            {
                var nota = responseRN.Model;

                nota.CODIGOSITUACAO = (short)situacao;

                // PROTOCOLOAUTORIZACAO
                if (situacao == SituacoesNFCe.Autorizada && !string.IsNullOrEmpty(numeroProtocolo) && string.IsNullOrEmpty(nota.NUMEROPROTOCOLO))
                {
                    // An existing protocol is never overwritten, and only an authorization stores
                    // one.
                    nota.NUMEROPROTOCOLO = numeroProtocolo;
                }

                this.Db.Entry(nota).State = System.Data.Entity.EntityState.Modified;
                this.Db.SaveChanges();

                response = new ExecutionResponse() { Message = string.Format("Situação da nota fiscal {0} atualizada para {1}.", nota.NUMERO, situacao.ToString()) };

                // CODIGOPEDIDO.Value throws for a note without an order after the save is already
                // committed. The catch then reports the whole update as failed.
                var respAtualizaPedido = this.srvPedido.AtualizarSituacaoEmissaoNotaPedido(nota.CODIGOPEDIDO.Value);
                if (!respAtualizaPedido.Success)
                    Logger?.WriteResponse(respAtualizaPedido);

            }
            catch (Exception ex)
            {
                response = new ExecutionResponse(false, "Erro na atualização do status: " + ex.GetInnerMostExceptionMessage());
            }

            Logger?.WriteResponse(response);

            return response;
        }
    }
}
