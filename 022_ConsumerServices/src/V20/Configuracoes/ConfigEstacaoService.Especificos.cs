/*
 * Reads per-station display settings stored under the "PDV" group, using the shared helpers
 * RetornarConfiguracaoInternal and SalvarInternal from the other part of ConfigEstacaoService.
 * Each public method opens its own unit with UnitUtils.Create and reads its parameters through
 * that unit. It disconnects the unit in finally, whether or not a read fails. Database errors are
 * mapped through DbErrorHandler, and any other exception becomes an ErroAoSelecionar response.
 */
using System;
using System.Data;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Configuracoes;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoEstacaoModels;
using DataException = System.Data.DataException;
using Consumer.Resources.Services;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using static System.Boolean;

namespace Consumer.Services.V20.Configuracoes;

public partial class ConfigEstacaoService : HubService, IConfigEstacaoService
{
    /// <summary>
    /// Builds the lookup key for a station parameter; every key built here uses the fixed group
    /// "PDV".
    /// </summary>
    private static ParametroEstacao CriarParametroEstacaoPdv(short codEstacao, string parametro)
    {
        return new ParametroEstacao
        {
            CodigoEstacao = codEstacao,
            Grupo = "PDV",
            Parametro = parametro
        };
    }

    /// <summary>
    /// Returns the stored boolean for the parameter, or padrao when the stored text is missing or
    /// does not parse. In that second case it also writes padrao back, so a missing row is created
    /// and an unparseable value is overwritten. Example: a stored "yes" fails TryParse, so the
    /// method returns true for padrao true and saves "True".
    /// </summary>
    private bool RetornarFlagRenderizacao(IUnitOptions options, short codEstacao, string parametro, bool padrao)
    {
        var resultado = padrao;
        var param = CriarParametroEstacaoPdv(codEstacao, parametro);
        if (TryParse(RetornarConfiguracaoInternal(options, param), out bool valor))
        {
            resultado = valor;
        }
        else
        {
            // bool.ToString yields "True" or "False", which TryParse accepts, so once this write
            // succeeds later reads take the first branch.
            SalvarInternal(options, param, padrao.ToString());
        }

        return resultado;
    }

    public SingleResponse<RenderizacaoEstacaoConfig> SelecionarRenderizacao(short codEstacao)
    {
        IUnitOptions? options = null;
        try
        {
            var resultado = new RenderizacaoEstacaoConfig();
            options = UnitUtils.Create(Logger, DbSettings);

            // Both flags default to true; an exception thrown by a write-back is handled by the
            // same catch blocks as a failed read.
            resultado.UsarRenderizacaoDirectX = RetornarFlagRenderizacao(options, codEstacao, "UsarRenderizacaoDirectX", padrao: true);
            resultado.UsarSombraJanelas = RetornarFlagRenderizacao(options, codEstacao, "UsarSombraJanelas", padrao: true);

            return new SingleResponse<RenderizacaoEstacaoConfig>(resultado);
        }
        catch (DataException ex)
        {
            Logger?.WriteException(ex);
            return DbErrorHandler.HandleException(ex).ToSingleResponse<RenderizacaoEstacaoConfig>();
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            return new SingleResponse<RenderizacaoEstacaoConfig>(false, PadraoRes.ErroAoSelecionar);
        }
        finally
        {
            options?.Disconnect();
        }
    }

    public SingleResponse<MonitorPixEstacaoConfig> SelecionarMonitorPix(short codEstacao)
    {
        IUnitOptions? options = null;
        try
        {
            var resultado = new MonitorPixEstacaoConfig();
            options = UnitUtils.Create(Logger, DbSettings);

            // Unlike the rendering flags, these reads write nothing back. A missing device name
            // becomes an empty string, and a missing or non-integer index leaves MonitorPixIndice
            // at the value the new object starts with.
            resultado.MonitorPixDeviceName = RetornarConfiguracaoInternal(options, CriarParametroEstacaoPdv(codEstacao, "MonitorPixDeviceName")) ?? string.Empty;
            if (int.TryParse(RetornarConfiguracaoInternal(options, CriarParametroEstacaoPdv(codEstacao, "MonitorPixIndice")), out var indice))
            {
                resultado.MonitorPixIndice = indice;
            }

            return new SingleResponse<MonitorPixEstacaoConfig>(resultado);
        }
        catch (DataException ex)
        {
            Logger?.WriteException(ex);
            return DbErrorHandler.HandleException(ex).ToSingleResponse<MonitorPixEstacaoConfig>();
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            return new SingleResponse<MonitorPixEstacaoConfig>(false, PadraoRes.ErroAoSelecionar);
        }
        finally
        {
            options?.Disconnect();
        }
    }
}
