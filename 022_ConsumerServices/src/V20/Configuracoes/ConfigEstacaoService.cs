/*
 * Stores and reads per-station configuration values in the ConfigEstacao repository, each keyed by
 * station code, group and parameter name. Each public method creates a unit with UnitUtils.Create
 * and works through the private helpers SalvarInternal (insert or update) and
 * RetornarConfiguracaoInternal (lookup that returns null when absent). It then disconnects the
 * unit in finally. The helpers take the caller's unit, so several reads and writes can share one
 * connection, as in the list overload of Salvar and the rendering flags in the other part of the
 * class. Failures come back as response objects rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Configuracoes;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoEstacaoModels;
using Consumer.Utils.Extensions.Responses;
using DataException = System.Data.DataException;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.Services.V20.Configuracoes.Mappers;
using Consumer.Resources.Services;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Configuracoes;

public partial class ConfigEstacaoService : HubService, IConfigEstacaoService
{
    /// <summary>
    /// Upserts one value. It looks up the row by its three-part key, then creates it with
    /// DATAINSERT when absent or stamps DATAUPDATE when present, both taken from the database
    /// server's clock, and finally sets VALOR. Validation runs before Add or Modify, so an invalid
    /// row throws and nothing is handed to the repository.
    /// </summary>
    private void SalvarInternal(IUnitOptions options, ParametroEstacao param, string valor)
    {
        var inserir = false;
        var dataHora = options.Unit.Db.ObterDataHoraServidor();
        var conf = options.Unit.ConfigEstacao.Selecionar(param.CodigoEstacao, param.Grupo, param.Parametro);
        if (conf == null)
        {
            inserir = true;
            conf = new CONFIGESTACAO
            {
                CODIGOESTACAO = param.CodigoEstacao,
                GRUPO = param.Grupo,
                PARAMETRO = param.Parametro,
                DATAINSERT = dataHora
            };
        }
        else
        {
            conf.DATAUPDATE = dataHora;
        }

        conf.VALOR = valor;

        conf.GetValidationResponse().ThrowWhenFalse();

        if (inserir)
        {
            options.Unit.ConfigEstacao.Add(conf);
        }
        else
        {
            options.Unit.ConfigEstacao.Modify(conf);
        }
    }

    /// <summary>
    /// Any exception, including a validation failure from SalvarInternal, is logged and returned as
    /// an ErroAoSalvar response rather than thrown.
    /// </summary>
    public IExecutionResponse Salvar(ParametroEstacao param, string valor)
    {
        IUnitOptions? options = null;
        try
        {
            options = UnitUtils.Create(Logger, DbSettings);
            SalvarInternal(options, param, valor);
            return new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
        }
        catch (Exception ex)
        {
            Logger?.WriteError(ex, "Salvar");
            return new ExecutionResponse(ex, PadraoRes.ErroAoSalvar);
        }
        finally
        {
            options?.Disconnect();
        }
    }

    /// <summary>
    /// Builds the key and delegates to the overload above, which opens and disconnects its own
    /// unit.
    /// </summary>
    public IExecutionResponse Salvar(short codEstacao, string grupo, string parametro, string valor)
    {
        var param = new ParametroEstacao
        {
            CodigoEstacao = codEstacao,
            Grupo = grupo,
            Parametro = parametro
        };
        return Salvar(param, valor);
    }

    /// <summary>
    /// Saves several parameters of one group within a single unit; an empty list returns success
    /// without touching the repository.
    /// </summary>
    public IExecutionResponse Salvar(short codEstacao, string grupo, List<KeyValuePair<string, string>> valores)
    {
        IUnitOptions? options = null;
        try
        {
            var param = new ParametroEstacao
            {
                CodigoEstacao = codEstacao,
                Grupo = grupo
            };

            options = UnitUtils.Create(Logger, DbSettings);
            foreach (var item in valores)
            {
                // One ParametroEstacao is reused and only its Parametro changes per item.
                // SalvarInternal copies the key fields into the entity it builds, so changing
                // Parametro afterwards does not alter rows already processed.
                param.Parametro = item.Key;
                // If one item throws, the loop stops there. Items before it have already gone to
                // Add or Modify, the rest are skipped, and the caller gets an error response.
                SalvarInternal(options, param, item.Value);
            }

            return new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
        }
        catch (Exception ex)
        {
            Logger?.WriteError(ex, "Salvar");
            return new ExecutionResponse(ex, PadraoRes.ErroAoSalvar);
        }
        finally
        {
            options?.Disconnect();
        }
    }

    /// <summary>
    /// Returns VALOR of the matching row, or null when no row exists. Errors are logged together
    /// with the key and rethrown, so the public caller chooses the response.
    /// </summary>
    private string? RetornarConfiguracaoInternal(IUnitOptions options, ParametroEstacao param)
    {
        string? valor = null;
        try
        {
            var conf = options.Unit.ConfigEstacao.Selecionar(param.CodigoEstacao, param.Grupo, param.Parametro);
            if (conf != null)
            {
                valor = conf.VALOR;
            }
        }
        catch (DataException ex)
        {
            Logger?.WriteInfo($"{param.CodigoEstacao} - {param.Grupo} - {param.Parametro}");
            Logger?.WriteException(ex);
            throw;
        }
        catch (Exception ex)
        {
            Logger?.WriteInfo($"{param.CodigoEstacao} - {param.Grupo} - {param.Parametro}");
            Logger?.WriteException(ex);
            throw;
        }

        return valor;
    }

    /// <summary>
    /// A DataException is mapped through DbErrorHandler; other exceptions are wrapped in the
    /// response, after RetornarConfiguracaoInternal has logged those raised by the lookup.
    /// </summary>
    public SingleResponse<string?> Selecionar(ParametroEstacao param)
    {
        IUnitOptions? options = null;
        try
        {
            options = UnitUtils.Create(Logger, DbSettings);
            return new SingleResponse<string?>(RetornarConfiguracaoInternal(options, param));
        }
        catch (DataException ex)
        {
            Logger?.WriteException(ex);
            return DbErrorHandler.HandleException(ex).ToSingleResponse<string?>();
        }
        catch (Exception ex)
        {
            return new SingleResponse<string?>(ex);
        }
        finally
        {
            options?.Disconnect();
        }
    }

    /// <summary>
    /// Same flow as the overload above, with the key built from the separate arguments.
    /// </summary>
    public SingleResponse<string?> Selecionar(short codEstacao, string grupo, string parametro)
    {
        IUnitOptions? options = null;
        try
        {
            var param = new ParametroEstacao
            {
                CodigoEstacao = codEstacao,
                Grupo = grupo,
                Parametro = parametro
            };
            options = UnitUtils.Create(Logger, DbSettings);
            return new SingleResponse<string?>(RetornarConfiguracaoInternal(options, param));
        }
        catch (DataException ex)
        {
            Logger?.WriteException(ex);
            return DbErrorHandler.HandleException(ex).ToSingleResponse<string?>();
        }
        catch (Exception ex)
        {
            return new SingleResponse<string?>(ex);
        }
        finally
        {
            options?.Disconnect();
        }
    }

    /// <summary>
    /// Deleting a key that has no row is not an error and returns a default ExecutionResponse; an
    /// existing row is removed by its CODIGO.
    /// </summary>
    public IExecutionResponse Excluir(ParametroEstacao param)
    {
        IUnitOptions? options = null;
        try
        {
            options = UnitUtils.Create(Logger, DbSettings);
            var conf = options.Unit.ConfigEstacao.Selecionar(param.CodigoEstacao, param.Grupo, param.Parametro);
            if (conf != null)
            {
                options.Unit.ConfigEstacao.Remove(conf.CODIGO);
            }

            return new ExecutionResponse();
        }
        catch (DataException ex)
        {
            Logger?.WriteException(ex);
            // Both error paths return SingleResponse<string?> values through the
            // IExecutionResponse return type.
            return DbErrorHandler.HandleException(ex).ToSingleResponse<string?>();
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            return new SingleResponse<string?>(false, "Ocorreu um erro ao excluir o parâmetro");
        }
        finally
        {
            options?.Disconnect();
        }
    }

    /// <summary>
    /// Lists rows filtered by the optional group and parameter, which are passed straight to
    /// Listar, and maps each entity with MapperConfigEstacao. When no rows match, the result is an
    /// empty list response.
    /// </summary>
    public ListResponse<ParametroEstacaoValor> SelecionarParametros(string? grupo, string? parametro)
    {
        IUnitOptions? options = null;
        try
        {
            options = UnitUtils.Create(Logger, DbSettings);

            IEnumerable<CONFIGESTACAO> entidadeParametros = options.Unit.ConfigEstacao.Listar(grupo, parametro);

            List<ParametroEstacaoValor> resultado = new();

            foreach (var item in entidadeParametros)
            {
                var parametroEstacaoValor = MapperConfigEstacao.MapParametroEstacaoValor(item);
                resultado.Add(parametroEstacaoValor);
            }

            return new ListResponse<ParametroEstacaoValor>(resultado);
        }
        catch (DataException ex)
        {
            Logger?.WriteException(ex);
            return DbErrorHandler.HandleException(ex).ToListResponse<ParametroEstacaoValor>();
        }
        catch (Exception ex)
        {
            return new ListResponse<ParametroEstacaoValor>(ex);
        }
        finally
        {
            options?.Disconnect();
        }
    }
}
