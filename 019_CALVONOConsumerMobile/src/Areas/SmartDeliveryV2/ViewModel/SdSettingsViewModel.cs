/*
 * Holds the delivery settings form, whose labels and validation messages come from DataAnnotations
 * attributes, mostly looked up by key in SdSettingsViewModelRes and a few given as literal text.
 * Numeric settings carry a Range of 1 to int.MaxValue, so zero or negative input fails model
 * validation with the resource message named alongside. Property initializers supply the values a
 * new instance starts with.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Consumer.Resources.Mobile.SmartDelivery.ViewModel;
using CALVONO.Common.Mapas;

namespace CALVONO.Consumer.Mobile.Areas.SmartDeliveryV2.ViewModel;

public class SdSettingsViewModel
{
    /// <summary>
    /// With ResourceType set, Name is a key: the label is read from the SdSettingsViewModelRes
    /// property of that name rather than shown as written.
    /// </summary>
    [Display(Name = nameof(SdSettingsViewModelRes.Ativo), ResourceType = typeof(SdSettingsViewModelRes))]
    public bool Ativo { get; set; }

    [Display(Name = nameof(SdSettingsViewModelRes.AutoAgrupamentoAposSelecionar), ResourceType = typeof(SdSettingsViewModelRes))]
    [Range(1, int.MaxValue, ErrorMessageResourceName = nameof(SdSettingsViewModelRes.AutoAgrupamentoAposSelecionarErro), ErrorMessageResourceType = typeof(SdSettingsViewModelRes))]
    public int AutoAgrupamentoAposSelecionar { get; set; }

    [Display(Name = nameof(SdSettingsViewModelRes.PontoCentral), ResourceType = typeof(SdSettingsViewModelRes))]
    public Location PontoCentral { get; set; }

    /// <summary>
    /// Without ResourceType the label is this literal text.
    /// </summary>
    [Display(Name = "Agrupar somente pedidos prontos")]
    public bool AgruparSomenteProntos { get; set; }

    /// <summary>
    /// No initializer, so it stays null until bound, and no attribute restricts its value.
    /// </summary>
    [Display(Name = "Sugerir rotas por pedidos")]
    public string GrupoSugerirPor { get; set; }

    /// <summary>
    /// Read-only and derived, so binding never sets it; it is true for every value that passes the
    /// Range check above and false only for 0 or below.
    /// </summary>
    [Display(Name = nameof(SdSettingsViewModelRes.AutoAgrupamentoAtivo), ResourceType = typeof(SdSettingsViewModelRes))]
    public bool AutoAgrupamentoAtivo => AutoAgrupamentoAposSelecionar > 0;

    /// <summary>
    /// Starts at 15; like the other ranged fields, a posted 0 fails validation.
    /// </summary>
    [Display(Name = nameof(SdSettingsViewModelRes.TempoLimiteEmMinutos), ResourceType = typeof(SdSettingsViewModelRes))]
    [Range(1, int.MaxValue, ErrorMessageResourceName = nameof(SdSettingsViewModelRes.TempoLimiteEmMinutosErro), ErrorMessageResourceType = typeof(SdSettingsViewModelRes))]
    public int TempoLimiteEmMinutos { get; set; } = 15;

    [Display(Name = nameof(SdSettingsViewModelRes.PinSize), ResourceType = typeof(SdSettingsViewModelRes))]
    public string PinSize { get; set; } = "md";

    [Display(Name = nameof(SdSettingsViewModelRes.TempoAtualizacaoEmSegundos), ResourceType = typeof(SdSettingsViewModelRes))]
    [Range(1, int.MaxValue, ErrorMessageResourceName = nameof(SdSettingsViewModelRes.TempoAtualizacaoEmSegundosErro), ErrorMessageResourceType = typeof(SdSettingsViewModelRes))]
    public int TempoAtualizacaoEmSegundos { get; set; } = 15;

    /// <summary>
    /// This and RotaProvider are free strings with only a default; no attribute limits what text
    /// binds.
    /// </summary>
    [Display(Name = "Momento da impressão de cozinha")]
    public string MomentoImpressao { get; set; } = "ImprimirImediato";

    [Display(Name = "Provedor da roteirização")]
    public string RotaProvider { get; set; } = "Local";

    /// <summary>
    /// Starts at 3000 metres, and the field below at 300; each is validated against its own range
    /// only.
    /// </summary>
    [Display(Name = nameof(SdSettingsViewModelRes.GrupoDistanciaMaximaEmMetros), ResourceType = typeof(SdSettingsViewModelRes))]
    [Range(1, int.MaxValue, ErrorMessageResourceName = nameof(SdSettingsViewModelRes.GrupoDistanciaMaximaEmMetrosErro), ErrorMessageResourceType = typeof(SdSettingsViewModelRes))]
    public int GrupoDistanciaMaximaEmMetros { get; set; } = 3000;

    [Display(Name = nameof(SdSettingsViewModelRes.GrupoDistanciaUnificarEmMetros), ResourceType = typeof(SdSettingsViewModelRes))]
    [Range(1, int.MaxValue, ErrorMessageResourceName = nameof(SdSettingsViewModelRes.GrupoDistanciaUnificarEmMetrosErro), ErrorMessageResourceType = typeof(SdSettingsViewModelRes))]
    public int GrupoDistanciaUnificarEmMetros { get; set; } = 300;

    [Display(Name = nameof(SdSettingsViewModelRes.GrupoQtdPedidosPadrao), ResourceType = typeof(SdSettingsViewModelRes))]
    [Range(1, int.MaxValue, ErrorMessageResourceName = nameof(SdSettingsViewModelRes.GrupoQtdPedidosPadraoErro), ErrorMessageResourceType = typeof(SdSettingsViewModelRes))]
    public int GrupoQtdPedidosPadrao { get; set; } = 3;
}
