/*
 * Records synchronization queue entries for inserts, updates and deletes, and lets callers read
 * them in order, count attempts on them and remove them. The three Registrar methods share one
 * path. They reject a zero origin code and return success without queuing unless the configured
 * publication version is V2. They then validate the request, build the change data ("{}" for
 * deletes), copy the request onto a new FILASINCRONIZACAO and add it through Unit.
 * SelecionarProximo walks the queue by code from the last code returned, while IncrementarRetirada
 * and Excluir change or remove one row under a fixed retry strategy. Every public method turns
 * exceptions into response objects.
 */
using Consumer.Abstractions.RetryPattern;
using Consumer.Common.Db;
using Consumer.Common.RetryPattern;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels;
using Consumer.Services.V20.Geral.Mappers;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Newtonsoft.Json;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Consumer.Services.V20.Geral;

public class FilaSincronizacaoService : ServiceUnit, IFilaSincronizacaoService
{
    /// <summary>
    /// Excluir and IncrementarRetirada build their FixedStrategy with MAX_TENTATIVAS - 1, which is
    /// 2, while SelecionarProximo passes the full 3 to the next-code query.
    /// </summary>
    private const int MAX_TENTATIVAS = 3;

    /// <summary>
    /// Unit handles entity reads and changes on the queue (Find, Add, Modify, Remove, Exists,
    /// Detach), while CmdUnit supplies the timestamp fallback and the next-code query.
    /// </summary>
    private ServiceAbstractions.Services.IConsumerUnitOfWork Unit => Options.Unit;
    private ServiceAbstractions.Services.IConsumerCmdUnitOfWork CmdUnit => Options.CmdUnit;

    /// <summary>
    /// Builds an Insert entry from the changes DetectorAlteracao.Gerar finds in the current object
    /// alone. It returns success and queues nothing when the version is not V2 or no changes are
    /// found, and validation failures come back as a failed response, not as an exception.
    /// </summary>
    public IExecutionResponse RegistrarInclusao<T>(int codigoOrigem, RegistroInclusao<T> registro)
    {
        IExecutionResponse response;
        FILASINCRONIZACAO filaSincronizacao = null;

        try
        {
            if (codigoOrigem == 0)
                throw new RuleValidationException("O código de origem não pode ser zero.");

            #region [ Valida versão de publicação ]

            // A non-V2 version is not an error: the call reports success with a message and writes
            // nothing, so a caller reading only the success flag sees the same result as a queued
            // entry.
            if(ConfiguracaoFlyweight.GetCatalogoOnlineConfig().VersaoPublicacao != VersoesPublicacaoMeldaNia.V2)
            {
                return new ExecutionResponse(true, "A versão de publicação do cardápio não é compatível com a operação de inserção.");
            }

            #endregion

            registro.GetValidationResponse().ThrowWhenFalse();

            if (registro.ObjetoAtual == null)
                throw new RuleValidationException("O objeto atual não pode ser nulo.");

            #region [ Encontrar alterações ]

            var key = $"{typeof(T).Name}:{codigoOrigem}";
            var alteracoes = DetectorAlteracao.Gerar(registro.ObjetoAtual);

            if (!alteracoes.Any())
                return new ExecutionResponse();

            var dadosAlteracao = JsonConvert.SerializeObject(alteracoes);

            #endregion

            filaSincronizacao = new FILASINCRONIZACAO();

            // Properties are copied from registro first, and the assignments after it overwrite
            // CODIGOORIGEM, DADOSALTERACAO, CRIADOEM and OPERACAO, so those four always come from
            // this method.
            registro.Map(filaSincronizacao);
            filaSincronizacao.CODIGOORIGEM = codigoOrigem;
            filaSincronizacao.DADOSALTERACAO = dadosAlteracao;
            // Uses the caller's Momento when it is given, otherwise the value from
            // CmdUnit.DbCmd.ObterDataHora().
            filaSincronizacao.CRIADOEM = registro.Momento ?? CmdUnit.DbCmd.ObterDataHora();

            filaSincronizacao.OPERACAO = OperacoesSincronizacao.Insert;

            filaSincronizacao.GetValidationResponse().ThrowWhenFalse();

            Unit.FilaSincronizacao.Add(filaSincronizacao);

            response = new ExecutionResponse();
        }
        catch (ResponseException ex)
        {
            // An exception that carries its own response is passed back converted, while
            // RuleValidationException becomes a failed response with its message.
            Logger?.WriteException(ex);
            response = ex.Response.ToExecutionResponse();
        }
        catch (RuleValidationException ex)
        {
            Logger?.WriteError(ex.Message);
            response = new ExecutionResponse(false, ex.Message);
        }
        catch (Exception ex)
        {
            // The entry built so far is detached before the exception is wrapped;
            // filaSincronizacao is still null here when the failure came before it was created.
            Unit.Detach(filaSincronizacao);
            Logger?.WriteException(ex);
            response = new ExecutionResponse(ex);
        }

        return response;
    }

