/*
 * Stores and reads TEF card and Pix transaction records in the TEFTRANPAYGO table through the
 * inherited Db context, serving as an ITransacaoRepository. Inicializar must run before Inserir,
 * RegistrarCancelamento, Atualizar or RegistrarPagamento, because the constructor leaves the
 * helper services null. Every write goes through InternalSave, which picks insert or update from
 * the record's CODIGO. Reads map rows to TefTransacao through Converter, or to TefTransacaoDto
 * through ConverterDto for PesquisarAsync. A cancellation is linked to its original through
 * CODIGOESTORNO, and errors are mostly returned inside response objects rather than thrown.
 */
using ElginWLib.Enums;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.Services.Financeiro;
using Consumer.TefAbstractions;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Tef
{
    /// <summary>
    /// Uses Db, Logger, DbSettings and SrvCreator, which come from ServiceContext.
    /// </summary>
    public class TefTransacaoService : ServiceContext, ITransacaoRepository
    {
        #region CAMPOS

        /// <summary>
        /// Used only for ObterDataHoraServidor, so CRIADOEM, CONFIRMADOEM and ESTORNADOEM take the
        /// server's clock instead of the local machine's clock.
        /// </summary>
        DbService srvDb;

        /// <summary>
        /// Used by RegistrarPagamento to attach the built payment model to the order.
        /// </summary>
        PagamentoService srvPagamento;

        /// <summary>
        /// Used by RegistrarPagamento to turn the card brand text into an operator code for TEF
        /// payments.
        /// </summary>
        OperadoraCartaoService srvOperadoraCartao;

        /// <summary>
        /// Quantidade máxima de codigoestorno solicitados por consulta ao banco
        /// </summary>
        const int TAMANHO_LOTE_CANCELAMENTOS = 500;

        #endregion CAMPOS


        /// <summary>
        /// All three helpers share this context's Logger and Db, so their changes go through the
        /// same database context as the queries in this class.
        /// </summary>
        public override void Inicializar()
        {
            srvDb = new DbService(Logger, Db);
            srvPagamento = new PagamentoService(Logger, Db);
            srvOperadoraCartao = new OperadoraCartaoService(Logger, Db);
        }

        public TefTransacaoService()
        {
        }

        
        #region PRIVADOS

        /// <summary>
        /// The second argument is compared with REFTRANSACAOLOCAL, not with CODIGOAUTORIZACAO. When
        /// no row matches, this returns a successful response whose Model is null, so callers test
        /// both Success and Model. The query tracks its result, which lets Atualizar edit the
        /// entity and save it through InternalSave.
        /// </summary>
        SingleResponse<TEFTRANPAYGO> InternalFind(string pontoCaptura, string codigoAutorizacao)
        {
            SingleResponse<TEFTRANPAYGO> response = null;

            try
            {
                response = new SingleResponse<TEFTRANPAYGO>(
                    Db.TEFTRANPAYGO
                        .Where(r =>
                            r.PONTOCAPTURA == pontoCaptura
                            && r.REFTRANSACAOLOCAL == codigoAutorizacao
                        ).FirstOrDefault()
                );
            }
            catch (Exception e)
            {
                response = new SingleResponse<TEFTRANPAYGO>(
                    false,
                    PadraoRes.ErroAoSelecionar + Environment.NewLine + e.Message
                );
            }

            return response;
        }

        SingleResponse<long> InternalSave(TEFTRANPAYGO item)
        {
            SingleResponse<long> response = null;

            try
            {
                // The key decides the state. CODIGO 0 marks the row for insert, and any other
                // value marks the whole row for update. So Inserir called with a model whose ID is
                // nonzero overwrites the row that has that key instead of adding a new row.
                Db.Entry(item).State = item.CODIGO == 0
                    ? System.Data.Entity.EntityState.Added
                    : System.Data.Entity.EntityState.Modified;
                Db.SaveChanges();

                // CODIGO is read after SaveChanges, so a newly added row returns the key it holds
                // once it is saved.
                response = new SingleResponse<long>(
                    true,
                    PadraoRes.SalvoComSucesso
                )
                {
                    Model = item.CODIGO
                };

            }
            catch (Exception e)
            {
                // The null-conditional chain adds the text of the inner exception's own inner
                // exception. It adds nothing when either level is missing.
                response = new SingleResponse<long>(
                    false,
                    PadraoRes.ErroAoSalvar + Environment.NewLine + e.Message + e.InnerException?.InnerException?.ToString()
                );
            }

            return response;
        }

        /// <summary>
        /// Copies the columns onto the TefTransacao. STATUS, CONFIRMADOEM, TIPOCONFIRMACAO and
        /// CODIGOESTORNO are not copied, so those properties keep their default values in the
        /// result.
        /// </summary>
        TefTransacao Converter(TEFTRANPAYGO tran)
        {
            var transacao = new TefTransacao
            {
                ID = tran.CODIGO,
                PontoCaptura = tran.PONTOCAPTURA,
                Operacao = tran.OPERACAO,
                RequerConfirmacao = tran.REQUERCONFIRMACAO,
                NomeProvedor = tran.NOMEPROVEDOR,
                IDEstabelecimento = tran.IDESTABELECIMENTO,
                RefTransacaoLocal = tran.REFTRANSACAOLOCAL,
                RefTransacaoPayGo = tran.REFTRANSACAOPAYGO,
                RefTransacaoProvedor = tran.REFTRANSACAOPROVEDOR,
                CodigoAutorizacao = tran.CODIGOAUTORIZACAO,
                Momento = tran.MOMENTO,
                Valor = tran.VALOR,
                CartaoTipo = tran.CARTAOTIPO,
                CartaoNome = tran.CARTAONOME,
                Mensagem = tran.MENSAGEM,
                RefTransacaoLocalOrig = tran.REFTRANSACAOLOCALORIG,
                CodigoParceiro = tran.CODIGOPARCEIRO,
                CriadoEm = tran.CRIADOEM,
                CodigoAdquirente = tran.CODIGOADQUIRENTE,
                NomeProduto = tran.NOMEPRODUTO,
                TipoTransacao = tran.TIPOTRANSACAO,
                EstornadoEm = tran.ESTORNADOEM,
            };

            return transacao;
        }

        #endregion PRIVADOS

        #region ITransacaoRepository
        /// <summary>
        /// A missing key is thrown as RuleValidationException and caught right away, so the caller
        /// gets a failed response built from that exception and never sees it thrown.
        /// </summary>
        public SingleResponse<TefTransacao> Selecionar(long codigo)
        {
            SingleResponse<TefTransacao> response;

            try
            {
                var tran = Db.TEFTRANPAYGO
                        .Where(r => r.CODIGO == codigo).FirstOrDefault();

                if (tran == null)
                    throw new RuleValidationException($"Item {codigo} não localizado.");

                response = new SingleResponse<TefTransacao>(Converter(tran));
            }
            catch (Exception e)
            {
                response = new SingleResponse<TefTransacao>(e);
            }

            return response;
        }

        /// <summary>
        /// Busca por referência da transação
        /// </summary>
        /// <param name="pontoCaptura"></param>
        /// <param name="codigoAutorizacao"></param>
        /// <returns></returns>
        public SingleResponse<TefTransacao> Selecionar(string pontoCaptura, string codigoAutorizacao)
        {
            SingleResponse<TefTransacao> response = null;

            // Unlike Selecionar(long), a row that is not found is not turned into a validation
            // error. The InternalFind response, with its null Model, is converted and passed back.
            var tran = InternalFind(pontoCaptura, codigoAutorizacao);
            if (!tran.Success || tran.Model == null)
            {
                response = tran.ToSingleResponse<TefTransacao>();
                return response;
            }

            try
            {
                response = new SingleResponse<TefTransacao>(Converter(tran.Model));
            }
            catch (Exception e)
            {
                response = new SingleResponse<TefTransacao>(e);
            }

            return response;
        }


        /// <summary>
        /// Listar transações pendentes de confirmação
        /// </summary>
        /// <param name="pontoCaptura">Chave para filtrar as transações</param>
        public ListResponse<TefTransacao> ListarPendentes(string pontoCaptura)
        {
            ListResponse<TefTransacao> response = null;

            List<TefTransacao> list = null;

            try
            {
                // A row is pending when it requires confirmation ("1") and CONFIRMADOEM is still
                // null. ConverterDto's Pendente flag and the Pendentes filter in PesquisarAsync
                // use the same rule. Atualizar with status Estornado sets only ESTORNADOEM, so
                // such a row still matches here.
                var entities = Db.TEFTRANPAYGO
                    .Where(r =>
                        r.PONTOCAPTURA == pontoCaptura
                        && r.REQUERCONFIRMACAO == "1"
                        && r.CONFIRMADOEM == null
                ).ToList();

                list = new List<TefTransacao>();
                foreach (var item in entities)
                {
                    var transacao = Converter(item);

                    list.Add(transacao);
                }

                response = new ListResponse<TefTransacao>(list);
            }
            catch (Exception e)
            {
                response = new ListResponse<TefTransacao>(e, "Ocorreu um erro ao listar transações pendentes.");
            }


            return response;
        }

        /// <summary>
        /// Página 02
        /// 
        /// Todo repositório deve implementar uma forma de salvar a transação. 
        /// </summary>
        public SingleResponse<long> Inserir(TefTransacao model)
        {
            // When the model has no acquirer code, one is resolved from the CNPJ and provider
            // name. This may create a new acquirer record before the transaction itself is saved.
            if (model.CodigoAdquirente == null)
                model.CodigoAdquirente = ResolverAdquirente(model.CnpjAdquirente, model.NomeProvedor);

            // The database server's time becomes CRIADOEM. The newest-sale queries and the period
            // filter in PesquisarAsync sort and filter on this column.
            var dh = srvDb.ObterDataHoraServidor();
            // ESTORNADOEM and CODIGOESTORNO are not set here. In this class they are written only
            // by RegistrarCancelamento and Atualizar.
            var item = new TEFTRANPAYGO
            {
                CODIGO = model.ID,
                CRIADOEM = dh,
                PONTOCAPTURA = model.PontoCaptura,
                OPERACAO = model.Operacao,
                REQUERCONFIRMACAO = model.RequerConfirmacao,
                NOMEPROVEDOR = model.NomeProvedor,
                IDESTABELECIMENTO = model.IDEstabelecimento,
                REFTRANSACAOLOCAL = model.RefTransacaoLocal,
                REFTRANSACAOPAYGO = model.RefTransacaoPayGo,
                REFTRANSACAOPROVEDOR = model.RefTransacaoProvedor,
                CODIGOAUTORIZACAO = model.CodigoAutorizacao,
                MOMENTO = model.Momento,
                VALOR = model.Valor,
                CARTAOTIPO = model.CartaoTipo,
                CARTAONOME = model.CartaoNome,
                MENSAGEM = model.Mensagem,
                REFTRANSACAOLOCALORIG = model.RefTransacaoLocalOrig,
                CODIGOPARCEIRO = model.CodigoParceiro,
                CONFIRMADOEM = model.ConfirmadoEm,
                STATUS = model.Status,
                TIPOCONFIRMACAO = model.TipoConfirmacao,
                CODIGOADQUIRENTE = model.CodigoAdquirente,
                NOMEPRODUTO = model.NomeProduto,
                TIPOTRANSACAO = model.TipoTransacao,
            };

            // With model.ID 0 this adds a row, and the response's Model holds the new CODIGO.
            return InternalSave(item);
        }

        /// <summary>
        /// Returns null when both values are blank. Otherwise it looks for an existing acquirer by
        /// CNPJ or code. If none is found, it saves a new acquirer with both values and returns the
        /// Model of the save response. The acquirer service comes from a new ServiceFactory built
        /// on Logger and DbSettings, not from this class's Db.
        /// </summary>
        private int? ResolverAdquirente(string cnpj, string sigla)
        {
            if (string.IsNullOrWhiteSpace(cnpj) && string.IsNullOrWhiteSpace(sigla))
                return null;

            IServiceFactory factory = new ServiceFactory(Logger, DbSettings);
            var service = factory.CriarTefAdquirenteService(null);

            var found = service.RetornarAdquirentePorCnpjOuSigla(cnpj, sigla);

            if (found.Success && found.Model != null)
                return found.Model.Codigo;

            // Inserir passes NomeProvedor as the code, so a new acquirer is registered under the
            // provider name.
            var dto = new Consumer.ServiceAbstractions.Services.Financas.TefAdquirente.TefAdquirenteDto
            {
                Sigla = sigla,
                Cnpj  = cnpj
            };

            var saved = service.Salvar(dto);

            return saved.Model;
        }

        /// <summary>
        /// Página 02
        /// 
        /// Quando for realizado um cancelamento de venda, a viewControll deverá
        /// obter o pagamento relacionado através do método <see cref="Selecionar(string, string)"/>
        /// e chamar este método passando código do pagamento original e da nova transação.
        /// </summary>
        /// <returns></returns>
        public IExecutionResponse RegistrarCancelamento(long codigoTransacaoOriginal, long codigoTransacaoCancelamento)
        {
            IExecutionResponse response;

            try
            {
                // This is a tracked query, so the changes below are saved in place by InternalSave
                // with state Modified. The cancellation code is stored as given and is not checked
                // against the table.
                var tran = Db.TEFTRANPAYGO
                    .Where(r => r.CODIGO == codigoTransacaoOriginal)
                    .FirstOrDefault();

                if (tran == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codigoTransacaoOriginal));

                // Marks the original as reversed, stamps the server time and points CODIGOESTORNO
                // at the cancelling transaction. ObterCodigoCancelamento later follows this link
                // to show the cancellation's authorization code.
                tran.STATUS = (short)StatusTransacao.Estornado;
                tran.ESTORNADOEM = srvDb.ObterDataHoraServidor();
                tran.CODIGOESTORNO = codigoTransacaoCancelamento;

                response = InternalSave(tran).ToExecutionResponse();
            }
            catch (Exception e)
            {
                response = new ExecutionResponse(e);
            }

            return response;
        }

        /// <summary>
        /// Página 02
        /// 
        /// Atualiza uma transação de confirmação ou estorno.
        /// 
        /// Passe a partir da model retornada por IBMP10Processador(footer) na propriedade transação.
        /// </summary>
        public IExecutionResponse Atualizar(string pontoCaptura, TefAtualizacaoTransacao atualizacao)
        {
            IExecutionResponse response;

            SingleResponse<TEFTRANPAYGO> sr;
            TEFTRANPAYGO entity;

            // One timestamp is taken before both updates, so the current and the original
            // transaction get the same confirmation or reversal time.
            var dh = srvDb.ObterDataHoraServidor();

            // When the current transaction cannot be found, the lookup response itself is returned
            // as the execution result and nothing is saved.
            sr = InternalFind(pontoCaptura, atualizacao.TranAtual.ReferenciaTransacaoLocal);
            if (!sr.Success || sr.Model == null)
                return sr;

            entity = sr.Model;

            // The date column follows the status. Confirmado fills CONFIRMADOEM, Estornado fills
            // ESTORNADOEM, and any other status leaves both dates as they were.
            entity.STATUS = (short)atualizacao.TranAtual.Status;
            entity.TIPOCONFIRMACAO = atualizacao.TranAtual.TipoConfirmacao;

            if (atualizacao.TranAtual.Status == StatusTransacao.Confirmado)
                entity.CONFIRMADOEM = dh;
            else if (atualizacao.TranAtual.Status == StatusTransacao.Estornado)
                entity.ESTORNADOEM = dh;

            // The current transaction is saved before the original is looked up. A failure in the
            // second half does not undo this first save.
            response = InternalSave(entity).ToExecutionResponse();
            if(atualizacao.TranOriginal == null)
                return response;

            sr = InternalFind(pontoCaptura, atualizacao.TranOriginal.ReferenciaTransacaoLocal); // tran para atualizar

            if (!sr.Success || sr.Model == null)
            {
                response = sr.ToExecutionResponse();
                return response;
            }

            // The current transaction's key is kept before entity is switched to the original,
            // because it becomes the original's CODIGOESTORNO.
            var codigoTranAtual = entity.CODIGO;
            entity = sr.Model;

            entity.STATUS = (short)atualizacao.TranOriginal.Status;
            entity.CODIGOESTORNO = codigoTranAtual; // utilizado para referenciar a tran de confirmacao/estorno

            if (atualizacao.TranOriginal.Status == StatusTransacao.Confirmado)
                entity.CONFIRMADOEM = dh;
            else if (atualizacao.TranOriginal.Status == StatusTransacao.Estornado)
                entity.ESTORNADOEM = dh;

            response = InternalSave(entity).ToExecutionResponse();
            return response;
        }

        /// <summary>
        /// Loads the TEF transaction, builds a PagamentoInfoModel from the transaction columns and
        /// the payment definitions, and hands it to PagamentoService.AdicionarPagamento, whose
        /// response is returned. A missing transaction or a failed operator lookup is thrown as
        /// ResponseException, and its message becomes the failed response.
        /// </summary>
        public SingleResponse<int> RegistrarPagamento(long codTransacao, ITefDefinicoesPagamento pgDef)
        {
            
            SingleResponse<int> response = null;

            try
            {
                // seleciona transação
                TEFTRANPAYGO tran = Db.TEFTRANPAYGO
                    .Where(r => r.CODIGO == codTransacao)
                    .FirstOrDefault();

                if (tran == null)
                    throw new ResponseException(string.Format(PadraoRes.NaoLocalizado, codTransacao));

                // insere pagamento em pedido

                PagamentoInfoModel model = null;

                // A null or empty TipoTransacao is treated the same as TipoTransacaoTEF.Tef. Only
                // this branch looks up the card operator from the brand. The other branch takes
                // OperadoraCartao from pgDef and labels the note with TipoTransacaoTEF.Pix.
                if (pgDef.TipoTransacao == TipoTransacaoTEF.Tef || string.IsNullOrEmpty(pgDef.TipoTransacao))
                {
                    model = new PagamentoInfoModel
                    {
                        CodigoCaixa = pgDef.CodigoCaixa,
                        CodigoPedido = pgDef.CodigoPedido,
                        CodigoFormaPagamento = pgDef.CodigoFormaPagamento,
                        Valor = pgDef.Valor,
                        NroParcelas = (short)pgDef.NumeroParcelas,
                        NumeroAutorizacao = tran.CODIGOAUTORIZACAO,
                        NsuTransacao = CALVONO.Common.Helper.ToInt64OrNull(tran.REFTRANSACAOPROVEDOR),
                        Adquirente = tran.NOMEPROVEDOR?.Trim(),
                        Bandeira = tran.CARTAONOME?.Trim(),
                        Observacao = MontarObservacao(TipoTransacaoTEF.Tef, pgDef.Observacao),
                        CodSolicPagtoFiscal = null,
                        CodTefTranPayGo = tran.CODIGO,
                        IntegradoAutomacao = true,
                    };

                    // Ajusta e obtem código da operadora
                    if (model.Bandeira != null)
                    {
                        // Only the first word of the brand is kept, for example "ABC DEF" becomes
                        // "ABC". RemoveEmptyEntries skips repeated spaces, and a null CARTAONOME
                        // skips this step, so the lookup below receives null.
                        string[] texto = model.Bandeira.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                        if (texto.Length >= 1)
                            model.Bandeira = texto[0];
                    }
                    // A failed lookup aborts the whole payment through ResponseException. On
                    // success, the returned code is stored as the operator.
                    var responseOp = srvOperadoraCartao.RetornarCodigoOperadoraCartao(model.Bandeira, true);
                    if (!responseOp.Success)
                        throw new ResponseException(responseOp);

                    model.OperadoraCartao = responseOp.Model;
                }
                else
                {
                    model = new PagamentoInfoModel
                    {
                        CodigoCaixa = pgDef.CodigoCaixa,
                        CodigoPedido = pgDef.CodigoPedido,
                        CodigoFormaPagamento = pgDef.CodigoFormaPagamento,
                        OperadoraCartao = pgDef.OperadoraCartao,
                        Valor = pgDef.Valor,
                        NroParcelas = (short)pgDef.NumeroParcelas,
                        NumeroAutorizacao = tran.CODIGOAUTORIZACAO,
                        NsuTransacao = CALVONO.Common.Helper.ToInt64OrNull(tran.REFTRANSACAOPROVEDOR),
                        Adquirente = tran.NOMEPROVEDOR?.Trim(),
                        Bandeira = tran.CARTAONOME?.Trim(),
                        Observacao = MontarObservacao(TipoTransacaoTEF.Pix, pgDef.Observacao),
                        CodSolicPagtoFiscal = null,
                        CodTefTranPayGo = tran.CODIGO,
                        IntegradoAutomacao = true,
                    };
                }

                response = srvPagamento.AdicionarPagamento(model);
            }
            catch (ResponseException e)
            {
                // ResponseException messages are passed through as they are. Any other exception
                // gets the save-error prefix plus its innermost message.
                response = new SingleResponse<int>(false, e.Message);
            }
            catch (Exception e)
            {
                response = new SingleResponse<int>(false, PadraoRes.ErroAoSalvar + Environment.NewLine + e.GetInnerMostExceptionMessage());
            }

            return response;
        }

        /// <summary>
        /// Prefixes the operator's note with the transaction type. For type "X" and note " abc ",
        /// the result is "X - abc". A null or blank note returns just "X".
        /// </summary>
        internal static string MontarObservacao(string tipoTransacao, string observacaoOperador)
        {
            if (string.IsNullOrWhiteSpace(observacaoOperador))
                return tipoTransacao;

            return tipoTransacao + " - " + observacaoOperador.Trim();
        }

        /// <summary>
        /// Seleciona a última transação de venda baseado em um ponto de captura
        /// e que não foi estornada
        /// </summary>
        /// <param name="pontoCaptura"></param>
        /// <returns></returns>
        public SingleResponse<TefTransacao> SelecionarUltimaTransacaoVenda(string pontoCaptura)
        {
            SingleResponse<TefTransacao> response;

            try
            {
                // Finds sales by a substring match on OPERACAO, skips rows with a reversal date
                // and keeps the newest by CRIADOEM. Take(1) before FirstOrDefault does not change
                // the result. When two rows share the same CRIADOEM, the database decides which
                // one comes back.
                var tran = Db.TEFTRANPAYGO.AsNoTracking()
                    .Where(r =>
                       r.PONTOCAPTURA == pontoCaptura
                       && r.ESTORNADOEM == null
                       && r.OPERACAO.Contains("Cartao Vender")
                    )
                    .OrderByDescending(r => r.CRIADOEM)
                    .Take(1)
                    .FirstOrDefault();

                if (tran == null)
                    throw new RuleValidationException($"Última transação de venda não localizada.");

                response = new SingleResponse<TefTransacao>(Converter(tran));
            }
            catch (Exception e)
            {
                response = new SingleResponse<TefTransacao>(e);
            }

            return response;
        }

        /// <summary>
        /// Seleciona a transação de venda mais recente do ponto de captura,
        /// sem restrição de data — para uso em reimpressão de comprovante.
        /// </summary>
        public SingleResponse<TefTransacao> SelecionarUltimaVendaParaReimpressao(string pontoCaptura)
        {
            SingleResponse<TefTransacao> response;

            try
            {
                // Same as SelecionarUltimaTransacaoVenda but without the ESTORNADOEM filter, so a
                // sale that was already reversed can still be returned for reprinting.
                var tran = Db.TEFTRANPAYGO.AsNoTracking()
                    .Where(r =>
                       r.PONTOCAPTURA == pontoCaptura
                       && r.OPERACAO.Contains("Cartao Vender")
                    )
                    .OrderByDescending(r => r.CRIADOEM)
                    .FirstOrDefault();

                if (tran == null)
                    throw new RuleValidationException("Última transação de venda não localizada.");

                response = new SingleResponse<TefTransacao>(Converter(tran));
            }
            catch (Exception e)
            {
                response = new SingleResponse<TefTransacao>(e);
            }

            return response;
        }

        /// <summary>
        /// Seleciona a venda mais recente, não estornada, que continua cancelável na Elgin.
        /// </summary>
        public SingleResponse<TefTransacao> SelecionarUltimaVendaCancelavel(string pontoCaptura)
        {
            IReadOnlyCollection<string> vendas;
            SingleResponse<TefTransacao> response;

            try
            {
                // Operations must equal one of the keys from
                // TefOperacoes.ObterVendasCancelaveisElgin exactly, instead of containing a
                // substring. Contains on the in-memory collection becomes an IN list in the query.
                vendas = TefOperacoes.ObterVendasCancelaveisElgin();
                var tran = Db.TEFTRANPAYGO.AsNoTracking()
                    .Where(r =>
                       r.PONTOCAPTURA == pontoCaptura
                       && r.ESTORNADOEM == null
                       && vendas.Contains(r.OPERACAO)
                    )
                    .OrderByDescending(r => r.CRIADOEM)
                    .FirstOrDefault();

                if (tran == null)
                    throw new RuleValidationException("Última transação de venda não localizada.");

                response = new SingleResponse<TefTransacao>(Converter(tran));
            }
            catch (Exception e)
            {
                response = new SingleResponse<TefTransacao>(e);
            }

            return response;
        }

        /// <summary>
        /// Seleciona a venda Elgin do ponto informado pelo seu NSU ou código de autorização.
        /// </summary>
        public ListResponse<TefTransacao> SelecionarTransacaoVenda(string pontoCaptura, string nsutransacao)
        {
            try
            {
                // Returns every matching sale, newest CODIGO first. A blank or all-zero NSU gives
                // an empty list rather than an error.
                return new ListResponse<TefTransacao>(
                    PesquisarPorNsu(pontoCaptura, nsutransacao, TefOperacoes.ObterVendasCancelaveisElgin())
                );
            }
            catch (Exception e)
            {
                return new ListResponse<TefTransacao>(e, "Ocorreu um erro ao selecionar transações de venda.");
            }
        }

        /// <summary>
        /// Seleciona o cancelamento correspondente ao NSU informado no ponto específico.
        /// </summary>
        public SingleResponse<TefTransacao> SelecionarCancelamentoPorNsu(string pontoCaptura, string nsutransacao)
        {
            try
            {
                // Only operations of type Cancelamento are searched. The highest CODIGO among the
                // matches is returned, or a null model when nothing matches.
                var operacoes = TefOperacoes.ObterChaves(TefTiposOperacao.Cancelamento);
                return new SingleResponse<TefTransacao>(
                    PesquisarPorNsu(pontoCaptura, nsutransacao, operacoes).FirstOrDefault()
                );
            }
            catch (Exception e)
            {
                return new SingleResponse<TefTransacao>(e);
            }
        }

        /// <summary>
        /// Searches in two stages. The database first narrows candidates with a suffix match on the
        /// local reference or exact matches on the other three columns, and then NsuCorresponde
        /// keeps only exact matches in memory. For example, "000123" becomes "123". A local
        /// reference "0123" passes both stages, while "99123" passes the suffix test but is dropped
        /// unless another column equals "000123".
        /// </summary>
        List<TefTransacao> PesquisarPorNsu(string pontoCaptura, string nsutransacao, IEnumerable<string> operacoes)
        {
            // The search value is trimmed before comparing. An input that is null, blank or all
            // zeros gives an empty string here, and the method returns an empty list without
            // querying.
            var nsu = nsutransacao?.Trim() ?? string.Empty;
            var nsuSemZeros = nsu.TrimStart('0');
            if (nsuSemZeros == string.Empty)
                return new List<TefTransacao>();

            return Db.TEFTRANPAYGO.AsNoTracking()
                .Where(r =>
                    r.PONTOCAPTURA == pontoCaptura
                    && operacoes.Contains(r.OPERACAO)
                    && (
                        r.REFTRANSACAOLOCAL.EndsWith(nsuSemZeros)
                        || r.REFTRANSACAOPAYGO == nsu
                        || r.REFTRANSACAOPROVEDOR == nsu
                        || r.CODIGOAUTORIZACAO == nsu
                    )
                )
                .OrderByDescending(r => r.CODIGO)
                .ToList()
                .Where(r => NsuCorresponde(r, nsu))
                .Select(Converter)
                .ToList();
        }

        /// <summary>
        /// Compares the local reference after trimming it and removing its leading zeros, but
        /// compares the PayGo, provider and authorization columns with the trimmed NSU including
        /// its zeros. With NSU "00045", a local reference "45" matches, while a provider reference
        /// "45" does not.
        /// </summary>
        internal static bool NsuCorresponde(TEFTRANPAYGO transacao, string nsu)
        {
            var nsusemzeros = (nsu?.Trim() ?? string.Empty).TrimStart('0');
            if (nsusemzeros == string.Empty)
                return false;

            return transacao.REFTRANSACAOLOCAL?.Trim().TrimStart('0') == nsusemzeros
                || transacao.REFTRANSACAOPAYGO == nsu
                || transacao.REFTRANSACAOPROVEDOR == nsu
                || transacao.CODIGOAUTORIZACAO == nsu;
        }

        /// <summary>
        /// Matches the exact text against any of the four reference columns, with no trimming and
        /// no zero handling. There is no ordering, so when several rows match, the database decides
        /// which one is returned.
        /// </summary>
        public SingleResponse<TefTransacao> SelecionarTransacao(string pontoCaptura, string nsutransacao)
        {
            SingleResponse<TefTransacao> response;

            try
            {
                var tran = Db.TEFTRANPAYGO.AsNoTracking()
                    .Where(r =>
                       r.PONTOCAPTURA == pontoCaptura
                       && (r.REFTRANSACAOLOCAL == nsutransacao
                           || r.REFTRANSACAOPAYGO == nsutransacao
                           || r.REFTRANSACAOPROVEDOR == nsutransacao
                           || r.CODIGOAUTORIZACAO == nsutransacao
                       )
                    )
                    .FirstOrDefault();

                if (tran == null)
                    throw new RuleValidationException($"Transação TEF não localizada.");

                response = new SingleResponse<TefTransacao>(Converter(tran));
            }
            catch (Exception e)
            {
                response = new SingleResponse<TefTransacao>(e);
            }

            return response;
        }

        /// <summary>
        /// Finds the station by Helper.NomeEstacao and reads its PayGo configuration. It then saves
        /// that configuration again with the new capture point, keeping the configured directory.
        /// Any failure along the way is reduced to a failed response that carries only the
        /// exception message.
        /// </summary>
        public IExecutionResponse AtualizarPontoCapturaVenda(string pontoCaptura)
        {
            IExecutionResponse response;

            try
            {
                TefConfigService srvTefconfig = SrvCreator.CriarTefConfigService();

                // busca config na estação => contém o diretório da config TEF
                ESTACAO estacao = SrvCreator.CriarEstacaoService().Selecionar(Helper.NomeEstacao) ?? throw new Exception("Estação não econtrada!");
                var sigle = srvTefconfig.RetornarConfigPayGoEstacao(estacao.CODIGO);
                if (!sigle.Success)
                    throw new Exception(sigle.ErrorMessage);

                // salva nova config
                var model = new ConfigTefPayGoEstacaoViewModel
                {
                    CodigoEstacao = estacao.CODIGO,
                    PontoCaptura = pontoCaptura,
                    Diretorio = sigle.Model.Diretorio,
                };
                response = srvTefconfig.Salvar(model);
            }
            catch (Exception e)
            {
                response = new ExecutionResponse(false, e.Message);
            }

            return response;
        }

        /// <summary>
        /// For a cancellation row, CanceladoEm falls back to its own CONFIRMADOEM when ESTORNADOEM
        /// is empty. For any other row, it is only ESTORNADOEM. The dictionary must hold the
        /// authorization codes of the rows that CODIGOESTORNO points to, as
        /// ObterAutorizacoesCancelamentoAsync builds it.
        /// </summary>
        TefTransacaoDto ConverterDto(TEFTRANPAYGO tran, IDictionary<long, string> autorizacoesCancelamento)
        {
            var ehcancelamento = TefOperacoes.ObterTipo(tran.OPERACAO) == TefTiposOperacao.Cancelamento;

            var itemlista = new TefTransacaoDto
            {
                Codigo = tran.CODIGO,
                PontoCaptura = tran.PONTOCAPTURA,
                CriadoEm = tran.CRIADOEM,
                Operacao = tran.OPERACAO,
                OperacaoDescricao = TefOperacoes.ObterDescricao(tran.OPERACAO, tran.NOMEPRODUTO),
                RequerConfirmacao = tran.REQUERCONFIRMACAO == "1" ? true : false,
                NomeProvedor = tran.NOMEPROVEDOR,
                RefTranLocal = tran.REFTRANSACAOLOCAL,
                RefTranPayGo = tran.REFTRANSACAOPAYGO,
                RefTranProvedor = tran.REFTRANSACAOPROVEDOR,
                CodigoAutorizacao = tran.CODIGOAUTORIZACAO,
                Momento = tran.MOMENTO,
                Valor = tran.VALOR,
                CartaoNome = tran.CARTAONOME,
                Status = tran.STATUS,
                Pendente = false,
                TipoConfirmacao = tran.TIPOCONFIRMACAO,
                ConfirmadoEm = tran.CONFIRMADOEM,
                EstornadoEm = tran.ESTORNADOEM,
                CodigoTransacaoEstorno = tran.CODIGOESTORNO,
                CanceladoEm = tran.ESTORNADOEM ?? (ehcancelamento ? tran.CONFIRMADOEM : null),
                CodigoCancelamento = ObterCodigoCancelamento(tran, ehcancelamento, autorizacoesCancelamento),
                CodigoParceiro = tran.CODIGOPARCEIRO,
                CodigoAdquirente = tran.CODIGOADQUIRENTE,
                ValorTransacao = tran.VALOR.ToDecimalOrNullFromEnUs(2, true),
                NomeProduto = tran.NOMEPRODUTO,
                TipoTransacao = tran.TIPOTRANSACAO
            };

            // Uses the same pending rule as ListarPendentes, so the Pendente flag and the
            // Pendentes filter agree.
            if (tran.REQUERCONFIRMACAO == "1" && tran.CONFIRMADOEM == null)
            {
                itemlista.Pendente = true;
            }

            return itemlista;
        }

        /// <summary>
        /// A cancellation shows its own authorization code. A row that points to a cancellation
        /// shows that cancellation's authorization code. For example, CODIGOESTORNO 57 with entry
        /// 57→"A1" gives "A1". A missing or empty entry falls back to "57", and a row without
        /// CODIGOESTORNO gives null.
        /// </summary>
        static string ObterCodigoCancelamento(TEFTRANPAYGO tran, bool ehcancelamento, IDictionary<long, string> autorizacoesCancelamento)
        {
            if (ehcancelamento)
                return tran.CODIGOAUTORIZACAO;

            if (!tran.CODIGOESTORNO.HasValue)
                return null;

            return autorizacoesCancelamento.TryGetValue(tran.CODIGOESTORNO.Value, out var autorizacao) && !string.IsNullOrEmpty(autorizacao)
                ? autorizacao
                : tran.CODIGOESTORNO.ToString();
        }

        /// <summary>
        /// Starts the map from the rows already loaded, keyed by CODIGO. It then queries only the
        /// linked codes that are missing from the list, with each code requested once.
        /// </summary>
        async Task<Dictionary<long, string>> ObterAutorizacoesCancelamentoAsync(List<TEFTRANPAYGO> lista)
        {
            var resultado = lista.ToDictionary(r => r.CODIGO, r => r.CODIGOAUTORIZACAO);
            var codigos = lista
                .Where(r => r.CODIGOESTORNO.HasValue && !resultado.ContainsKey(r.CODIGOESTORNO.Value))
                .Select(r => r.CODIGOESTORNO.Value)
                .Distinct()
                .ToList();

            // Missing codes are fetched in batches of TAMANHO_LOTE_CANCELAMENTOS so that each IN
            // list stays bounded. For example, 1200 codes take three queries of 500, 500 and 200.
            for (var i = 0; i < codigos.Count; i += TAMANHO_LOTE_CANCELAMENTOS)
            {
                var lote = codigos.Skip(i).Take(TAMANHO_LOTE_CANCELAMENTOS).ToList();
                var cancelamentos = await Db.TEFTRANPAYGO.AsNoTracking()
                    .Where(r => lote.Contains(r.CODIGO))
                    .Select(r => new { r.CODIGO, r.CODIGOAUTORIZACAO })
                    .ToListAsync();

                foreach (var cancelamento in cancelamentos)
                    resultado[cancelamento.CODIGO] = cancelamento.CODIGOAUTORIZACAO;
            }

            return resultado;
        }

        /// <summary>
        /// Builds a predicate from the given filters and loads the matching rows untracked, newest
        /// CODIGO first. It then resolves the cancellation authorization codes in batches and
        /// converts each row with ConverterDto. Any failure returns a failed list response with a
        /// fixed message.
        /// </summary>
        public async Task<ListResponse<TefTransacaoDto>> PesquisarAsync(string pontoCaptura, Intervalo<DateTime> periodo, TefConfirmacaoTransacao confirmacao, string tipoTransacao)
        {
            ListResponse<TefTransacaoDto> response = null;

            List<TefTransacaoDto> list = null;

            try
            {
                System.Linq.Expressions.Expression<Func<TEFTRANPAYGO, bool>> expressao;

                // Only an empty string means "every capture point", and in that case rows with an
                // empty capture point are excluded. Any other value, null included, is compared by
                // equality.
                if (pontoCaptura != "")
                {
                    expressao = r => r.PONTOCAPTURA == pontoCaptura;
                }
                else
                {
                    expressao = r => r.PONTOCAPTURA != "";
                }

                // Each optional filter is added onto the predicate only when it is given. The
                // period includes both Inicio and Termino.
                if (periodo != null)
                    expressao = expressao.And(r => r.CRIADOEM >= periodo.Inicio && r.CRIADOEM <= periodo.Termino);

                // Confirmados also accepts rows whose STATUS is Confirmado even when they do not
                // require confirmation. Pendentes uses the same rule as ListarPendentes, and any
                // other option adds no filter.
                if (confirmacao == TefConfirmacaoTransacao.Confirmados)
                    expressao = expressao.And(r => (r.REQUERCONFIRMACAO == "1" && r.CONFIRMADOEM != null) || r.STATUS == (int)StatusTransacao.Confirmado);
                else if (confirmacao == TefConfirmacaoTransacao.Pendentes)
                    expressao = expressao.And(r => r.REQUERCONFIRMACAO == "1" && r.CONFIRMADOEM == null);

                // Only the exact text "SOMENTEVENDAS" restricts the result to the operation keys
                // of type Venda. Any other value leaves all operation types in.
                if(tipoTransacao == "SOMENTEVENDAS")
                {
                    var vendas = TefOperacoes.ObterChaves(TefTiposOperacao.Venda);
                    expressao = expressao.And(r => vendas.Contains(r.OPERACAO));
                }

                var lista = await Db.TEFTRANPAYGO.AsNoTracking()
                    .Where(expressao)
                    .OrderByDescending(r => r.CODIGO) // a ordem é o CODIGO
                    .ToListAsync();

                // Codes are resolved after the main query so that all rows share one lookup,
                // instead of one query per row.
                var autorizacoesCancelamento = await ObterAutorizacoesCancelamentoAsync(lista);

                list = new List<TefTransacaoDto>();
                foreach (var item in lista)
                {
                    var itemLista = ConverterDto(item, autorizacoesCancelamento);

                    list.Add(itemLista);
                }

                response = new ListResponse<TefTransacaoDto>(list);
            }
            catch (Exception e)
            {
                response = new ListResponse<TefTransacaoDto>(e, "Ocorreu um erro ao listar transações.");
            }


            return response;
        }

        /// <summary>
        /// Builds one pair for each TefConfirmacaoTransacao value. The key is the enum name and the
        /// value is its description from EnumHelper. The order follows Enum.GetValues, which sorts
        /// by the underlying numeric value.
        /// </summary>
        public List<KeyValuePair<string,string>> RetornarOpcoesFiltroConfirmacao()
        {
            List<KeyValuePair<string,string>> data = new List<KeyValuePair<string, string>>();

            foreach (TefConfirmacaoTransacao wei in Enum.GetValues(typeof(TefConfirmacaoTransacao)))
            {
                var item = new KeyValuePair<string, string>(wei.ToString(), EnumHelper.GetDescription<TefConfirmacaoTransacao>(wei));
                data.Add(item);
            }
            return data;
        }



        #endregion
    }
}
