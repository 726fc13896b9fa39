/*
 * Settings holder for the online-order code: every member is an auto-property with no logic, so
 * the logger, observability hook and token callback are whatever the creator assigns, and unset
 * references stay null.
 */
using Consumer.Common.Versoes;
using Consumer.CommonObjects.Logging;
using Consumer.Logs.Observability;
using DeliveryIntegration.Domain.Observability;
using CALVONO.Gestor.Dto;
using System;
using System.Threading.Tasks;

namespace Consumer.Services.PedidoOnline
{
    public class PedidoOnlineSettings
    {
        public int CodigoUsuario { get; set; }
        public string Conexao { get; set; }
        public string SerialHDeCPUeMAC { get; set; }
        public string ObterIdentificadorCompletoMaquina { get; set; }
        public IVersaoConsumer VersaoConsumer { get; set; }
        public AssinaturaCompletaDto Assinatura { get; set; }
        public string VersaoSistemaResumida { get; set; }
        public ILogger Logger { get; set; }
        /// <summary>
        /// Asynchronous delegate; this class never invokes it, so when and how often it runs is up
        /// to whoever reads these settings.
        /// </summary>
        public Func<Task<string>> GetAccessTokenCallback { get; set; }
        public IObservability Observability { get; set; }
        /// <summary>
        /// As a System.Version it compares component by component, unlike the string
        /// VersaoSistemaResumida.
        /// </summary>
        public Version VersaoSistema { get; set; }
        public int CodigoPDV { get; set; }
        public int CodigoFilial { get; set; }
        /// <summary>Whether the establishment is closed for online orders (kept in step with the platforms).</summary>
        public bool EstaFechado { get; set; }
        public bool IFoodAtivarCancelamentoAutomatico { get; set; }
        public bool IFoodDesativarAutoCancelarFilaCozinha { get; set; }
        public bool IFoodDesativarAutoCancelarPedidosFinalizados { get; set; }
    }
}