    /// <summary>
    /// Follows the same flow as RegistrarInclusao but needs both ObjetoAntes and ObjetoAtual and
    /// queues their differences from DetectorAlteracao.Comparar as an Update. Before and after
    /// objects that yield no differences queue nothing.
    /// </summary>
    public IExecutionResponse RegistrarAlteracao<T>(int codigoOrigem, RegistroAlteracao<T> registro)
    {
        IExecutionResponse response;
        FILASINCRONIZACAO filaSincronizacao = null;

        try
        {
            if (codigoOrigem == 0)
                throw new RuleValidationException("O código de origem não pode ser zero.");

            #region [ Valida versão de publicação ]

            if (ConfiguracaoFlyweight.GetCatalogoOnlineConfig().VersaoPublicacao != VersoesPublicacaoMeldaNia.V2)
            {
                return new ExecutionResponse(true, "A versão de publicação do cardápio não é compatível com a operação de alteração.");
            }

            #endregion

            registro.GetValidationResponse().ThrowWhenFalse();

            if (registro.ObjetoAtual == null)
                throw new RuleValidationException("O objeto atual não pode ser nulo.");

            if (registro.ObjetoAntes == null)
                throw new RuleValidationException("O objeto antes não pode ser nulo.");

            #region [ Encontrar alterações ]

            var alteracoes = DetectorAlteracao.Comparar(registro.ObjetoAntes, registro.ObjetoAtual);

            if (!alteracoes.Any())
                return new ExecutionResponse();

            var dadosAlteracao = JsonConvert.SerializeObject(alteracoes);

            #endregion

            filaSincronizacao = new FILASINCRONIZACAO();

            registro.Map(filaSincronizacao);
            filaSincronizacao.CODIGOORIGEM = codigoOrigem;
            filaSincronizacao.DADOSALTERACAO = dadosAlteracao;
            filaSincronizacao.CRIADOEM = registro.Momento ?? CmdUnit.DbCmd.ObterDataHora();

            filaSincronizacao.OPERACAO = OperacoesSincronizacao.Update;

            filaSincronizacao.GetValidationResponse().ThrowWhenFalse();

            Unit.FilaSincronizacao.Add(filaSincronizacao);

            response = new ExecutionResponse();
        }
        catch (ResponseException ex)
        {
            Logger?.WriteException(ex);
            response = ex.Response.ToExecutionResponse();
        }
        catch (RuleValidationException ex)
        {
            Logger?.WriteError(ex.Message);
            response = new ExecutionResponse(false, ex.Message);
        }
        catch (Exception ex)
        {
            Unit.Detach(filaSincronizacao);
            Logger?.WriteException(ex);
            response = new ExecutionResponse(ex);
        }

        return response;
    }

