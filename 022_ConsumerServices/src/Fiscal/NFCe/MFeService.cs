/*
 * Runs MF-e payment integration with an external validator. It creates SOLICPAGAMENTOFISCAL rows
 * for an order, sends payment, status and fiscal-response requests through NeverStopUtil to the
 * server path read from CONFIGNFCE, and writes what the replies say back into those rows or into
 * new payments. Inicializar loads CONFIG and CONFIGNFCE, builds the helper services and rejects
 * any fiscal model other than MFeSAT, and every other method relies on the fields it sets. Each
 * request method builds text with GeradorSatMFeComplementar, sends it, then passes the raw reply
 * to a private parser that reads the third block as "|"-separated named segments. Public methods
 * return failed responses instead of throwing.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.Services.Financeiro;
using Consumer.Services.Pedido;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MelvoLix.NFCe;

namespace Consumer.Services.Fiscal.NFCe
{
    public class MFeService
        : ServiceContext
    {
        /// <summary>
        /// Placeholder for the request text, so that failure logs show "N/D" when a call fails
        /// before the content could be generated.
        /// </summary>
        private const string NAO_DEFINIDO = "N/D";

        /// <summary>
        /// Set from CONFIGNFCE in Inicializar. It only serves the MFeSAT check there and is not
        /// read again.
        /// </summary>
        private CALVONO.Common.Fiscal.ModelosDocumentoFiscal modelodocumentofiscal;
        /// <summary>
        /// Shared transport for every validator call: it sends the generated text and splits the
        /// replies into blocks and segments.
        /// </summary>
        private NeverStopUtil neverstoputil;
        /// <summary>
        /// Null until Inicializar runs. The request generators and ObterDanfe (for the CNPJ) read
        /// it.
        /// </summary>
        private CONFIG config = null;
        /// <summary>
        /// Null until Inicializar runs. It supplies the validator server path, the environment used
        /// by CriarSolicitacao and the fiscal document model.
        /// </summary>
        private CONFIGNFCE confignfce = null;

        /// <summary>
        /// Built in Inicializar over the same Db context. ProcessarRetornoStatusValidadorAsync uses
        /// it to record the payment reported by the validator.
        /// </summary>
        private PagamentoService srvPagamento = null;
	    /// <summary>
	    /// Built in Inicializar. ValidarPedido uses it to ask whether the order already has a valid
	    /// note issued.
	    /// </summary>
	    private PedidoService srvPedido = null;
        #region .--  Construtores  --.
        /// <summary>
        /// Opens the service from connection settings. Inicializar must still run before any other
        /// method.
        /// </summary>
        public MFeService(ILogger logger, Consumer.Common.Db.DbAccessSettings settings)
            : base(logger, settings)
        {
        }
        /// <summary>
        /// Shares an existing ConsumerContext, so changes saved here and in the helper services go
        /// through one unit of work.
        /// </summary>
        public MFeService(ILogger logger, ConsumerContext context)
            : base(logger, context)
        {
        }
        #endregion

        #region .--  Métodos de Inicialização  --.
        /// <summary>
        /// Inicializa as variáveis da classe.
        /// </summary>
        public override void Inicializar()
        {
            //OBTÉM AS CONFIGURAÇÕES GERAIS.
            config = Db.CONFIG.FirstOrDefault();
            //OBTÉM AS CONFIGURAÇÕES DA NFC-E.
            confignfce = Db.CONFIGNFCE.FirstOrDefault();

            srvPagamento = new PagamentoService(Logger, Db);
            // Both helpers get the same Db instance, so entities they load or change are tracked
            // in the same context as this service.
            srvPedido = new PedidoService(Logger, Db);            

            neverstoputil = new NeverStopUtil();

            //OBTÉM O TIPO DE DOCUMENTO FISCAL ASSOCIADO.
            modelodocumentofiscal = (CALVONO.Common.Fiscal.ModelosDocumentoFiscal)confignfce.MODELODOCUMENTOFISCAL;

            // Any configured model other than MFeSAT makes initialization fail. This keeps the
            // rest of the service from running against another fiscal document type. It also needs
            // a CONFIGNFCE row to exist, since the cast above reads it.
            if (modelodocumentofiscal != CALVONO.Common.Fiscal.ModelosDocumentoFiscal.MFeSAT)
            {
                throw new InvalidOperationException("Operação inválida! O tipo de documento fiscal não é MFe");
            }
        }
        #endregion

        /// <summary>
        /// Gatekeeper used before sending a payment request. When permiteNotaEmitida is true, only
        /// the null check applies; FinalizarProcessoFscal uses this to resend for an order whose
        /// note is already out.
        /// </summary>
        private IExecutionResponse ValidarPedido(PEDIDOS pedido, bool permiteNotaEmitida)
        {
            //OBTÉM O PEDIDO.
            if (pedido == null)
            {
                return new ExecutionResponse(false, "Pedido não localizado!");
            }

            if (!permiteNotaEmitida)
            {
                //VERIFICA SE A NOTA JÁ FOI EMITIDA.
                if (pedido.NOTAEMITIDA.ToBoolean())
                {
                    return new ExecutionResponse(false, "Nota fiscal já emitida.");
                }

                //VERIFICA SE A NOTA NÃO POSSUI ERRO NA EMISSÃO.
                var validaEmissao = srvPedido.VerificarEmissaoNotaValida(pedido.CODIGO);
                // A failed check is treated the same as an already valid emission, so both
                // outcomes block sending with the same "already issued" message.
                if (!validaEmissao.Success || validaEmissao.Model)
                {
                    return new ExecutionResponse(false, "Nota fiscal já emitida.");
                }
            }

			// A default ExecutionResponse counts as success here, since callers only test Success.
			return new ExecutionResponse();
        }

        #region .--  Métodos de Comunicação com Validador  --.
        /// <summary>
        /// Envia a solicitação de pagamento ao validador.
        /// </summary>
        /// <param name="codSolictPagto">Código da <see cref="SOLICPAGAMENTOFISCAL"/> a ser enviada.</param>
        public async Task<SingleResponse<string>> EnviarSolicitacaoPagamentoAsync(int codSolictPagto, bool permiteNotaEmitida)
        {
            // Kept outside the try so that the failure log below can print whatever raw reply was
            // received, even if parsing it threw.
            SingleResponse<string> respenvio = null;
            string conteudo = NAO_DEFINIDO;
            SingleResponse<string> respproc;
            try
            {
                //OBTÉM AS ENTIDADES.
                var solicpgto = await Db.SOLICPAGAMENTOFISCAL.FindAsync(codSolictPagto);
                // If the request code does not exist, reading CODPEDIDO throws. The general catch
                // then turns that into a failed response instead of reaching ValidarPedido.
                var pedido = await Db.PEDIDOS.FindAsync(solicpgto.CODPEDIDO);

                //OBTÉM E VALIDA O PEDIDO.
                var respValida = ValidarPedido(pedido, permiteNotaEmitida);
				// A rejected order returns at once. It is not logged by the failure block at the
				// end, because that block is skipped by this return.
				if (!respValida.Success)
				{
                    return respValida.ToSingleResponse<string>();
                }

                var pos = await Db.POS.FindAsync(solicpgto.CODPOS);
                // The card acquirer is found through the POS attached to the request. Its request
                // key and establishment code feed the generated payment content.
                var credenciadora = await Db.CREDENCIADORACARTAO.FindAsync(pos.CODCREDENCIADORACARTAO);

                #region VALIDAÇÕES PARA ENVIO.

                //VERIFICA SE A CREDENCIADORA EXISTE.
                if (credenciadora == null)
                {
                    // RuleValidationException is not a ResponseException, so these validation
                    // errors go to the general catch and become failed responses built from the
                    // exception.
                    throw new RuleValidationException("Credenciadora não localizada.");
                }

                //VERIFICA SE O CAMPO ESTÁ PREENCHIDO.
                if (string.IsNullOrEmpty(credenciadora.CHAVEREQUISICAO))
                {
                    throw new RuleValidationException($"Chave de requisição não informada na credenciadora '{credenciadora.NOME}'.");
                }

                //VERIFICA SE O CAMPO ESTÁ PREENCHIDO.
                if (string.IsNullOrEmpty(credenciadora.CODIGOESTABELECIMENTO))
                {
                    throw new RuleValidationException($"Código do estabelecimento não informada na credenciadora '{credenciadora.NOME}'.");
                }

                //VERIFICA SE O CAMPO POSSUI APENAS DIGITOS NUMÉRICOS.
                if (!credenciadora.CODIGOESTABELECIMENTO.VerificarSomenteNumeros())
                {
                    // The establishment code must hold digits only. For example, "00123" passes,
                    // while "12-3" stops the send before any content is generated.
                    throw new RuleValidationException($"Código do estabelecimento deve possuir apenas digitos numéricos '{credenciadora.NOME} - ({credenciadora.CODIGOESTABELECIMENTO})'");
                }
                #endregion

                //GERA O CONTEÚDO A SER ENVIADO.
                var geradorArq = new GeradorSatMFeComplementar();
                // Replaces the placeholder. From here on, a failure log shows the exact text that
                // was sent.
                conteudo = geradorArq.GerarDadosEnvioPagamento(config, confignfce, solicpgto, pedido, pos, credenciadora);

                //OBTÉM O CAMINHO DO VALIDADOR E ENVIA O ARQUIVO.
                string caminhoServidor = confignfce.RecuperarCaminhoServidor();
                respenvio = await neverstoputil.EnviarAsync(conteudo, caminhoServidor);
                if (!respenvio.Success)
                {
                    // Wrapping the failed send response lets the ResponseException catch log it
                    // and return it unchanged as a string response.
                    throw new ResponseException(respenvio);
                }

                //PROCESSA O RETORNO DA SOLICITAÇÃO DE PAGAMENTO.
                respproc = ProcessarRetornoEnvioPagamento(respenvio.Model, solicpgto);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                respproc = ex.Response.ToSingleResponse<string>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                respproc = new SingleResponse<string>(ex);
            }

			if (!respproc.Success)
			{
                // Failure logging records the request code, the raw validator reply (or empty if
                // none arrived) and the sent content ("N/D" if not generated), then the response
                // itself.
                Logger?.WriteInfo($"Solicitação: {codSolictPagto} - Retorno: {respenvio?.Model}");
                Logger?.WriteInfo(conteudo);
                Logger?.WriteResponse(respproc);
            }

            return respproc;
        }

        /// <summary>
        /// Processa o retorno da solicitação de pagamento.
        /// </summary>
        /// <param name="retorno">Retorno a ser processado.</param>
        /// <param name="solicPgto"><see cref="SOLICPAGAMENTOFISCAL"/> solicitado.</param>
        private SingleResponse<string> ProcessarRetornoEnvioPagamento(string retorno, SOLICPAGAMENTOFISCAL solicPgto)
        {
            // Reads the payment id returned by the validator and stores it in IDPAGAMENTO, in
            // IDPAGAMENTOLOCAL or in OBSERVACAO, depending on the reported status and on what the
            // request already holds. On failure the raw reply becomes the response Model.
            SingleResponse<string> resp;
            bool statusEnviado = false;
            try
            {
                //PROCESSA O RETORNO SEPARANDO EM BLOCOS.
                string[] blocosRetorno = neverstoputil.ProcessarResposta(retorno);
                // The body is expected in the third block. Replies split into fewer than three
                // blocks are rejected before indexing.
                if (blocosRetorno.Count() < 3)
                {
                    throw new RuleValidationException("A ação EnviarPagamento não retornou um valor válido.");
                }

                // Anonymous object used only as a set of field-name constants, so the dictionary
                // keys and the lookups below share one spelling.
                var infoRetorno = new { IdPagamento = "IdPagamento", Mensagem = "Mensagem", StatusPagamento = "StatusPagamento" };
                var valoresRetorno = new Dictionary<string, string>
                {
                    { infoRetorno.IdPagamento, null },
                    { infoRetorno.Mensagem, null },
                    { infoRetorno.StatusPagamento, null }
                };

                //PROCESSA O CORPO RETORNADO.
                var bodyResp = neverstoputil.ProcessarResposta(blocosRetorno[2], "|");
                // For each expected name, the first segment starting with that name is taken. Its
                // value is the text after the name plus one separator character, trimmed; for
                // example "IdPagamento" followed by one separator and " 57" gives "57". Names not
                // found stay null.
                for (int i = 0; i < valoresRetorno.Count; i++)
                {
                    string nomecampo = valoresRetorno.ElementAt(i).Key;
                    var campo = bodyResp.Where(r => r.StartsWith(nomecampo)).FirstOrDefault();
                    if (!string.IsNullOrEmpty(campo))
                    {
                        valoresRetorno[nomecampo] = campo.Substring(nomecampo.Length + 1).Trim();
                    }
                }

                // Only the exact status "EnviadoAoValidador" marks the payment as sent. Any other
                // value, including a missing one, takes the local-id path below.
                if (valoresRetorno[infoRetorno.StatusPagamento] == "EnviadoAoValidador")
                {
                    statusEnviado = true;
                }

                var stIdPagto = valoresRetorno[infoRetorno.IdPagamento];
                if (string.IsNullOrEmpty(stIdPagto))
                {
                    throw new RuleValidationException($"Solicitação não retornou Identificador de Pagamento.{Environment.NewLine}Por favor, verifique o status do Monitor MF-e.");
                }

                // A value that converts to 0 is rejected as an invalid identifier, as is a missing
                // one above, so no request ever stores 0 from this reply.
                int idPagto = stIdPagto.ToInt32();
                if (idPagto == 0)
                {
                    throw new RuleValidationException($"Identificador de Pagamento {idPagto} inválido.");
                }

                // When the status is sent, the id becomes the definitive IDPAGAMENTO.
                // FinalizarProcessoFscal checks this field to decide whether to resend.
                if (statusEnviado)
				{
                    //ATUALIZA O CAMPO IDPAGAMENTO.
                    solicPgto.IDPAGAMENTO = idPagto;
                }
				else
				{
                    // The first non-sent reply records its id as IDPAGAMENTOLOCAL. Later replies
                    // leave that value as it is and go to OBSERVACAO instead.
                    if (!solicPgto.IDPAGAMENTOLOCAL.HasValue)
					{
                        solicPgto.IDPAGAMENTOLOCAL = idPagto;
                    }
					else
					{
                        //ATUALIZA O CAMPO OBSERVACAO.
                        var observacao = new ChaveValor(solicPgto.OBSERVACAO);
                        // If the stored local id is 0, it is kept as "IdPgLAnt" in OBSERVACAO and
                        // replaced by the new id. Otherwise the existing local id stays and the
                        // new one is appended as "IdPgL". For example, local 0 and reply 57 gives
                        // local 57 plus IdPgLAnt=0, while local 40 and reply 57 keeps 40 and adds
                        // IdPgL=57.
                        if (solicPgto.IDPAGAMENTOLOCAL == 0)
						{
                            observacao.Adicionar("IdPgLAnt", solicPgto.IDPAGAMENTOLOCAL.Value);
                            solicPgto.IDPAGAMENTOLOCAL = idPagto;
                        }
						else
						{
                            observacao.Adicionar("IdPgL", idPagto);
                        }

                        solicPgto.OBSERVACAO = observacao.ToString();
                    }
                }

                // Persists the id changes made to the tracked request entity above.
                Db.SaveChanges();
                resp = new SingleResponse<string>(true, "Solicitação enviada com sucesso!");
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                resp = ex.Response.ToSingleResponse<string>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new SingleResponse<string>(ex);
            }

            if (!resp.Success)
            {
                // On failure, the raw validator reply becomes the Model so the caller can inspect
                // exactly what came back.
                resp.Model = retorno;
            }

            return resp;
        }

        /// <summary>
        /// Envia a solicitação de verificar o status do validador.
        /// </summary>
        /// <param name="formaPagto">Forma de pagamento associada a solicitação.</param>
        /// <param name="codSolictPagto">Código da <see cref="SOLICPAGAMENTOFISCAL"/> a ser verificada.</param>
        public async Task<SingleResponse<string>> VerificarStatusValidadorAsync(FormasPagamento formaPagto, int codSolictPagto)
        {
            // Same send, process and log pattern as the payment request, but the reply is turned
            // into a payment record for the given form of payment.
            SingleResponse<string> respenvio = null;
            string conteudo = NAO_DEFINIDO;
            SingleResponse<string> respproc;
            try
            {
                var solicPgto = await Db.SOLICPAGAMENTOFISCAL.FindAsync(codSolictPagto);

                #region .--  Envio  --.
                //GERA O CONTEÚDO DA REQUISIÇÃO A SER ENVIADA.
                var geradorArq = new GeradorSatMFeComplementar();
                // Unlike the payment send, no order validation runs here; only the request row is
                // loaded and passed to the generator.
                conteudo = geradorArq.GerarDadosVerificacaoStatusValidador(config, confignfce, solicPgto);

                //OBTÉM O CAMINHO DO VALIDADOR E ENVIA O ARQUIVO.
                string caminhoServidor = confignfce.RecuperarCaminhoServidor();
                respenvio = await neverstoputil.EnviarAsync(conteudo, caminhoServidor);
                if (!respenvio.Success)
                {
                    throw new ResponseException(respenvio);
                }
                #endregion

                //PROCESSA O RETORNO OBTIDO DO ENVIO.
                respproc = await ProcessarRetornoStatusValidadorAsync(respenvio.Model, formaPagto, solicPgto);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                respproc = ex.Response.ToSingleResponse<string>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                respproc = new SingleResponse<string>(ex);
            }

            if (!respproc.Success)
            {
                Logger?.WriteInfo($"Solicitação: {codSolictPagto} - Retorno: {respenvio?.Model}");
                Logger?.WriteInfo(conteudo);
                Logger?.WriteResponse(respproc);
            }

            return respproc;
        }

        /// <summary>
        /// Maps the validator's status fields onto a payment model and adds it through
        /// PagamentoService. The names on the left are the model's meaning and the strings on the
        /// right are the reply's field names (for example, IdPagamento is read from "IdFila").
        /// </summary>
        private async Task<SingleResponse<string>> ProcessarRetornoStatusValidadorAsync(string retorno, FormasPagamento formaPagto, SOLICPAGAMENTOFISCAL solicPgto)
        {
            SingleResponse<string> resp;
            try
            {
                //PROCESSA O RETORNO SEPARANDO EM BLOCOS.
                string[] blocosRetorno = neverstoputil.ProcessarResposta(retorno);
                if (blocosRetorno.Count() < 3)
                {
                    throw new RuleValidationException("A ação VerificarStatusValidador não retornou um valor válido!");
                }
                var infoRetorno = new 
                {
                    CodigoAutorizacao = "CodigoAutorizacao",
                    ValorPagamento = "ValorPagamento", 
                    IdPagamento = "IdFila", 
                    Adquirente = "InstituicaoFinanceira",
                    NroParcela = "Parcelas",
                    NsuTransacao = "CodigoPagamento",
                    Bandeira = "Tipo"
                };
                var valoresRetorno = new Dictionary<string, string>
                {
                    { infoRetorno.CodigoAutorizacao, null },
                    { infoRetorno.ValorPagamento, null },
                    { infoRetorno.IdPagamento, null },
                    { infoRetorno.Adquirente, null },
                    { infoRetorno.NroParcela, null },
                    { infoRetorno.NsuTransacao, null },
                    { infoRetorno.Bandeira, null },
                };

                //PROCESSA O CORPO RETORNADO.
                var bodyResp = neverstoputil.ProcessarResposta(blocosRetorno[2], "|");
                // Same first-prefix extraction as the payment reply: each listed name takes the
                // trimmed text after its name and one separator character, or stays null.
                for (int i = 0; i < valoresRetorno.Count; i++)
                {
                    string nomecampo = valoresRetorno.ElementAt(i).Key;
                    var campo = bodyResp.Where(r => r.StartsWith(nomecampo)).FirstOrDefault();
                    if (!string.IsNullOrEmpty(campo))
                    {
                        valoresRetorno[nomecampo] = campo.Substring(nomecampo.Length + 1).Trim();
                    }
                }

                var stNumAutoriz = valoresRetorno[infoRetorno.CodigoAutorizacao];
                var valrPgto = valoresRetorno[infoRetorno.ValorPagamento].ToDecimalOrNullFromEnUs();

                // An empty authorization code, or one whose text contains "queue item", means the
                // payment data is not available yet, so no payment is recorded.
                if (string.IsNullOrEmpty(stNumAutoriz) || stNumAutoriz.Contains("queue item"))
                {
                    throw new RuleValidationException($"Não foi possível obter as informações do pagamento!");
                }
                // A missing, unparsable or zero amount stops the flow, so a payment is never added
                // with value 0.
                if (!valrPgto.HasValue || valrPgto == 0)
                {
                    throw new RuleValidationException($"Não foi possível converter o valor do pagamento!");
                }

                var pgtoInfo = new Consumer.ServiceAbstractions.Services.Financas.PagamentoModels.PagamentoInfoModel
                {
                    CodigoCaixa = clsParametros.CodigoCaixaAberto,
                    CodigoPedido = solicPgto.CODPEDIDO,
                    CodSolicPagtoFiscal = solicPgto.CODIGO,
                    CodigoFormaPagamento = (int)formaPagto,
                    Valor = valrPgto.Value,
                    NumeroAutorizacao = valoresRetorno[infoRetorno.CodigoAutorizacao],
                    NsuTransacao = valoresRetorno[infoRetorno.NsuTransacao].ToInt64OrNull(),
                    NroParcelas = valoresRetorno[infoRetorno.NroParcela].ToInt16OrNull(),
                    Adquirente = valoresRetorno[infoRetorno.Adquirente],
                    Bandeira = valoresRetorno[infoRetorno.Bandeira],
                    Observacao = "Integração POS"
                };

                var respAddPgto = srvPagamento.AdicionarPagamento(pgtoInfo);
                if (!respAddPgto.Success)
                {
                    // Wrapping the failed response lets the ResponseException catch return the
                    // payment service's own message.
                    throw new ResponseException(respAddPgto);
                }

                resp = new SingleResponse<string>(true, "Retorno do StatusValidador obtido com sucesso!");
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                resp = ex.Response.ToSingleResponse<string>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new SingleResponse<string>(ex);
            }

            if (!resp.Success)
            {
                resp.Model = retorno;
            }

            // The response is built synchronously, and Task.FromResult only wraps it for the async
            // signature.
            return await Task.FromResult(resp);
        }

        /// <summary>
        /// Envia a solicitação da resposta fiscal ao validador.
        /// </summary>
        /// <param name="codigo">Código da <see cref="SOLICPAGAMENTOFISCAL"/> associada.</param>
        public async Task<SingleResponse<string>> SolicitarRespostaFiscalAsync(int codigo)
        {
            // Sends the fiscal-response request, which carries the DANFE text of the order's note,
            // and stores the returned IDRESPOSTAFISCAL on the request.
            SingleResponse<string> respenvio = null;
            string conteudo = NAO_DEFINIDO;
            SingleResponse<string> respproc;
            try
            {
                #region .--  Envio  --.
                //OBTÉM OS DADOS DO PAGAMENTO.
                var solicPgto = Db.SOLICPAGAMENTOFISCAL
                                    .Include("PEDIDOS")
                                    .Include("PEDIDOS.NFCE")
                                    .Include("POS")
                                    .Include("POS.CREDENCIADORACARTAO")
                                    .Include("PAGAMENTOS")
                                    .Where(r => r.CODIGO == codigo).FirstOrDefault();
                // Only the first NFCE of the order and the first payment of the request are used
                // in the generated content.
                var nfce = solicPgto.PEDIDOS.NFCE.FirstOrDefault();
                var pgto = solicPgto.PAGAMENTOS.FirstOrDefault();
                var credenciadora = solicPgto.POS.CREDENCIADORACARTAO;

                //OBTÉM O DANFE DA NOTA FISCAL.
                string danfe = ObterDanfe(nfce);

                //GERA O CONTEÚDO DA REQUISIÇÃO A SER ENVIADA.
                var geradorArq = new GeradorSatMFeComplementar();
                conteudo = geradorArq.GerarDadosRespostaFiscal(config, confignfce, solicPgto, nfce, credenciadora, pgto, danfe);

                //OBTÉM O CAMINHO DO VALIDADOR E ENVIA O ARQUIVO.
                string caminhoServidor = confignfce.RecuperarCaminhoServidor();
                respenvio = await neverstoputil.EnviarAsync(conteudo, caminhoServidor);
                if (!respenvio.Success)
                {
                    throw new ResponseException(respenvio);
                }
                #endregion

                //PROCESSA O RETORNO OBTIDO DO ENVIO.
                respproc = ProcessarRetornoRespostaFiscalAsync(respenvio.Model, solicPgto);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                respproc = ex.Response.ToSingleResponse<string>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                respproc = new SingleResponse<string>(ex);
            }

            if (!respproc.Success)
            {
                Logger?.WriteInfo($"Solicitação: {codigo} - Retorno: {respenvio?.Model}");
                Logger?.WriteInfo(conteudo);
                Logger?.WriteResponse(respproc);
            }

            return respproc;
        }

        /// <summary>
        /// Takes the fiscal response id from the reply and saves it on the request. On failure the
        /// raw reply becomes the response Model.
        /// </summary>
        private SingleResponse<string> ProcessarRetornoRespostaFiscalAsync(string retorno, SOLICPAGAMENTOFISCAL solicPgto)
        {
            SingleResponse<string> resp = null;
            try
            {
                string infoTemp;
                //PROCESSA O RETORNO SEPARANDO EM BLOCOS.
                string[] blocosRetorno = neverstoputil.ProcessarResposta(retorno);
                if (blocosRetorno.Count() < 3)
                {
                    throw new RuleValidationException("A ação VerificarStatusValidador não retornou um valor válido!");
                }
                var infoRetorno = new
                {
                    IDRespostaFiscal = "IDRespostaFiscal",
                    Retorno = "retorno"
                };
                var valoresRetorno = new Dictionary<string, string>
                {
                    { infoRetorno.IDRespostaFiscal, null },
                    { infoRetorno.Retorno, null }
                };

                //PROCESSA O CORPO RETORNADO.
                var bodyResp = neverstoputil.ProcessarResposta(blocosRetorno[2], "|");
                for (int i = 0; i < valoresRetorno.Count; i++)
                {
                    string nomecampo = valoresRetorno.ElementAt(i).Key;
                    var campo = bodyResp.Where(r => r.StartsWith(nomecampo)).FirstOrDefault();
                    if (!string.IsNullOrEmpty(campo))
                    {
                        valoresRetorno[nomecampo] = campo.Substring(nomecampo.Length + 1).Trim();
                    }
                }

                // The id is read from "IDRespostaFiscal" first and from "retorno" only when the
                // first is not an integer. Each rejected value is logged, and "nulo" is shown for
                // a missing one.
                int Id = 0;
                infoTemp = valoresRetorno[infoRetorno.IDRespostaFiscal];
                if (!int.TryParse(infoTemp, out Id))
                {
                    Logger?.WriteInfo($"Resposta fiscal (IDRespostaFiscal): '{infoTemp ?? "nulo"}'");

                    infoTemp = valoresRetorno[infoRetorno.Retorno];
                    if (!int.TryParse(infoTemp, out Id))
                    {
                        Logger?.WriteInfo($"Resposta fiscal (Retorno): '{infoTemp ?? "nulo"}'");

                        throw new RuleValidationException("Não foi possível obter as informações da resposta fiscal!");
                    }
                }
                // A parsed 0 is treated as invalid, so IDRESPOSTAFISCAL is only ever set to a
                // nonzero id here.
                if (Id == 0)
                {
                    throw new RuleValidationException($"Não foi possível obter o código da resposta fiscal válido.");
                }

                solicPgto.IDRESPOSTAFISCAL = Id;
                Db.SaveChanges();

                resp = new SingleResponse<string>(true, "Retorno do StatusValidador obtido com sucesso!");
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                resp = ex.Response.ToSingleResponse<string>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new SingleResponse<string>(ex);
            }

            if (!resp.Success)
            {
                resp.Model = retorno;
            }

            return resp;
        }

        /// <summary>
        /// Finaliza o processo fiscal das solicitações de pagamento do pedido.
        /// </summary>
        /// <param name="codigoPedido">Código do pedido associado.</param>
        public async Task<SingleResponse<string>> FinalizarProcessoFscal(int codigoPedido)
        {
            try
			{
                var lstSolicPgto = Db.SOLICPAGAMENTOFISCAL.Where(r => r.CODPEDIDO == codigoPedido).ToList();
                foreach (var item in lstSolicPgto)
                {
                    if (item.PAGAMENTOS.Listar().Count() == 0)
                    {
                        continue;
                    }

                    if (item.IDPAGAMENTO is null || item.IDPAGAMENTO == 0)
                    {
                        // EnviarSolicitacaoPagamentoAsync finds the request with FindAsync, which
                        // returns this same tracked entity, so any IDPAGAMENTO it sets is visible
                        // on item right after.
                        var respEnvio = await EnviarSolicitacaoPagamentoAsync(item.CODIGO, true);
						if (!respEnvio.Success)
						{
                            return respEnvio;
                        }
                    }
                    if (item.IDRESPOSTAFISCAL is null)
                    {
						// A resend can succeed yet leave IDPAGAMENTO null when the validator
						// reports a status other than "EnviadoAoValidador"; the id then went to
						// the local fields, and the fiscal response is not requested.
						if (item.IDPAGAMENTO is null)
                        {
                            return new SingleResponse<string>(false, "Impossível obter a resposta fiscal do pagamento.");
                        }

                        var respRespostaFiscal = await SolicitarRespostaFiscalAsync(item.CODIGO);
						if (!respRespostaFiscal.Success)
						{
                            return respRespostaFiscal;
                        }
                    }
                }

                return new SingleResponse<string>(true, "Ação FinalizarProcessoFscal executada com sucesso!");
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<string>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<string>(ex);
            }
        }
        #endregion

        /// <summary>
        /// Obtém a informação do Danfe.
        /// </summary>
        /// <param name="nfce"><see cref="NFCE"/> associado.</param>
        private string ObterDanfe(NFCE nfce)
        {
            // The DANFE text is requested for the note's access key and the company CNPJ. CDATA
            // wrapping keeps its characters from being read as markup when it is embedded in the
            // generated content.
            var consSat = new ConsultaChaveModel
            {
                Cnpj = config.CNPJ,
                ChaveAcesso = nfce.CHAVEACESSO
            };

            string caminhoServidor = confignfce.RecuperarCaminhoServidor();
            // A separate NeverStop client is built for this call on the same server path used by
            // NeverStopUtil.
            var solic = new NeverStop(caminhoServidor);
            string danfe = solic.SolicitarConteudoNota(consSat, "TEXTO");
            var sbDanfe = RemoverQuebraLinha(danfe);

            return $"<![CDATA[ {sbDanfe} ]]>";
        }

        /// <summary>
        /// Remove as quebras de linha do texto.
        /// </summary>
        /// <param name="texto">Texto a ser limpo.</param>
        /// <returns>Retorna o texto limpo.</returns>
        private string RemoverQuebraLinha(string texto)
        {
            // Splits on "\n" and drops empty lines. Each line loses accents and non-ASCII
            // characters and is right-padded with spaces to 48 characters, and then all lines are
            // joined into one string. For example, "TOTAL" becomes "TOTAL" plus 43 spaces. Lines
            // longer than 48 characters are kept whole.
            string[] linhasDanfe = texto.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            var temp = "";
            var sbDanfe = new StringBuilder();
            foreach (var linha in linhasDanfe)
            {
                temp = linha.RemoverAcentuacao().RemoverNaoAscii();
                if (temp.Length < 48)
                {
                    temp += new string(' ', 48 - temp.Length);
                }

                sbDanfe.Append(temp);
            }

            return sbDanfe.ToString();
        }

		#region .--  Métodos de Criação da Entidade  --.
		/// <summary>
		/// Cria uma solicitação de pagamento para a nota pelo teclado.
		/// </summary>
		/// <param name="meio">Meio de pagamento.</param>
		/// <param name="codPedido">Código do pedido a ser associado.</param>
		/// <param name="valor">Valor da venda.</param>
		/// <param name="codPos">Código do POS.</param>
		public SingleResponse<int> CriarSolicitacao(MeiosPagamento meio, int codPedido, decimal valor, int? codPos)
        {
            // Creates and saves a request with no ids set and returns its new CODIGO. Any failure,
            // including a null codPos, is logged and returned as "Erro ao criar solicitação."
            SingleResponse<int> resp;
            try
            {
                //CRIA A ENTIDADE E CONFIGURA AS PROPRIEDADES.
                var solicPgtoFiscal = Db.SOLICPAGAMENTOFISCAL.Create();
                solicPgtoFiscal.DATAHORA = DateTime.Now;
                solicPgtoFiscal.CODPEDIDO = codPedido;

                // Only in the Homologacao or Desenvolvimento environments and only for cash, a
                // random "SerialPOS" from 1000 to 9998 is written to OBSERVACAO, since the upper
                // bound of Random.Next is exclusive.
                if (confignfce.AMBIENTE.In((short)CALVONO.Common.Fiscal.TiposAmbiente.Homologacao, (short)CALVONO.Common.Fiscal.TiposAmbiente.Desenvolvimento) &&
                    meio == MeiosPagamento.Dinheiro)
                {
                    var random = new Random();
                    int serial = random.Next(1000, 9999);
                    var obs = new ChaveValor(null);
                    obs.Adicionar("SerialPOS", serial);
                    solicPgtoFiscal.OBSERVACAO = obs.ToString();
                }

                solicPgtoFiscal.VALOR = valor;
                // Reading Value on a null codPos throws InvalidOperationException. The catch below
                // turns it into a failed response before anything is saved.
                solicPgtoFiscal.CODPOS = codPos.Value; //NÃO É POSSÍVEL GRAVAR NULO POIS HAVERÁ FALHA POIS É CHAVE ESTRANGEIRA NO BANCO DE DADOS.
                solicPgtoFiscal.IDPAGAMENTO = null;
                solicPgtoFiscal.IDPAGAMENTOLOCAL = null;
                solicPgtoFiscal.IDRESPOSTAFISCAL = null;
                // VALORICMS stores the summed ICMS calculation base of the whole order, not of
                // this request's value alone.
                solicPgtoFiscal.VALORICMS = CalcularBase(solicPgtoFiscal.CODPEDIDO);

                Db.SOLICPAGAMENTOFISCAL.Add(solicPgtoFiscal);
                // CODIGO is read after SaveChanges, when the database has assigned the key.
                Db.SaveChanges();
                resp = new SingleResponse<int>(solicPgtoFiscal.CODIGO);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new SingleResponse<int>(ex, "Erro ao criar solicitação.");
            }
            return resp;
        }

		/// <summary>
		/// The calculator is given a null logger and shares this Db context.
		/// </summary>
		private decimal CalcularBase(int codPedido)
		{
            var srv = new CalculadoraFiscalService(null, Db);
            return srv.SomarBaseCalculoIcms(codPedido);
		}

        /// <summary>
        /// Verifica se possui pagamentos não finalizados com o POS.
        /// </summary>
        /// <param name="codPedido">Código do pedido a ser verificado.</param>
        /// <returns>Retorna o código da solicitação sem pagamento.</returns>
        public SingleResponse<int?> VerificarPagamentosNaoFinalizados(int codPedido)
        {
            // Returns the request of the order with the lowest CODIGO that has no payment, or null
            // when every request has one or the order has none.
            SingleResponse<int?> resp;
            try
            {
                int? solpgtocod = null;

                foreach (var solpgto in Db.SOLICPAGAMENTOFISCAL.Include("PAGAMENTOS")
                                                            .Where(r => r.CODPEDIDO == codPedido)
                                                            .OrderBy(r => r.CODIGO)
                                                            .ToList())
                {
                    //VERIFICA SE POSSUI PAGAMENTOS NÃO FINALIZADOS.
                    var lstpgto = solpgto.PAGAMENTOS;
                    if (lstpgto.Count() == 0)
                    {
                        solpgtocod = solpgto.CODIGO;
                        break;
                    }
                }
                resp = new SingleResponse<int?>(solpgtocod);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new SingleResponse<int?>(ex, "Erro ao verificar pagamentos não finalizados.");
            }

            return resp;
        }

        /// <summary>
        /// Seleciona a entidade no banco de dados.
        /// </summary>
        /// <param name="codigo">Código da solicitação.</param>
        public SingleResponse<SolicitacaoPagamentoViewModel> SelecionarSolicitacao(int codigo)
        {
            SingleResponse<SolicitacaoPagamentoViewModel> resp;
            try
            {
                var ent = Db.SOLICPAGAMENTOFISCAL.Include("PAGAMENTOS").Where(r => r.CODIGO == codigo).FirstOrDefault();
                if (ent == null)
                {
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codigo));
                }

                // MeioPagamento is always reported as Pos, whatever OBSERVACAO or the payments
                // hold. The flags only tell whether the ids and payments exist, not their values.
                var solicitacaoPagamentoViewModel = new SolicitacaoPagamentoViewModel
                {
                    Codigo = ent.CODIGO,
                    CodigoPedido = ent.CODPEDIDO,
                    Valor = ent.VALOR,

                    MeioPagamento = MeiosPagamento.Pos,
                    CodigoPos = ent.CODPOS,
                    PossuiIDPagamento = ent.IDPAGAMENTO.HasValue,
                    PossuiIDPagamentoLocal = ent.IDPAGAMENTOLOCAL.HasValue,
                    PossuiPagamento = ent.PAGAMENTOS.Count() > 0
                };

                resp = new SingleResponse<SolicitacaoPagamentoViewModel>(solicitacaoPagamentoViewModel);
            }
            catch (RuleValidationException rve)
            {
                // A missing code is logged as an error with the formatted "not found" message and
                // returned as a plain failure without an exception attached.
                Logger?.WriteError(rve.Message);
                resp = new SingleResponse<SolicitacaoPagamentoViewModel>(false, rve.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new SingleResponse<SolicitacaoPagamentoViewModel>(ex, "Erro ao selecionar solicitação.");
            }
            return resp;
        }
        #endregion

    }  
}
