/*
 * Order settings bundle. It is mostly boolean switches, plus the default delivery courier code,
 * the password modules as text, the OpcoesSenha option, an optional service fee percentage and a
 * list of available numbers. It holds no logic: unset booleans read false and unset ints read 0.
 */
using System.Collections.Generic;
using Consumer.ServiceAbstractions.Services.All;

namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    public class PedidoConfig
    {
        public bool AlteraEmProducaoAposImpressao { get; set; }
        public bool AtribuiUsuarioNovoPedido { get; set; }
        public bool AtribuiUsuarioNovoPedidoEntregador { get; set; }
        public bool CancelarPedidoSemAbrirTela { get; set; }
        public bool CobraPizzaMaiorValor { get; set; }
        public bool CobrarTaxaServicoPedidoBalcao { get; set; }
        public int CodigoEntregadorPadraoDelivery { get; set; }
        public bool HabilitarCapturaManualBalanca { get; set; }
        public bool ImprimeContaAoMarcarFechamento { get; set; }
        public bool ImprimeContaAposAtendimentoDelivery { get; set; }
        public bool ImprimeContaAposCozinhaDelivery { get; set; }
        public bool ImprimeCupomCancelamento { get; set; }
        public string ModulosSenha { get; set; }
        /// <summary>
        /// This list is null until it is assigned, because no initializer creates it.
        /// </summary>
        public List<int> NumerosDisponiveis { get; set; }
        public bool ObrigatorioUsarWizard { get; set; }
        public OpcoesSenha OpcaoSenha { get; set; }
        /// <summary>
        /// A nullable int, so a missing service fee percentage stays distinct from 0.
        /// </summary>
        public int? PercentualTaxaServico { get; set; }
        public bool RemovePedidoVazioAutomatico { get; set; }
        public bool SolicitarSenhaCardapioDigital { get; set; }
        public bool UtilizaSenha { get; set; }
        public bool VincularRespostasWizardItemPai { get; set; }
    }
}