    /// <summary>
    /// Delete entries inspect no object and store the literal "{}" as change data, so only the
    /// nonzero origin code, the V2 gate and validation of registro apply.
    /// </summary>
    public IExecutionResponse RegistrarExclusao(int codigoOrigem, RegistroBase registro)
    {
        IExecutionResponse response;
        FILASINCRONIZACAO filaSincronizacao = null;

        try
        {
            if (codigoOrigem == 0)
                throw new RuleValidationException("O código de origem não pode ser zero.");

            #region [ Valida versão de publicação ]

            if (ConfiguracaoFlyweight.GetCatalogoOnlineConfig().VersaoPublicacao != VersoesPublicacaoMeldaNia.V2)
            {
                return new ExecutionResponse(true, "A versão de publicação do cardápio não é compatível com a operação de exclusão.");
            }

            #endregion

            registro.GetValidationResponse().ThrowWhenFalse();

            filaSincronizacao = new FILASINCRONIZACAO();

            registro.Map(filaSincronizacao);
            filaSincronizacao.CODIGOORIGEM = codigoOrigem;
            filaSincronizacao.DADOSALTERACAO = "{}";
            filaSincronizacao.CRIADOEM = registro.Momento ?? CmdUnit.DbCmd.ObterDataHora();

            filaSincronizacao.OPERACAO = OperacoesSincronizacao.Delete;

            filaSincronizacao.GetValidationResponse().ThrowWhenFalse();
            
            Unit.FilaSincronizacao.Add(filaSincronizacao);

            response = new ExecutionResponse();
        }
        catch (ResponseException ex)
        {
            Logger?.WriteException(ex);
            response = ex.Response.ToExecutionResponse();
        }
        catch (RuleValidationException ex)
        {
            Logger?.WriteError(ex.Message);
            response = new ExecutionResponse(false, ex.Message);
        }
        catch (Exception ex)
        {
            Unit.Detach(filaSincronizacao);
            Logger?.WriteException(ex);
            response = new ExecutionResponse(ex);
        }

        return response;
    }

    /// <summary>
    /// Formats one row for the log. For example, origem "worker" with CODIGO 7, TABELA "AGENDA" and
    /// CODIGOORIGEM 12 gives "worker: 7 - AGENDA (12) - &lt;CRIADOEM&gt; - '&lt;DADOSALTERACAO&gt;'
    /// - &lt;NUMEROTENTATIVA&gt;".
    /// </summary>
    static string CriarConteudoLogInternal(string origem, FILASINCRONIZACAO dbreg)
    {
        return $"{origem}: {dbreg.CODIGO} - {dbreg.TABELA} ({dbreg.CODIGOORIGEM}) - {dbreg.CRIADOEM} - '{dbreg.DADOSALTERACAO}' - {dbreg.NUMEROTENTATIVA}";
    }

    /// <summary>
    /// Removes an entry by its CODIGO inside RetryExecutor, so each attempt repeats the lookup, the
    /// log line and the removal as a whole; origem only labels the log line.
    /// </summary>
    public IExecutionResponse Excluir(int codigo, string origem)
    {
        IExecutionResponse response;
        try
        {
            var retry = new FixedStrategy(MAX_TENTATIVAS - 1, TimeSpan.FromSeconds(5));
            var detect = CriarDeteccaoRetry();

            response = new RetryExecutor(Logger).Execute(retry, detect, () =>
            {
                #region [ Excluindo registro ]

                var item = Unit.FilaSincronizacao.Find(codigo);

                // When it reaches this method, the not-found exception is handled by its own
                // clause below, so it is logged as an error and not reported with the
                // ErroAoExcluir message.
                if (item == null)
                    DBKeyNotFoundException.Throw("FilaSincronizacao", codigo);

                // The row is logged before Remove so its contents stay on record after it is gone.
                var conteudolog = CriarConteudoLogInternal(origem, item);
                Logger?.WriteInfo(conteudolog);

                Unit.FilaSincronizacao.Remove(codigo);

                #endregion

                return new ExecutionResponse(true, Consumer.Resources.Services.PadraoRes.ExcluidoComSucesso);
            }, CriarOnRetryGravacao(nameof(Excluir)));
        }
        catch (DBKeyNotFoundException ex)
        {
            Logger?.WriteError(ex.Message);
            response = new ExecutionResponse(ex);
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            response = new ExecutionResponse(ex, Consumer.Resources.Services.PadraoRes.ErroAoExcluir);
        }

        return response;
    }

