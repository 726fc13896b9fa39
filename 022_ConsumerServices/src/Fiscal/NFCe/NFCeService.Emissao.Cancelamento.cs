/*
 * Cancels an authorized NFCe and checks SEFAZ before a new emission could duplicate a fiscal note.
 * CancelarAsync checks the stored note and sends the cancellation either through srvNeverStop or
 * through the CYSAREX ComponenteNFCe, as chosen by emiteNFViaComponente. It parses the reply with
 * ProcessarRetornoCancelamento and, on an accepted status, registers the cancellation, saves the
 * cancelled XML on the component path and may refresh the note's situation.
 * ConfirmarSituacaoAntesDoReenvioAsync and ValidarNotaAnteriorNaSefazAsync both call
 * AtualizarSituacaoNotaAsync and then re-read SITUACAONFCE from Db to decide whether emission may
 * go on. The shared emiteNFViaComponente flag selects both the transport and the reply format that
 * gets parsed.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Progress;
using Consumer.CommonObjects.Responses;
using Consumer.Core;
using Consumer.Core.Json;
using Consumer.Db;
using Consumer.ServiceAbstractions;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Configuracoes;
using Consumer.ServiceAbstractions.Services.Fiscal;
using Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Common.Fiscal;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using CYSAREX.Componente.Fiscal;
using CYSAREX.Componente.Fiscal.NFCe;
using MelvoLix;
using Err = Consumer.CommonObjects.Responses.ResponseErrorMessages;

namespace Consumer.Services.Fiscal.NFCe
{
    public partial class NFCeService : ServiceContext, INotifyProgress, INotifyProgress<ProgressData>
    {
        /// <summary>
        /// Errors raised inside the try, including the ResponseException thrown on the component
        /// path, are caught below and turned into a failed ExecutionResponse carrying the innermost
        /// exception message.
        /// </summary>
        public async Task<IExecutionResponse> CancelarAsync(
            ParametroServicoComponenteNFCe paramSrvCompoTS,
            ParametroServicoGalroNix paramServico,
            long codigoNota, string justificativaCancelamento)
        {
            IExecutionResponse response = null;
            bool cancelamentopermitido = false; //Cancelando nota normal deve retornar o código 135 e modelo 7000
            // Set only on the CFeSAT/MFeSAT branch. When true, RegistrarCancelamento is asked to
            // effect the cancellation and the later AtualizarSituacaoNotaAsync refresh is skipped.
            bool efetivarcancelamento = false;

            // Holds the raw reply from whichever path ran. Its Model string is parsed by
            // ProcessarRetornoCancelamento as comma-separated text on the old path and as XML on
            // the component path.
            SingleResponse<string> re = null;

            var nota = await Db.NFCE.Where(r => r.CODIGO == codigoNota).FirstOrDefaultAsync();
            // Only an Autorizada note with no cancellation protocol yet may be cancelled. This
            // check runs before the try, so an already recorded cancellation is rejected without
            // contacting any service.
            if (nota.SITUACAONFCE != (short)SituacoesNFCe.Autorizada || nota.PROTOCOLOCANCELAMENTO != null)
            {
                response = new ExecutionResponse(false, "O status da nota não permite cancelamento.");
                return response;
            }

            // The time zone is resolved from config and configNfce for the current time. The
            // result also reports its origin and whether a manual value was discarded, and both
            // are logged below.
            var fusoHorario = FusoHorarioFiscal.Obter(config, configNfce, DateTime.Now);

            // The justification is trimmed for this request only. The EmissorCancelamentoParam
            // built later receives the value as passed in.
            var paramCancelamento = new MelvoLix.CancelamentoParam()
            {
                Cnpj = config.CNPJ.RetornarCnpjCpfSemMascara(),
                Chave = nota.CHAVEACESSO,
                Protocolo = nota.NUMEROPROTOCOLO,
                Justificativa = justificativaCancelamento.Trim(),
                FusoHorario = fusoHorario.Fuso
            };

            Logger?.WriteInfo($"Cancelamento da NFCe {nota.CHAVEACESSO} com o fuso horário {fusoHorario.Fuso} (origem: {fusoHorario.Origem})");

            if (fusoHorario.ManualDescartado)
                Logger?.WriteInfo($"Fuso horário configurado manualmente ('{fusoHorario.ValorManualDescartado}') ignorado por não estar no formato +HH:mm ou -HH:mm");

            try
            {
                if (!emiteNFViaComponente)
                {
                    /* Cancelar Nota via biblioteca antiga (NeverStop) */
                    re = await srvNeverStop.CancelarNotaAsync(paramCancelamento);
                    // On the old path a failed reply is returned as it is. On the component path a
                    // failure is thrown instead, so the generic catch logs and wraps it.
                    if (!re.Success)
                    {
                        response = re.ToExecutionResponse();
                        return response;
                    }
                }
                else
                {
                    /* Cancelando Nota via componente GalroNix */
                    if (paramSrvCompoTS == null)
                        throw new Exception("O Componente Fiscal NFCe da GalroNix não está instalado! Faça a instalação antes de prosseguir.");

                    var compoTS = new CYSAREX.Componente.Fiscal.NFCe.ComponenteNFCe(paramSrvCompoTS, Logger);
                    var dadosConfigTS = parametrosComponenteTS.RetornaDadosConfig(codigoEstacao);
                    // The component is initialized with the station's configuration before
                    // CancelarNFCe is called on it.
                    compoTS.Inicializar(dadosConfigTS).ThrowWhenFalse();
                    re = compoTS.CancelarNFCe(paramCancelamento);
                    if (re == null || !re.Success)
                        throw new ResponseException(re);
                }

                //Tratar retorno de cancelamento da nota
                var iRetorno = ProcessarRetornoCancelamento(re.Model);

                // ErroEnvio marks a reply that could not be parsed. The old path shows the message
                // with the raw reply, and the component path shows the status code and message.
                if (iRetorno.ErroEnvio)
                {
                    if (!emiteNFViaComponente)
                        response = new ExecutionResponse(
                            false, $"{iRetorno.MensagemStatus} ({iRetorno.RetornoOriginal})");
                    else
                        response = new ExecutionResponse(
                            false,
                            $"Erro ao tentar cancelar: {iRetorno.CodigoStatus} ({iRetorno.MensagemStatus})");
                    return response;
                }

                // The accepted status depends on the document model: 135 for NFCe, 7000 for CFeSAT
                // and MFeSAT. Any other model leaves cancelamentopermitido false and ends in the
                // not-permitted branch.
                switch (modeloDocumentoFiscal)
                {
                    case ModelosDocumentoFiscal.NFCe:
                        cancelamentopermitido = iRetorno.CodigoStatus == 135;
                        break;
                    case ModelosDocumentoFiscal.CFeSAT:
                    case ModelosDocumentoFiscal.MFeSAT:
                        cancelamentopermitido = iRetorno.CodigoStatus == 7000;
                        efetivarcancelamento = cancelamentopermitido;
                        break;
                }
                if (cancelamentopermitido)
                {
                    var componenteParam = new EmissorCancelamentoParam
                    {
                        Justificativa = justificativaCancelamento,
                        Protocolo = iRetorno.Protocolo,
                        CodigoStatus = iRetorno.CodigoStatus,
                        MensagemStatus = iRetorno.MensagemStatus,
                        EfetivaCancelamento = efetivarcancelamento
                    };
                    // The cancellation is recorded locally before any XML is saved. If recording
                    // fails, its failure is returned and nothing after it runs.
                    response = RegistrarCancelamento(nota.CODIGO, componenteParam);
                    if (!response.Success)
                    {
                        return response;
                    }

                    if (emiteNFViaComponente)
                    {
                        // The destination folder comes from the station's NF configuration. It may
                        // be null, and that null is passed on as PastaXml.
                        var diretorioXmlDestinatarioNFCe = new ServiceFactory(Logger, DbSettings)
                           .CriarNFConfigService().SelecionarConfigEstacao(codigoEstacao).Model.DiretorioXmlDestinatarioNFCe?.ToString();

                        var nfXml = new NFXml()
                        {
                            CodigoEstacao = codigoEstacao,
                            ModeloDocumentoFiscal = ModelosDocFiscal.NFCe.ToInt16(),
                            SituacaoNF = SituacoesNFCe.Cancelada.ToInt16(),
                            CodigoPedido = nota.PEDIDO
                        };

                        // ChaveAcesso is filled only from the chNFe element of the component's XML
                        // reply, which matches this block running only on the component path.
                        var paramSalvarXmlNF = new ParamSalvarXmlNF
                        {
                            EmiteViaComponente = emiteNFViaComponente,
                            ChaveAcesso = iRetorno.ChaveAcesso,
                            PastaXml = diretorioXmlDestinatarioNFCe,
                            TipoXml = TiposExtensaoXmlNF.CanceladaNF,
                            NFXml = nfXml
                        };
                        var nfService = new NFService(Logger, DbSettings);
                        var rsp_xml_nf = nfService.SalvarXmlNF(paramSalvarXmlNF);
                        // A failed XML save is only logged. The recorded cancellation stays, and
                        // response keeps the RegistrarCancelamento result.
                        if (!rsp_xml_nf.Success)
                            Logger?.WriteResponse(rsp_xml_nf);
                    }

                    // For NFCe, efetivarcancelamento is false, so the note's situation is
                    // refreshed and that result replaces response. For CFeSAT/MFeSAT the
                    // registration response is kept.
                    if (!efetivarcancelamento)
                    {
                        response = await AtualizarSituacaoNotaAsync(paramSrvCompoTS, paramServico, nota.CODIGO);
                    }
                }
                else
                {
                    if (!emiteNFViaComponente)
                        response = new ExecutionResponse(false, $"Cancelamento da nota não permitido ({iRetorno.RetornoOriginal})");
                    else
                        response = new ExecutionResponse(
                            false,
                            $"Cancelamento da nota não permitido ({iRetorno.CodigoStatus}-{iRetorno.MensagemStatus})");
                }

                // Successful and refused outcomes that reach this point are logged. The early
                // returns above skip this log.
                Logger?.WriteResponse(response);
            }
            catch (System.Net.WebException wex)
            {
                // WebException is caught before the general Exception, so network failures get
                // their own message and the "Web" log context.
                response = new ExecutionResponse(false,
                    "Erro de rede ao realizar requisição de cancelamento: " +
                    wex.GetInnerMostExceptionMessage());
                Logger?.WriteError(wex, logContext: "Web");
            }
            catch (Exception ex)
            {
                response = new ExecutionResponse(false,
                    "Erro ao realizar requisição de cancelamento: " +
                    ex.GetInnerMostExceptionMessage());
                Logger?.WriteError(ex);
            }
            return response;
        }

        /// <summary>
        /// Builds a RetornoCancelamentoNFCe from the reply text and keeps the raw text in
        /// RetornoOriginal for error messages. A non-numeric field or invalid XML makes Convert or
        /// XDocument.Parse throw, which CancelarAsync catches.
        /// </summary>
        private RetornoCancelamentoNFCe ProcessarRetornoCancelamento(string conteudo)
        {
            RetornoCancelamentoNFCe iRetorno = new RetornoCancelamentoNFCe()
            {
                RetornoOriginal = conteudo
            };
            if (!emiteNFViaComponente)
            {
                // For "123,135,ok" the split gives protocol 123, status 135 and message "ok".
                // Empty fields are dropped, so "1,,2" yields two fields and counts as an error. A
                // message containing commas keeps only its text before the first comma.
                string[] aRetorno = conteudo.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                // The text EXCEPTION in any letter case marks the reply as an error even when it
                // has three or more fields.
                if (aRetorno.Length < 3 || conteudo.ToUpper().Contains("EXCEPTION"))
                {
                    iRetorno.ErroEnvio = true;
                    iRetorno.MensagemStatus = "Não foi possível processar o retorno do cancelamento!";
                    return iRetorno;
                }
                else
                {
                    iRetorno.Protocolo = Convert.ToInt64(aRetorno[0]);
                    iRetorno.CodigoStatus = Convert.ToInt16(aRetorno[1]);
                    iRetorno.MensagemStatus = aRetorno[2];
                }
            }
            else
            {
                var xml = XDocument.Parse(conteudo);

                // Every descendant is scanned at any depth, so if an element name appears more
                // than once, the last one in document order wins.
                foreach (var node in xml.Descendants())
                {
                    if (node.Name.LocalName == "nProt")
                        iRetorno.Protocolo = node.Value.ToInt64();

                    if (node.Name.LocalName == "cStat")
                        iRetorno.CodigoStatus = node.Value.ToInt16();

                    if (node.Name.LocalName == "xMotivo")
                        iRetorno.MensagemStatus = node.Value;

                    if (node.Name.LocalName == "chNFe")
                        iRetorno.ChaveAcesso = node.Value;
                }
                // A cStat of zero or below, or the text EXCEPTION anywhere in the reply, marks it
                // as unparseable even if the other elements were read.
                if (iRetorno.CodigoStatus <= 0 || conteudo.ToUpper().Contains("EXCEPTION"))
                {
                    iRetorno.ErroEnvio = true;
                    iRetorno.MensagemStatus = "Não foi possível processar o retorno do cancelamento!";
                    return iRetorno;
                }
            }
            return iRetorno;
        }

        /// <summary>
        /// No reenvio Manter Numeração gera uma NFCe com a mesma série/número da
        /// nota atual (campo NFCE.CODIGO preenchido). Primeiro confirma na SEFAZ
        /// a situação real dessa nota: se ela foi autorizada ou cancelada lá,
        /// o status local e atualizado e o reenvio fica impedido. So quando a
        /// nota continua em contingencia ou rejeitada segue o novo numero.
        /// </summary>
        public async Task<IExecutionResponse> ConfirmarSituacaoAntesDoReenvioAsync(
            ParametroServicoComponenteNFCe paramSrvCompoTS, long codigoNota, TiposEmissaoNF tipoEmissao)
        {
            // Returns success without checking when the component path is off, no component
            // parameters are given or the code is zero, so the old path is never blocked here.
            if (!emiteNFViaComponente || paramSrvCompoTS == null || codigoNota == 0)
                return new ExecutionResponse();

            // Only Reemissao is confirmed. Other emission types pass straight through.
            if (tipoEmissao != TiposEmissaoNF.Reemissao)
                return new ExecutionResponse();

            var nota = Db.NFCE.Where(r => r.CODIGO == codigoNota).FirstOrDefault();
            // Only a note whose access key trims to 44 characters is consulted. Otherwise the
            // check is skipped and the reissue is allowed.
            if (nota == null || (nota.CHAVEACESSO ?? "").Trim().Length != 44)
                return new ExecutionResponse();

            Logger?.WriteInfo("Confirmando na SEFAZ a situação da nota " + nota.CHAVEACESSO +
                " antes do reenvio mantendo a numeração.");

            // A fresh ParametroServicoGalroNix is passed. A failed refresh is only logged and does
            // not block the reissue by itself.
            var respRetorno = await AtualizarSituacaoNotaAsync(
                paramSrvCompoTS, new ParametroServicoGalroNix(), codigoNota);

            if (respRetorno != null && !respRetorno.Success)
                Logger?.WriteInfo("Confirmação de situação não concluída: " + respRetorno.ErrorMessage);

            // The situation is re-read from the database after the refresh, so the decision rests
            // on whatever is stored at that moment.
            var situacaoAtual = Db.NFCE
                .Where(r => r.CODIGO == codigoNota)
                .Select(r => r.SITUACAONFCE)
                .FirstOrDefault();

            // MensagemReenvio decides which situations block and builds the message from the
            // note's series and number. The failed response carries a RuleValidationException.
            if (MensagemReenvio.ImpedeReenvio(situacaoAtual))
            {
                var msg = MensagemReenvio.MontarBloqueio(situacaoAtual, nota.SERIE, nota.NUMERO);
                return new ExecutionResponse(new RuleValidationException(msg), msg);
            }

            return new ExecutionResponse();
        }

        /// <summary>
        /// Antes de emitir uma nova numeracao, consulta na SEFAZ a nota NFCe mais
        /// recente deste pedido que ainda esteja em contingencia, para nao gerar
        /// duplicidade fiscal. Se ela estiver autorizada, seu status local e
        /// atualizado e a emissao e bloqueada. Caso contrario, a nova numeracao segue.
        /// </summary>
        private async Task<IExecutionResponse> ValidarNotaAnteriorNaSefazAsync(
            ParametroServicoComponenteNFCe paramSrvCompoTS, int codigoPedido)
        {
            // Applies the same bypass rules as the reissue check, but keyed on the order code
            // instead of the note code.
            if (!emiteNFViaComponente || paramSrvCompoTS == null || codigoPedido == 0)
                return new ExecutionResponse();

            // Only the order's latest note by CODIGO is considered. With notes 10 and 12 on the
            // order, only 12 is checked even if 10 is also in contingency.
            var nota = Db.NFCE.Where(r => r.PEDIDO == codigoPedido)
                .OrderByDescending(r => r.CODIGO).FirstOrDefault();
            // The SEFAZ check runs only when that note is ContingenciaOffline and has a
            // 44-character key.
            if (nota == null || nota.SITUACAONFCE != (short)SituacoesNFCe.ContingenciaOffline ||
                (nota.CHAVEACESSO ?? "").Trim().Length != 44)
                return new ExecutionResponse();

            Logger?.WriteInfo($"Confirmando na SEFAZ a situação da nota {nota.CHAVEACESSO} antes de emitir o pedido {codigoPedido} com nova numeração.");

            var respRetorno = await AtualizarSituacaoNotaAsync(
                paramSrvCompoTS, new ParametroServicoGalroNix(), nota.CODIGO);
            if (respRetorno != null && !respRetorno.Success)
                Logger?.WriteInfo("Confirmação de situação não concluída: " + respRetorno.ErrorMessage);

            var situacaoAtual = Db.NFCE.Where(r => r.CODIGO == nota.CODIGO)
                .Select(r => r.SITUACAONFCE).FirstOrDefault();
            // Any situation other than Autorizada after the refresh, including a note still in
            // contingency or a failed refresh, lets the new numbering proceed.
            if (situacaoAtual != (short)SituacoesNFCe.Autorizada)
                return new ExecutionResponse();

            // Blocks with a plain failed response, unlike the reissue check, which attaches a
            // RuleValidationException.
            return new ExecutionResponse(false,
                $"A nota fiscal série {nota.SERIE} nº {nota.NUMERO} deste pedido está AUTORIZADA na SEFAZ " +
                "e sua situação acabou de ser corrigida no sistema. Emitir uma nova numeração geraria duplicidade fiscal. " +
                "Se a nota autorizada não serve, cancele-a antes de emitir outra.");
        }
    }
}
