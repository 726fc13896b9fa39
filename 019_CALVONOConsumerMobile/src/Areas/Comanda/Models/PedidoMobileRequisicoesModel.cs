/*
 * Holds the view models for creating, detailing and reviewing an order on mobile. Each wraps a
 * PedidoMobileModel that may be null, and the detail and review models add item sequences and an
 * IsCieloLio flag.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Consumer.Common.Misc.Sequences;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;

using CALVONO.Common;
using CALVONO.Consumer.Data.DbClient;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Models
{
	public class ItemPedidoLocalModel
	{
		/// <summary>
		/// An empty public constructor on a class that declares no members.
		/// </summary>
		public ItemPedidoLocalModel()
		{
		}
	}

	public class PedidoCriacaoViewModel
	{
		public PedidoMobileModel? Pedido { get; set; }

		/// <summary>
		/// The internal setter means only code in this assembly fills the category list, while
		/// Pedido can be set from anywhere.
		/// </summary>
		public IEnumerable<ItemExibicaoInt32>? Categorias { get; internal set; }
	}

	public class PedidoDetalheViewModel
	{
		public PedidoMobileModel? Pedido { get; set; }
		public IEnumerable<Sequence32<ItemEstruturaModel>>? Itens { get; set; }

		/// <summary>
		/// The two enabling flags and ResumoValores have internal setters, so only this assembly's
		/// code assigns them.
		/// </summary>
		public bool HabilitarFechamentoPedido { get; internal set; }
		public bool HabilitarPagamento { get; internal set; }
		public ResumoValoresModel ResumoValores { get; internal set; }
		public bool IsCieloLio { get; set; }
	}

	public class PedidoRevisaoViewModel
	{
		public PedidoMobileModel? Pedido { get; set; }
		public IEnumerable<Sequence32<ItemEstruturaModel>>? Itens { get; set; }
		public bool IsCieloLio { get; set; }
		public string? ReviewToken { get; set; }
		public bool UtilizaNumeroMesa { get; set; }
	}
}
