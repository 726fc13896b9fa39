/*
 * Holds the smart delivery settings that SdConfigurarService reads and saves. The defaults apply
 * only to a newly built instance, and ObterConfiguracoes overwrites each of them with stored
 * values.
 */
using Consumer.Services.SmartDelivery;
using CALVONO.Common;
using CALVONO.Common.Mapas;

namespace Consumer.Services.SmartDeliveryV2.Models
{
    public class SdSettingsResponse
    {
        public bool Ativo { get; set; }
        public int TempoLimiteEmMinutos { get; set; }
        public int AutoAgrupamentoAposSelecionar { get; set; }
        public string PinSize { get; set; }
        public int TempoAtualizacaoEmSegundos { get; set; }
        public Location PontoCentral { get; set; }
        /// <summary>
        /// The default matches GrupoSugerirPorOptions.DistanciaEntrePedidos, so comparisons against
        /// those options work on plain strings.
        /// </summary>
        public string GrupoSugerirPor { get; set; } = GrupoSugerirPorOptions.DistanciaEntrePedidos;
        public int GrupoDistanciaMaximaEmMetros { get; set; } = 3000;
        public int GrupoDistanciaUnificarEmMetros { get; set; } = 300;
        public int GrupoQtdPedidosPadrao { get; set; } = 3;
        public bool AgruparSomenteProntos { get; set; }
        public string MomentoImpressao { get; set; } = "ImprimirImediato";
        public string RotaProvider { get; set; } = "Local";
    }
}
