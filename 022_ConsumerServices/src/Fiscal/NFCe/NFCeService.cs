/*
 * Reads NFC-e records and orders pending fiscal emission from the database context and wraps the
 * results in response objects. Inicializar must run before the query methods, since it loads the
 * NFC-e configuration and the station code and builds the helper services that share the same Db
 * context. The listing methods build an IQueryable step by step, then run it once and project each
 * row into a DTO. They catch failures from the database or query translation and return them as
 * unsuccessful responses, while failures raised before the try blocks reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Consumer.Data.Context;
using CALVONO.Common;
using CALVONO.Common.Fiscal;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Progress;
using Consumer.CommonObjects.Responses;
using Consumer.Db.Firebird.EF;
using Consumer.Services.Geral;
using Consumer.Services.Fiscal.Info;
using Consumer.Services.Pedido;
using CALVONO.Common.Extensions;
using System.Linq.Expressions;
using MelvoLix.NFCe;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.Fiscal.NFCe
{
    public partial class NFCeService : ServiceContext, INotifyProgress, INotifyProgress<ProgressData>
    {
        #region Construtores       

        /// <summary>
        /// Both constructors pass their arguments straight to ServiceContext, which owns the Db
        /// context used below.
        /// </summary>
        public NFCeService(ILogger logger, Consumer.Common.Db.DbAccessSettings settings) : base(logger, settings) { }
        public NFCeService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        #endregion Construtores

        public override void Inicializar()
        {
            // Instancia os services necessários.
            srvDb = new DbService(Logger, Db);
            // Each helper service receives the same Logger and Db, so they all work on this
            // service's context.
            srvLogGeral = new LogGeralService(Logger, Db);
            srvPedido = new PedidoService(Logger, Db);
            srvConteudo = new ConteudoService(Logger, Db);
            srvEstacao = new EstacaoService(Logger, Db);
            srvInfo = new InfoService(Logger, Db);
            srvSolicitacao = new SolicitacaoService(Logger, Db);

            // Only the first CONFIG and CONFIGNFCE rows are used, and the fields below are read
            // from configNfce.
            config = Db.CONFIG.FirstOrDefault();
            configNfce = Db.CONFIGNFCE.FirstOrDefault();
            var estacaoResp = srvEstacao.SelecionarOuCadastrar(Helper.NomeEstacao);
            // When the station lookup returns no model, codigoEstacao keeps the value it already
            // had.
            codigoEstacao = estacaoResp.Model != null ? estacaoResp.Model.CODIGO : codigoEstacao;
            // The stored MODELODOCUMENTOFISCAL integer is cast to the enum, and the other
            // NFCeService.Modo methods use it to pick the online environment.
            modeloDocumentoFiscal = (ModelosDocumentoFiscal)configNfce.MODELODOCUMENTOFISCAL;
            // Only the value 1 turns on emission through the component, and any other value means
            // false.
            emiteNFViaComponente = configNfce.EMITENFVIACOMPONENTE == 1;
            Logger?.WriteInfo($"Emissão NFCe via componente: {emiteNFViaComponente}");
            


            // Instancia o serviço neverstop que garante o uso correto do armazenamento local ou compartilhado.
            srvNeverStop = new NeverStop(configNfce.RecuperarCaminhoServidor());

            // Recupera os parâmtros do gerenciador de configurações do componente TS.
            parametrosComponenteTS = new ParametrosComponenteTS(Logger, Db);
        }

        #region Selecionar

        /// <summary>
        /// Seleciona a nota fiscal conforme o código informado.
        /// </summary>
        /// <param name="codigoNFCe">Código da Nota Fiscal em questão.</param>
        /// <returns>Retorna o objeto da nota fiscal caso localizado.</returns>
        public SingleResponse<NFCE> SelecionarNFCe(long codigoNFCe)
        {
            SingleResponse<NFCE> resultado = null;
            
            try
            {
                // Matches on CODIGO and takes the first row, or null when nothing matches.
                var nota = Db.NFCE.Where(r => r.CODIGO == codigoNFCe).FirstOrDefault();
                if (nota == null)
                {
                    // A missing note comes back as an unsuccessful response with a message instead
                    // of throwing.
                    resultado = new SingleResponse<NFCE>(false, $"Nota fiscal {codigoNFCe} não localizada.");
                    return resultado;
                }

                resultado = new SingleResponse<NFCE>()
                {
                    Model = nota
                };
            }
            catch (Exception e)
            {
                // Only the innermost exception message is kept in the response.
                resultado = new SingleResponse<NFCE>(false, $"Erro ao consultar a NFCe código {codigoNFCe}: " + e.GetInnerMostExceptionMessage());
            }

            return resultado;
        }
        #endregion

        #region Pesquisar
        public IEnumerable<NFCE> Pesquisar(Expression<Func<NFCE, bool>> filtro)
        {
            // Returns the deferred query, so the filter is translated to SQL, but any LINQ the
            // caller adds through IEnumerable runs in memory, and each enumeration runs the query
            // again.
            return Db.NFCE.Where(filtro);
        }

        /// <summary>
        /// Consulta as notas emitidas nas consultas de notas processadas.
        /// </summary>
        /// <param name="parametro">Objeto contendo os parâmetros de pesquisa.</param>
        public ListResponse<NFCeEmitidaDto> ListarNotasEmitidas(ParametroPesquisaNFCeEmitida parametro)
        {
            // Both bounds are computed before the try block, so an exception here goes to the
            // caller instead of becoming an error response.
            var dataInicio = parametro.DataInicio.RetornarPrimeiroMinutoDoDia();
            var dataTermino = parametro.DataTermino.RetornarUltimoMinutoDoDia();

            try
            {
                IQueryable<NFCE> query = Db.NFCE.AsQueryable();

                // Any FiltroData value other than EmissaoNota filters by the order's opening date,
                // and both bounds are inclusive.
                switch (parametro.FiltroData)
                {
                    // Por período de emissão da NFC-e.
                    case FiltrosDataNFEmitida.EmissaoNota:
                        query = query.Where
                        (
                            r =>
                                r.DATAHORAEMISSAO >= dataInicio &&
                                r.DATAHORAEMISSAO <= dataTermino
                        );
                        break;
                    // Por período de abertura do pedido.
                    default:
                        query = query.Where
                        (
                            r =>
                                r.PEDIDOS.DATAABERTURA >= dataInicio &&
                                r.PEDIDOS.DATAABERTURA <= dataTermino
                        );
                        break;
                }

                // The document filter applies only when NroDocumento is non-empty and compares for
                // exact equality.
                if (!string.IsNullOrEmpty(parametro.NroDocumento))
                {
                    query = query.Where(r => r.PEDIDOS.NUMERODOCUMENTODESTINATARIO == parametro.NroDocumento);
                }
               
                // Newest emissions come first, and ordering happens before projection so the
                // database does the sorting.
                query = query.OrderByDescending(r => r.DATAHORAEMISSAO);
                
                // The query runs here, and Valor is computed per row with null parts counted as
                // zero, for example 100 items + 10 service + 5 delivery + 2 change - 8 discount -
                // 0 deson gives 109.
                var lista = query
                    .Select(r => new NFCeEmitidaDto()
                    {
                        Codigo = r.CODIGO, // Código da NFC-e.
                        CodigoPedido = r.PEDIDO,
                        DataHoraEmissao = r.DATAHORAEMISSAO, // hora de emissão da NFC-e.
                        Serie = r.SERIE,    // Serie.
                        Numero = r.NUMERO, // Número.
                        SituacaoDescricao = r.SITUACAONFCE1.DESCRICAO, // Situação.
                        TipoDocumentoDestinatarioNome = r.PEDIDOS.TIPODOCUMENTODESTINATARIO1.NOME, // Tipo do documento Nome.
                        NumeroDocumentoDestinatario = r.PEDIDOS.NUMERODOCUMENTODESTINATARIO, // Número do documento.
                        JustificativaCancelamento = r.JUSTIFICATIVACANCELAMENTO, // Justificativa de cancelamento.
                        Valor = (r.PEDIDOS.VALORTOTALITENS ?? 0) // Valor total dos itens.
                                + (r.PEDIDOS.TOTALSERVICO ?? 0) // Total do serviço.
                                + r.PEDIDOS.VALORENTREGA // Valor Entrega.
                                + (r.PEDIDOS.VALORTROCO ?? 0) // Troco.
                                - (r.PEDIDOS.TOTALDESCONTO ?? 0) // Total de desconto.
                                - (r.PEDIDOS.TOTALDESCONTOICMSDESON ?? 0), // Total de desconto ICMS desoneração.
                        XmlCopiado = r.ARQUIVOCOPIADO, // Retorna se o xml foi copiado.
                        CaminhoXml = r.CAMINHOXML, // Retorna o caminho do xml.
                        ChaveAcesso = r.CHAVEACESSO, // Retorna a chave de acesso.
                    }).ToList();

                return new ListResponse<NFCeEmitidaDto>(lista);
            }
            catch (Exception e)
            {
                // Errors are logged and returned in the response instead of being thrown.
                Logger?.WriteException(e);
                return new ListResponse<NFCeEmitidaDto>(e);
            }
        }


        public async Task<ListResponse<NFCeEmitirDto>> PesquisarNotasEmitirAsync(PesquisaNotasEmitirParam param)
        {
            var resultado = new ListResponse<NFCeEmitirDto>();

            // The base filter depends on configNfce.DATAINICIALUSO, so Inicializar must have run
            // first.
            var filtroBase = DbSetPedidoExtensions.FiltroPendenteEmissaoFiscal(configNfce.DATAINICIALUSO);

            if (param.Periodo.Inicio.HasValue)
            {
                // The optional period bounds are inclusive, and each is added only when it has a
                // value.
                filtroBase = filtroBase.And(r => r.DATAABERTURA >= param.Periodo.Inicio.Value);
            }

            if (param.Periodo.Termino.HasValue)
            {
                filtroBase = filtroBase.And(r => r.DATAABERTURA <= param.Periodo.Termino.Value);
            }

            // AsNoTracking keeps the loaded orders out of the context's change tracker, and
            // Include loads CONTATOSCOLABORADOR together with them. Take keeps the param.Take
            // highest codes after the descending sort.
            var query = Db.PEDIDOS
                .AsNoTracking()
                .Include(r => r.CONTATOSCOLABORADOR)
                .Where(filtroBase)
                .OrderByDescending(r => r.CODIGO)
                .Take(param.Take);

            // Only running the query and mapping its rows are protected, so errors while composing
            // the filter reach the caller.
            try
            {
                var lista = await query.ToListAsync();

                // The projection runs in memory on the loaded entities, after ToListAsync, and a
                // missing collaborator gives a null NomeColaborador.
                resultado.Model = lista.Select
                (
                    r =>
                        new NFCeEmitirDto()
                        {
                            CodigoPedido = r.CODIGO,
                            DataFechamento = r.DATAFECHAMENTO,
                            ValorTotalItens = r.VALORTOTALITENS,
                            TotalServico = r.TOTALSERVICO,
                            ValorEntrega = r.VALORENTREGA,
                            TotalDesconto = r.TOTALDESCONTO,
                            TotalDescontoIcmsDeson = r.TOTALDESCONTOICMSDESON,
                            ValorTroco = r.VALORTROCO,
                            ValorTotal = r.ValorFinal,
                            NomeColaborador = r.CONTATOSCOLABORADOR?.NOME,
                            Tipo = r.Tipo,
                            Status = r.Status
                        }
                ).ToList();
            }
            catch (Exception e)
            {
                // On failure, Model keeps whatever the ListResponse constructor set, and only the
                // innermost message is reported.
                resultado.Success = false;
                resultado.ErrorMessage = e.GetInnerMostExceptionMessage();
            }


            return resultado;
        }

        
        #endregion
    }
}
