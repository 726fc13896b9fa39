/*
 * Loads the figures that limit service charge and discount changes on one order, then converts,
 * validates and packages a requested change. Carregar builds a TaxaDescontoPedido snapshot from
 * the order service, the sales hub and the order row. Calcular turns a typed amount or rate into
 * both forms. Validar checks the result against coupon and cashback use, the service base and the
 * amount already paid. MontarAtualizacao combines it with the side that is left unchanged.
 * TaxaDescontoViewModel carries the option, field and typed numbers alongside the snapshot.
 */
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

using Consumer.CommonObjects.Responses;
using Consumer.Resources.App.Forms;
using Consumer.Resources.Mobile.Comanda.Views.Home;
using Consumer.ServiceAbstractions.Services.Credenciais;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.Services.Config;
using Consumer.Services.Pedido;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.DbClient;
using CALVONO.Consumer.Data.Enumeradores;
using CALVONO.Consumer.Mobile.App_Code;
using CALVONO.Consumer.Mobile.Helpers;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Models
{
	public class TaxaDescontoViewModel
	{
		public int CodigoPedido { get; set; }
		public int NumeroMesa { get; set; }

		public OpcaoTaxaDesconto Opcao { get; set; }
		public decimal Valor { get; set; }

		/// <summary>
		/// Defaults to Valor, so a typed number is read as an amount unless the form sets
		/// Percentual.
		/// </summary>
		public CampoTaxaDesconto Campo { get; set; } = CampoTaxaDesconto.Valor;
		public decimal Percentual { get; set; }

		public TaxaDescontoPedido Pedido { get; set; }
	}

	public sealed class TaxaDescontoPedido
	{
		/// <summary>
		/// The internal constructor means that, outside this assembly, instances come only from
		/// Carregar.
		/// </summary>
		internal TaxaDescontoPedido()
		{
		}

		public int CodigoPedido { get; internal set; }

		public decimal ValorItens { get; internal set; }

		public decimal BaseServico { get; internal set; }
		public decimal ValorEntrega { get; internal set; }
		public decimal ValorIcmsDeson { get; internal set; }
		public decimal ValorTotalPago { get; internal set; }

		public decimal ValorServico { get; internal set; }
		public decimal? PercentualServico { get; internal set; }

		public decimal ValorDesconto { get; internal set; }
		public decimal? PercentualDesconto { get; internal set; }

		public bool CupomAplicado { get; internal set; }
		public bool CashbackUtilizado { get; internal set; }

		/// <summary>
		/// Service can be charged only when its calculation base is positive.
		/// </summary>
		public bool PermiteCobrarServico => BaseServico > 0;

		public bool PermiteDesconto => !CupomAplicado && !CashbackUtilizado;

		/// <summary>
		/// The coupon is checked before cashback, so when both were used the coupon message wins;
		/// null means a discount is allowed.
		/// </summary>
		public string MotivoBloqueioDesconto
		{
			get
			{
				if (CupomAplicado)
					return PagamentoRes.DescontoBloqueadoCupom;
				if (CashbackUtilizado)
					return PagamentoRes.DescontoBloqueadoCashback;
				return null;
			}
		}

		/// <summary>
		/// Each ThrowWhenFalse turns a failed service response into a ResponseException, which the
		/// catch converts into a failed response carrying its message. Other exceptions are not
		/// caught. Taxes, totals and cashback are all fetched before any value is read, so a
		/// failure in any of them stops the load.
		/// </summary>
		public static SingleResponse<TaxaDescontoPedido> Carregar(ConsumerContext db, IVendaHubService srvvenda, int codPedido)
		{
			try
			{
				var service = new PedidoService(AppFacade.Logger, db);
				var taxasDescontos = service.SelecionarTaxasDescontos(codPedido);
				taxasDescontos.ThrowWhenFalse();
				var totalizacao = service.TotalizarItens(codPedido);
				totalizacao.ThrowWhenFalse();
				var retornarProx = srvvenda.RetornarUsoCashbackPedido(codPedido);
				retornarProx.ThrowWhenFalse();
				var taxas = taxasDescontos.Model;
				var totais = totalizacao.Model;
				// A missing order row and a null coupon code both give null here, which leaves
				// CupomAplicado false.
				var codigoCupom = (
					from r in db.PEDIDOS
					where r.CODIGO == codPedido
					select r.CODIGOCUPOM
				).FirstOrDefault();

				var pedido = new TaxaDescontoPedido
				{
					CodigoPedido = codPedido,
					ValorItens = totais.ValorTotalItensNaoGorjeta,
					BaseServico = totais.ValorBaseCalculoServico,
					ValorIcmsDeson = totais.ValorTotalIcmsDeson,
					ValorEntrega = taxas.ValorEntrega,
					ValorTotalPago = service.CalcularTotalPago(codPedido),
					ValorServico = CalcularPeloPercentual(totais.ValorBaseCalculoServico, taxas.PercentualTaxaServico, taxas.TotalServico),
					PercentualServico = taxas.PercentualTaxaServico,
					ValorDesconto = CalcularPeloPercentual(totais.ValorTotalItensNaoGorjeta, taxas.PercentualDesconto, taxas.TotalDesconto),
					PercentualDesconto = taxas.PercentualDesconto,
					CupomAplicado = codigoCupom.HasValue
				};

				var cashback = retornarProx.Model;
				// Cashback counts as used only when the hub returns data with a positive amount
				// used on this order.
				pedido.CashbackUtilizado = cashback is not null && cashback.UsadoNoPedido > 0;

				return new SingleResponse<TaxaDescontoPedido>(pedido);
			}
			catch (ResponseException ex)
			{
				return new SingleResponse<TaxaDescontoPedido>(false, ex.Response.Message);
			}
		}

		/// <summary>
		/// Both permissions are required, and the fiscal one is checked only after closing orders
		/// is allowed. A failed check is not caught here and reaches the caller.
		/// </summary>
		public static bool PossuiPermissao(IAcessoService srvacesso, string login)
		{
			var permitir = srvacesso.VerificarPermissaoOuAdmin(login, Permissoes.PermitirFechamentoPedido);
			permitir.ThrowWhenFalse();
			if (!permitir.Model)
				return false;

			var permitirfiscal = srvacesso.VerificarPermissaoOuAdmin(login, Permissoes.OperarModuloFiscal);
			permitirfiscal.ThrowWhenFalse();

			return permitirfiscal.Model;
		}

		/// <summary>
		/// Example: items 100, service 10, delivery 5, discount 20 and ICMS deson 0 give 95.
		/// </summary>
		public decimal CalcularTotalCorrigido(decimal valorServico, decimal valorDesconto)
		{
			return ValorItens + valorServico + ValorEntrega - valorDesconto - ValorIcmsDeson;
		}

		public PercentualValor Calcular(OpcaoTaxaDesconto opcao, CampoTaxaDesconto campo, decimal informado)
		{
			// A discount is measured against the item value, and a service charge against its own
			// base.
			var baseCalculo = opcao == OpcaoTaxaDesconto.Desconto ? ValorItens : BaseServico;

			// With Percentual, the typed number is the rate and the amount is derived from it.
			// Otherwise the typed number is the amount and the rate is derived. Both paths go
			// through CalculoHelper.
			if (campo == CampoTaxaDesconto.Percentual)
			{
				return new PercentualValor
				{
					Percentual = informado,
					Valor = CalculoHelper.CalcularValor(baseCalculo, informado)
				};
			}

			return new PercentualValor
			{
				Percentual = CalculoHelper.CalcularPercentual(baseCalculo, informado),
				Valor = informado
			};
		}

		/// <summary>
		/// Returns the first message that blocks the change, or null when the change is acceptable.
		/// A null Valor or Percentual passes the sign checks, since null compared with 0 is false,
		/// and a null Valor counts as 0 in the total.
		/// </summary>
		public string Validar(OpcaoTaxaDesconto opcao, PercentualValor alteracao)
		{
			if (opcao == OpcaoTaxaDesconto.Desconto)
			{
				if (!PermiteDesconto)
					return MotivoBloqueioDesconto;

				if (alteracao.Valor < 0)
					return PagamentoRes.ValorDescontoNegativo;

				if (alteracao.Percentual < 0)
					return PagamentoRes.PercentualDescontoNegativo;
			}
			else
			{
				if (!PermiteCobrarServico)
					return RemoverHtml(PagamentoTaxaDescontoRes.ImpossivelCobrarServico);

				if (alteracao.Valor < 0)
					return PagamentoRes.ValorServicoNegativo;

				if (alteracao.Percentual < 0)
					return PagamentoRes.PercentualServicoNegativo;
			}

			// The changed side uses the new amount while the other side keeps its loaded amount,
			// so a discount is checked against the current service charge, and the reverse.
			var totalCorrigido = opcao == OpcaoTaxaDesconto.Desconto
				? CalcularTotalCorrigido(ValorServico, alteracao.Valor.GetValueOrDefault())
				: CalcularTotalCorrigido(alteracao.Valor.GetValueOrDefault(), ValorDesconto);

			if (totalCorrigido < 0)
				return PagamentoTaxaDescontoRes.TaxaDescontoValorNegativo;

			// The corrected total may not fall below what was already paid. For example, a payment
			// of 80 against a total of 75 fails, and the message receives 80.00 and 75.00
			// formatted with "n2".
			if (totalCorrigido < ValorTotalPago)
			{
				string mensagem = opcao == OpcaoTaxaDesconto.Desconto
					? PagamentoTaxaDescontoRes.DescontoMaiorQueValorPago
					: PagamentoRes.ServicoMenorQueValorPago;

				return string.Format(mensagem, ValorTotalPago.ToString("n2"), totalCorrigido.ToString("n2"));
			}

			return null;
		}

		public AtualizacaoTaxaDescontoParam MontarAtualizacao(OpcaoTaxaDesconto opcao, PercentualValor alteracao)
		{
			// Both sides are always filled, so the update also carries the untouched side at its
			// loaded rate and amount.
			var taxaAtual = new PercentualValor { Percentual = PercentualServico, Valor = ValorServico };
			var descAtual = new PercentualValor { Percentual = PercentualDesconto, Valor = ValorDesconto };

			return new AtualizacaoTaxaDescontoParam
			{
				Desconto = opcao == OpcaoTaxaDesconto.Desconto ? alteracao : descAtual,
				TaxaServico = opcao == OpcaoTaxaDesconto.TaxaServico ? alteracao : taxaAtual
			};
		}

		/// <summary>
		/// A positive stored rate wins, and the amount is recomputed from the current base. A null
		/// or zero rate keeps the stored amount; for example, a null rate with 15.00 stored returns
		/// 15.00.
		/// </summary>
		private static decimal CalcularPeloPercentual(decimal baseCalculo, decimal? percentual, decimal valorGravado)
		{
			if (percentual is > 0)
				return CalculoHelper.CalcularValor(baseCalculo, percentual.Value);
			return valorGravado;
		}

		private static string RemoverHtml(string texto)
		{
			// Non-greedy, so each tag is removed on its own: "<b>x</b> y" becomes "x y".
			return Regex.Replace(texto, @"<.*?>", string.Empty);
		}
	}
}
