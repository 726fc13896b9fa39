/*
 * Holds the state that the other parts of PedidoOnlineService share: Settings, the Bloco block,
 * one integration service per provider, the current queue and the ContemErros flag. The
 * parameterless constructor assigns nothing, so these properties must be set before calling
 * methods that read them.
 */
namespace Consumer.Services.PedidoOnline
{
	using System.Collections.Generic;
	using Consumer.Services.PedidoOnline.Integracoes.Providers;
	using Modelos;
	using CALVONO.Common;
	using CALVONO.Common.Extensions;
	using CALVONO.Consumer.Data.Context;
	using CALVONO.Consumer.Data.Entities;

	using Responses = Consumer.CommonObjects.Responses;

	/// <summary>
	/// Integracoes de pedido online (delivery/pedido eletronico) do Consumer.PDV.
	///
	/// Partial class: Inicializacao (startup/shutdown), Integracao (atendimento/persistencia)
	/// e Acoes (excluir/cancelar/robustez) ficam em arquivos separados.
	/// </summary>
	public partial class PedidoOnlineService : ServiceContext
    {
        private const string INDOOR_TABLE = "TABLE";

        /// <summary>
        /// The action methods set this to true when they catch an error, and none of them resets
        /// it.
        /// </summary>
        public bool ContemErros { get; set; } = false;

        public List<PedidoOnlineViewModel> FilaPedidosAtual { get; set; }

		public PedidoOnlineSettings Settings { get; set; }

		public BlocoDH Bloco { get; set; }

		public MeldaNiaIntegracaoService MeldaNia { get; set; }
		public IFoodDHIntegracaoService IFood { get; set; }
		public ApiTerceiroDHIntegracaoService ApiTerceiro { get; set; }
		public DidiDHIntegracaoService Didi { get; set; }
		public OpenDeliveryDHIntegracaoService OpenDelivery { get; set; }
		public KeetaDHIntegracaoService Keeta { get; set; }

		#region Construtor

		public PedidoOnlineService()
		{                   
		}


		#endregion
	}
}