    /// <summary>
    /// Adds one to NUMEROTENTATIVA and saves it through Modify under the same retry setup as
    /// Excluir; for example, an entry at 2 becomes 3.
    /// </summary>
    public IExecutionResponse IncrementarRetirada(int codigo)
    {
        IExecutionResponse response;
        try
        {
            var retry = new FixedStrategy(MAX_TENTATIVAS - 1, TimeSpan.FromSeconds(5));
            var detect = CriarDeteccaoRetry();

            response = new RetryExecutor(Logger).Execute(retry, detect, () =>
            {
                #region [ Incrementando retirada ]

                // Find runs inside the lambda, so every attempt reads the current row before
                // incrementing it.
                var item = Unit.FilaSincronizacao.Find(codigo);

                if (item == null)
                    DBKeyNotFoundException.Throw("FilaSincronizacao", codigo);

                item.NUMEROTENTATIVA++;
                Unit.FilaSincronizacao.Modify(item);

                #endregion

                return new ExecutionResponse();
            }, CriarOnRetryGravacao(nameof(IncrementarRetirada)));
        }
        catch (DBKeyNotFoundException ex)
        {
            Logger?.WriteError(ex.Message);
            response = new ExecutionResponse(ex);
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            response = new ExecutionResponse(ex, Consumer.Resources.Services.PadraoRes.ErroAoSalvar);
        }

        return response;
    }

    /// <summary>
    /// Returns the entry that SelecionarEsteOuProximo finds at or after the code following
    /// codigoAtual. The model is null when no code is found or the row no longer exists when Find
    /// runs.
    /// </summary>
    public SingleResponse<MensagemInfo> SelecionarProximo(int? codigoAtual)
    {
        SingleResponse<MensagemInfo> response;

        try
        {
            MensagemInfo model = null;
            // Passing the last handled code moves past it: 41 searches from 42, and null starts at
            // int.MinValue. In an unchecked context, int.MaxValue + 1 wraps to int.MinValue.
            int codigo = codigoAtual.HasValue ? codigoAtual.Value + 1 : int.MinValue;
            int? qcodigo = CmdUnit.FilaSincronizacao.SelecionarEsteOuProximo(codigo, MAX_TENTATIVAS);

            if (!qcodigo.HasValue)
                return new SingleResponse<MensagemInfo>(model);

            // The query yields only a code, so the full row is loaded through Unit and mapped with
            // MapToMensagemInfo.
            var dbreg = Unit.FilaSincronizacao.Find(qcodigo.Value);

            if (dbreg != null)
                model = dbreg.MapToMensagemInfo();

            response = new SingleResponse<MensagemInfo>(model);
        }
        catch (ResponseException ex)
        {
            Logger?.WriteResponse(ex.Response);
            response = ex.Response.ToSingleResponse<MensagemInfo>();
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            response = new SingleResponse<MensagemInfo>(ex);
        }

        return response;
    }

    /// <summary>
    /// True only when one entry matches the origin code, table and operation together. With codigo
    /// 12 and table "AGENDA", an entry for row 12 with a different operation does not count.
    /// </summary>
    public SingleResponse<bool?> VerificarExistente(int codigo, string tabela, string operacao)
    {
        SingleResponse<bool?> response;

        try
        {
            var filter = new EFFilterParam<FILASINCRONIZACAO>();
            filter.Filter = r => r.CODIGOORIGEM == codigo && r.TABELA == tabela && r.OPERACAO == operacao;

            var exists = Unit.FilaSincronizacao.Exists(filter);

            response = new SingleResponse<bool?>(exists);
        }
        catch (ResponseException ex)
        {
            Logger?.WriteResponse(ex.Response);
            response = ex.Response.ToSingleResponse<bool?>();
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            response = new SingleResponse<bool?>(ex);
        }

        return response;
    }
}
