/*
 * Holds the SmartDelivery settings form and takes its labels and validation messages from the
 * SdSettingsViewModelRes resource class. Each of the six int settings carries a Range attribute
 * that requires at least 1 when the model is validated. All of them except
 * AutoAgrupamentoAposSelecionar start with a default value. AutoAgrupamentoAtivo is derived on
 * read rather than stored.
 */
using Consumer.Resources.Mobile.SmartDelivery.ViewModel;
using CALVONO.Common.Mapas;
using System;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace CALVONO.Consumer.Mobile.Areas.SmartDelivery.ViewModel
{
    public class SdSettingsViewModel
    {
        [Display(Name = "Ativo", ResourceType = typeof(SdSettingsViewModelRes))]
        public bool Ativo { get; set; }

        /// <summary>
        /// Has no initializer, so a new instance starts at 0, which is below the Range minimum and
        /// fails validation until a value of 1 or more is set.
        /// </summary>
        [Display(Name = "AutoAgrupamentoAposSelecionar", ResourceType = typeof(SdSettingsViewModelRes))]
        [Range(1, int.MaxValue, ErrorMessageResourceType = typeof(SdSettingsViewModelRes), ErrorMessageResourceName = "AutoAgrupamentoAposSelecionarErro")]
        public int AutoAgrupamentoAposSelecionar { get; set; }

        /// <summary>
        /// Has no validation attribute, so a null Location passes validation.
        /// </summary>
        [Display(Name = "PontoCentral", ResourceType = typeof(SdSettingsViewModelRes))]
        public Location PontoCentral { get; set; }

        [Display(Name = "TempoLimiteEmMinutos", ResourceType = typeof(SdSettingsViewModelRes))]
        [Range(1, int.MaxValue, ErrorMessageResourceType = typeof(SdSettingsViewModelRes), ErrorMessageResourceName = "TempoLimiteEmMinutosErro")]
        public int TempoLimiteEmMinutos { get; set; } = 15;

        /// <summary>
        /// A free-form string that defaults to "md"; no attribute restricts its value.
        /// </summary>
        [Display(Name = "PinSize", ResourceType = typeof(SdSettingsViewModelRes))]
        public string PinSize { get; set; } = "md";

        [Display(Name = "TempoAtualizacaoEmSegundos", ResourceType = typeof(SdSettingsViewModelRes))]
        [Range(1, int.MaxValue, ErrorMessageResourceType = typeof(SdSettingsViewModelRes), ErrorMessageResourceName = "TempoAtualizacaoEmSegundosErro")]
        public int TempoAtualizacaoEmSegundos { get; set; } = 15;

        [Display(Name = "GrupoDistanciaMaximaEmMetros", ResourceType = typeof(SdSettingsViewModelRes))]
        [Range(1, int.MaxValue, ErrorMessageResourceType = typeof(SdSettingsViewModelRes), ErrorMessageResourceName = "GrupoDistanciaMaximaEmMetrosErro")]
        public int GrupoDistanciaMaximaEmMetros { get; set; } = 3000;

        [Display(Name = "GrupoDistanciaUnificarEmMetros", ResourceType = typeof(SdSettingsViewModelRes))]
        [Range(1, int.MaxValue,ErrorMessageResourceType = typeof(SdSettingsViewModelRes), ErrorMessageResourceName = "GrupoDistanciaUnificarEmMetrosErro")]
        public int GrupoDistanciaUnificarEmMetros { get; set; } = 300;

        [Display(Name = "GrupoQtdPedidosPadrao", ResourceType = typeof(SdSettingsViewModelRes))]
        [Range(1, int.MaxValue, ErrorMessageResourceType = typeof(SdSettingsViewModelRes), ErrorMessageResourceName = "GrupoQtdPedidosPadraoErro")]
        public int GrupoQtdPedidosPadrao { get; set; } = 3;

        /// <summary>
        /// Has no default and no validation, so it stays null until set.
        /// </summary>
        [Display(Name = "GrupoSugerirPor", ResourceType = typeof(SdSettingsViewModelRes))]
        public string GrupoSugerirPor { get; set; }


        /// <summary>
        /// Recomputed on each read from AutoAgrupamentoAposSelecionar: 0 or a negative value gives
        /// false, and 1 or more gives true.
        /// </summary>
        [Display(Name = "AutoAgrupamentoAtivo", ResourceType = typeof(SdSettingsViewModelRes))]
        public bool AutoAgrupamentoAtivo => AutoAgrupamentoAposSelecionar > 0;
    }
}
