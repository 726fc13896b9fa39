/*
 * Records requests to the fiscal service for a stored note (SOLICNFINFO) and changes them as they
 * are processed. New rows go through Inserir, which Adicionar, AdicionarNFe and AdicionarNFCe
 * reach after resolving the note's CODNFINFO. PesquisarAsync and Selecionar read requests back,
 * and every change to one row goes through Alterar. The action is stored as the text from
 * GetDescription, so each query compares that same text. Inserir, Alterar and AdicionarHistorico
 * catch errors, log them and return them as a failed response.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Common.Fiscal;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using MelvoLix;

namespace Consumer.Services.Fiscal
{
    /// <summary>Filter of the pending requests (SOLICNFINFO) to process.</summary>
    public interface IFiltroSolicitacao
    {
        /// <summary>
        /// Implementations add conditions to the query handed in and return it unexecuted, so the
        /// conditions run in the database.
        /// </summary>
        IQueryable<SOLICNFINFO> Aplicar(IQueryable<SOLICNFINFO> query);
    }

    /// <summary>Requests of one stored note.</summary>
    public class FiltroSolicitacaoNFInfo : IFiltroSolicitacao
    {
        public long CodNFInfo { get; set; }
        /// <summary>
        /// An unset CodNFInfo stays 0 and matches only requests of note 0.
        /// </summary>
        public IQueryable<SOLICNFINFO> Aplicar(IQueryable<SOLICNFINFO> query) => query.Where(r => r.CODNFINFO == CodNFInfo);
    }

    /// <summary>Requests of the notes of one order.</summary>
    public class FiltroSolicitacaoPedido : IFiltroSolicitacao
    {
        public int CodPedido { get; set; }
        /// <summary>
        /// Filters through the NFINFO navigation, on the note's CODPEDIDO rather than a column of
        /// the request.
        /// </summary>
        public IQueryable<SOLICNFINFO> Aplicar(IQueryable<SOLICNFINFO> query) => query.Where(r => r.NFINFO.CODPEDIDO == CodPedido);
    }

    /// <summary>Outcome written onto a request; Finalizar marks it processed.</summary>
    public class SolicitacaoParam
    {
        /// <summary>
        /// Null leaves the request's CODIGOSTATUS unchanged in Atualizar.
        /// </summary>
        public short? CodigoStatus { get; set; }
        public string Mensagem { get; set; }
        /// <summary>
        /// When true, Atualizar stamps PROCESSADOEM and sets ATIVO to "N", which drops the request
        /// from searches limited to active ones.
        /// </summary>
        public bool Finalizar { get; set; }
    }

    /// <summary>
    /// Requests to the fiscal service (SOLICNFINFO) and their history (SOLICNFINFOHIST): each send,
    /// resend, cancel or resolve is recorded before it goes out and updated with the reply.
    /// </summary>
    public class SolicitacaoService : ServiceContext
    {
        /// <summary>Minimum minutes between two requests of the same action for one note.</summary>
        private const int IntervaloMinutos = 1;

        public SolicitacaoService() { }

        public SolicitacaoService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        /// <summary>
        /// The row starts active ("S") with zero attempts. AdicionarNFe passes only codNFe,
        /// AdicionarNFCe only codNFCe, and Adicionar neither.
        /// </summary>
        private SingleResponse<long> Inserir(long codNFInfo, AcoesNF acao, long? codNFCe, long? codNFe)
        {
            try
            {
                var item = new SOLICNFINFO
                {
                    INSERIDOEM = DateTime.Now,
                    CODNFINFO = codNFInfo,
                    ACAO = acao.GetDescription(),
                    NROTENTATIVA = 0,
                    ATIVO = "S",
                    CODNFCE = codNFCe,
                    CODNFE = codNFe
                };
                Db.SOLICNFINFO.Add(item);
                Db.SaveChanges();
                // CODIGO is read after SaveChanges so it holds the key that the save produced.
                return new SingleResponse<long>(item.CODIGO);
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex);
                return new SingleResponse<long>(ex);
            }
        }

        /// <summary>
        /// Uses the note id from conteudo without checking it, and links no NFC-e or NF-e row.
        /// </summary>
        public SingleResponse<long> Adicionar(AcoesNF acao, MelvoLix.NFe.ConteudoEmissao conteudo)
            => Inserir(conteudo.CodigoNFInfo, acao, null, null);

        public SingleResponse<long> AdicionarNFe(long codNFe, AcoesNF acao)
        {
            var nota = Db.NFE.Find(codNFe);
            // Covers both a missing note and a note without CODNFINFO; both give the same message.
            // Find runs outside any try, so a database error here reaches the caller.
            if (nota?.CODNFINFO == null)
                return new SingleResponse<long>(false, $"Nota fiscal {codNFe} sem informações de emissão.");
            return Inserir(nota.CODNFINFO.Value, acao, null, codNFe);
        }

        public SingleResponse<long> AdicionarNFCe(long codNFCe, AcoesNF acao)
        {
            var nota = Db.NFCE.Find(codNFCe);
            if (nota?.CODNFINFO == null)
                return new SingleResponse<long>(false, $"Nota fiscal {codNFCe} sem informações de emissão.");
            return Inserir(nota.CODNFINFO.Value, acao, codNFCe, null);
        }

        public SingleResponse<SOLICNFINFO> Selecionar(long codigo)
        {
            try
            {
                // When no request has that code, null is passed to the response.
                return new SingleResponse<SOLICNFINFO>(Db.SOLICNFINFO.Include(r => r.NFINFO).FirstOrDefault(r => r.CODIGO == codigo));
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex);
                return new SingleResponse<SOLICNFINFO>(ex);
            }
        }

        /// <summary>Active requests, optionally of one action (Nenhuma = all), oldest first.</summary>
        public async Task<ListResponse<SOLICNFINFO>> PesquisarAsync(IFiltroSolicitacao filtro, AcoesNF acao, bool somenteAtivas)
        {
            try
            {
                var query = Db.SOLICNFINFO.Include(r => r.NFINFO).AsQueryable();
                // With somenteAtivas false, closed requests are returned too.
                if (somenteAtivas) query = query.Where(r => r.ATIVO == "S");
                if (acao != AcoesNF.Nenhuma)
                {
                    // The text is computed outside the lambda so the query compares against a
                    // plain string instead of calling GetDescription inside the expression.
                    var codigo = acao.GetDescription();
                    query = query.Where(r => r.ACAO == codigo);
                }
                if (filtro != null) query = filtro.Aplicar(query);
                // Results are ordered by CODIGO ascending.
                return new ListResponse<SOLICNFINFO>(await query.OrderBy(r => r.CODIGO).ToListAsync());
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex);
                return new ListResponse<SOLICNFINFO>(ex);
            }
        }

        /// <summary>
        /// Finds the row by key, applies the change and saves. SaveChanges also writes any other
        /// pending change on the shared Db context.
        /// </summary>
        private IExecutionResponse Alterar(long codigo, Action<SOLICNFINFO> alterar)
        {
            try
            {
                var item = Db.SOLICNFINFO.Find(codigo);
                if (item == null)
                    return new ExecutionResponse(false, $"Solicitação {codigo} não encontrada.");
                alterar(item);
                Db.SaveChanges();
                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// MENSAGEM is replaced on every call, while CODIGOSTATUS changes only when a status is
        /// given.
        /// </summary>
        public IExecutionResponse Atualizar(long codigo, SolicitacaoParam param) => Alterar(codigo, r =>
        {
            if (param.CodigoStatus != null) r.CODIGOSTATUS = param.CodigoStatus;
            r.MENSAGEM = param.Mensagem.LadoEsquerdo(1000);
            if (param.Finalizar)
            {
                r.PROCESSADOEM = DateTime.Now;
                r.ATIVO = "N";
            }
        });

        /// <summary>
        /// Unlike Atualizar, a null status is written as well. PROCESSADOEM is stamped but ATIVO is
        /// left alone, so the request stays active. A null note code keeps the one already linked.
        /// </summary>
        public IExecutionResponse AtualizarEnvio(long codigo, short? codigoStatus, string mensagem, long? codNFCe, long? codNFe = null) => Alterar(codigo, r =>
        {
            r.CODIGOSTATUS = codigoStatus;
            r.MENSAGEM = mensagem.LadoEsquerdo(1000);
            r.PROCESSADOEM = DateTime.Now;
            r.CODNFCE = codNFCe ?? r.CODNFCE;
            r.CODNFE = codNFe ?? r.CODNFE;
        });

        public IExecutionResponse AtualizarRetorno(long codigo, MelvoLix.NFe.RetornoStatusNFe retorno) => Alterar(codigo, r =>
        {
            r.CODIGOSTATUS = retorno.CodigoStatus;
            // Prefers the reply's Mensagem and falls back to MensagemOriginal when it is null.
            r.MENSAGEM = (retorno.Mensagem ?? retorno.MensagemOriginal).LadoEsquerdo(1000);
            r.PROCESSADOEM = DateTime.Now;
        });

        public IExecutionResponse IncrementarTentativas(long codigo)
            => Alterar(codigo, r => r.NROTENTATIVA = (short)(r.NROTENTATIVA.GetValueOrDefault() + 1));

        /// <summary>Closes the request and keeps the reason in its history.</summary>
        public IExecutionResponse Baixar(long codigo, string mensagem)
        {
            // OBSERVACAO gets at most 255 here, while the history keeps the message with 1000.
            var resp = Alterar(codigo, r =>
            {
                r.ATIVO = "N";
                r.PROCESSADOEM = DateTime.Now;
                r.OBSERVACAO = mensagem.LadoEsquerdo(255);
            });
            // History is written only if closing succeeded. These are two separate saves, so a
            // failure in the second leaves the request closed with no history row.
            return resp.Success ? AdicionarHistorico(codigo, mensagem) : resp;
        }

        public IExecutionResponse AdicionarHistorico(long codigo, string mensagem)
        {
            try
            {
                // Adds a new row on each call and does not check that the request exists.
                Db.SOLICNFINFOHIST.Add(new SOLICNFINFOHIST { CODSOLICNFINFO = codigo, INSERIDOEM = DateTime.Now, MENSAGEM = mensagem.LadoEsquerdo(1000) });
                Db.SaveChanges();
                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>Refuses a new request when one of the same action for the note was made less than a minute ago.</summary>
        public IExecutionResponse VerificarIntervalo(long codNFInfo, AcoesNF acao)
        {
            var codigo = acao.GetDescription();
            // For example, at 10:05:30 the limit is 10:04:30. A request inserted at 10:04:45
            // blocks the new one, but one inserted exactly at 10:04:30 does not, because the
            // comparison is strict.
            var limite = DateTime.Now.AddMinutes(-IntervaloMinutos);
            // ATIVO is not checked, so a recent request that is already closed still blocks. The
            // check and the insert are separate calls.
            var recente = Db.SOLICNFINFO.Any(r => r.CODNFINFO == codNFInfo && r.ACAO == codigo && r.INSERIDOEM > limite);
            return recente
                ? new ExecutionResponse(false, $"Aguarde {IntervaloMinutos} minuto(s) entre duas solicitações de {acao.GetDescription()} para a mesma nota.")
                : new ExecutionResponse();
        }
    }
}
