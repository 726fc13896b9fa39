using System;
using System.Text.RegularExpressions;

using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Fiscal;

/// <summary>
/// Resolve o fuso UTC dos documentos fiscais.
/// </summary>
public static class FusoHorarioFiscal
{
    /// <summary>Formato aceito pela nota: ±hh:mm.</summary>
    private const string PadraoFuso = @"^[+-]\d{2}:\d{2}$";

    private static readonly Regex validadorFuso = new Regex(PadraoFuso);

    /// <summary>
    /// Escolhe o fuso pela ordem: automático (flag da configuração da NFC-e), valor manual válido,
    /// cálculo pela UF e, por último, o relógio do sistema operacional.
    /// </summary>
    public static FusoHorarioResolvido Obter(CONFIG config, CONFIGNFCE configNfce, DateTime dataHora)
    {
        // The automatic flag wins over any manual value and does not report the manual value as
        // discarded.
        if (configNfce != null && configNfce.FUSOHORARIOAUTOMATICO.ToBoolean())
            return Calcular(config, dataHora, null);

        var manual = config?.FUSOHORARIO?.Trim();

        // The manual value is used only if it matches ±hh:mm after trimming, e.g. "-03:00";
        // "-3:00" falls through.
        if (!string.IsNullOrWhiteSpace(manual) && validadorFuso.IsMatch(manual))
            return new FusoHorarioResolvido(manual, OrigemFusoHorario.ConfiguracaoManual);

        // An invalid manual value is kept on the result as discarded so callers can show it.
        return Calcular(config, dataHora, manual);
    }

    /// <summary>Fuso que valeria sem qualquer valor manual (diagnóstico).</summary>
    public static string ObterAutomatico(CONFIG config, DateTime dataHora)
    {
        return Calcular(config, dataHora, null).Fuso;
    }

    private static FusoHorarioResolvido Calcular(CONFIG config, DateTime dataHora, string valorManualDescartado)
    {
        var uf = config?.UF?.Trim().ToUpperInvariant();
        var helper = new FusoHorarioHelper();

        // The UF is uppercased before lookup; without a UF the operating system clock decides.
        if (!string.IsNullOrWhiteSpace(uf))
            return new FusoHorarioResolvido(helper.ObterFuso(dataHora, uf), OrigemFusoHorario.CalculoPelaUf, valorManualDescartado);

        return new FusoHorarioResolvido(helper.ObterFusoSistemaOperacional(dataHora), OrigemFusoHorario.SistemaOperacional, valorManualDescartado);
    }
}

/// <summary>Fuso resolvido e a origem usada para chegar nele.</summary>
public sealed class FusoHorarioResolvido
{
    public FusoHorarioResolvido(string fuso, OrigemFusoHorario origem, string valorManualDescartado = null)
    {
        Fuso = fuso;
        Origem = origem;
        ValorManualDescartado = valorManualDescartado;
    }

    /// <summary>Fuso no formato ±hh:mm aplicado às notas.</summary>
    public string Fuso { get; }

    public OrigemFusoHorario Origem { get; }

    /// <summary>Valor manual que existia, mas não foi usado (formato inválido).</summary>
    public string ValorManualDescartado { get; }

    /// <summary>
    /// True only when a non-blank manual value was set aside.
    /// </summary>
    public bool ManualDescartado => !string.IsNullOrWhiteSpace(ValorManualDescartado);
}
