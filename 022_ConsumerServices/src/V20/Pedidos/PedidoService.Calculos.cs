/*
 * Computes an order's service charge and discount from its stored percentages.
 * TotalizarItensInternal loads the order and its items once and sums each item's total into
 * several buckets: the overall total, desonerated ICMS, the service-charge base, and gorjeta
 * versus non-gorjeta items. CalcularTaxaDescontoInternal uses those buckets. It applies each
 * positive percentage to its matching base through CalcularInternal, validates the order, saves it
 * and logs the resulting values.
 */
using Consumer.Utils.Extensions.Logging;
namespace Consumer.Services.V20.Pedidos
{
    using Consumer.CommonObjects;
    using Consumer.ServiceAbstractions.Repositories.Models;
    using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
    using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
    using Consumer.Services.Pedido;
    using Consumer.Utils.Extensions.Responses;
    using CALVONO.Common;
    using CALVONO.Common.Data.Command.Patterns.V2.Repositories;
    using CALVONO.Common.Extensions;
    using CALVONO.Consumer.Data.Entities;
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;

    public partial class PedidoService
    {
        #region Modify

        /// <summary>
        /// A percentage takes precedence over a value. When perc is set, val is ignored and
        /// CalculoHelper.CalcularValor is used. When only val is set,
        /// CalculoHelper.CalcularPercentual is used. When both are null, the result is null.
        /// </summary>
        private decimal? CalcularInternal(decimal baseCalculo, decimal? perc, decimal? val = null)
        {
            decimal? retValor = null;
            if (perc != null)
            {
                retValor = CalculoHelper.CalcularValor(baseCalculo, perc.Value);
            }
            else if (val != null)
            {
                retValor = CalculoHelper.CalcularPercentual(baseCalculo, val.Value);
            }
            return retValor;
        }

        private TotalItens TotalizarItensInternal(int codPedido)
        {
            var retorno = new TotalItens();

            var codsDetGorjeta = srvProduto.RetornarCodigoDetalheGorjeta();
            // The gorjeta detail codes are required, so a failed lookup throws before any total is
            // computed.
            codsDetGorjeta.ThrowWhenFalse();

            var isGorjeta = false;
            var detalhesGorjeta = codsDetGorjeta.Model;

            var pedido = SelecionarValidacaoInternal(codPedido, true);

            // The discount base is the order-level sum from SomarValoresPedido, not a sum built
            // from the item loop below.
            retorno.ValorBaseCalculoDesconto = pedido.SomarValoresPedido();

            var selParam = new FiltroItem(true, false, false);
            var itensPedidoPai = Options.Unit.PedidoItem.ListarPorPedido(codPedido, selParam);
            foreach (var itemPedidoPai in itensPedidoPai)
            {
                // Every listed item adds to this total, whichever buckets it also falls into.
                retorno.ValorTotalItensIncuindoGorjeta += itemPedidoPai.ValorTotal;

                if (itemPedidoPai.ICMSDESONDESCNF.ToInt32() == 1)
                {
                    retorno.ValorTotalIcmsDeson += itemPedidoPai.VALORICMSDESON.ToDecimal();
                }

                // Resetting the flag for each item keeps the previous item's result from carrying
                // over.
                isGorjeta = false;
                //Se não existir configuração para a detalhe, não entrará no cálculo não será considerado.
                //Mas se tiver configuração, realiza cálculo de serviço caso o campo "Lançar taxa de serviço" do produto 
                //for true que seria neste caso o campo "ISENTOTAXASERVICO" = "N", será considerado.
                if (itemPedidoPai.PRODUTODETALHE.PRODUTOS.ISENTOTAXASERVICO == OpcoesSN.Nao)
                {
                    // Types 2 and 4 also require the parent item's product to be non-exempt. For
                    // example, a non-exempt modifier under an exempt parent stays out of the
                    // service base.
                    switch (itemPedidoPai.CODIGOITEMPEDIDOTIPO.ToInt32())
                    {
                        //Quando tiver modificadores, ele verifica a configuração do item pai
                        case 2:
                        case 4:
                            isGorjeta = itemPedidoPai.ITEMPEDIDOPAI.PRODUTODETALHE.PRODUTOS.ISENTOTAXASERVICO == OpcoesSN.Nao;
                            break;

                        //Quando for produto, tipo Simples, considera a configuração dele
                        default:
                            isGorjeta = true;
                            break;
                    }
                }

                if (isGorjeta)
                {
                    retorno.ValorBaseCalculoServico += itemPedidoPai.ValorTotal;
                }

                // Each item lands in exactly one of the gorjeta or non-gorjeta buckets. With an
                // empty code list, the short-circuit skips the Value read and every item counts as
                // non-gorjeta.
                if (detalhesGorjeta.Count() > 0 && detalhesGorjeta.Contains(itemPedidoPai.CODIGOPRODUTODETALHE.Value))
                {
                    retorno.ValorTotalItensGorjeta += itemPedidoPai.ValorTotal;
                }
                else
                {
                    retorno.ValorTotalItensNaoGorjeta += itemPedidoPai.ValorTotal;
                }
            }

            return retorno;
        }

        private void CalcularTaxaDescontoInternal(int codPedido)
        {
            var pedido = SelecionarValidacaoInternal(codPedido, true);
            // A null percentage counts as zero here. The order is left untouched unless at least
            // one percentage is nonzero.
            if ((pedido.PERCENTUALTAXASERVICO ?? 0) == 0 && (pedido.PERCENTUALDESCONTO ?? 0) == 0)
            {
                return;
            }

            var totalItens = TotalizarItensInternal(codPedido);

            decimal? resultadoCalculo;

            // A null or non-positive percentage fails this lifted comparison, so TOTALSERVICO
            // keeps its stored value. The same applies to TOTALDESCONTO below.
            if (pedido.PERCENTUALTAXASERVICO > 0)
            {
                resultadoCalculo = CalcularInternal(
                    totalItens.ValorBaseCalculoServico, pedido.PERCENTUALTAXASERVICO, null);
                pedido.TOTALSERVICO = resultadoCalculo;
            }

            if (pedido.PERCENTUALDESCONTO > 0)
            {
                resultadoCalculo = CalcularInternal(
                    totalItens.ValorBaseCalculoDesconto, pedido.PERCENTUALDESCONTO, null);
                pedido.TOTALDESCONTO = resultadoCalculo;
            }

            // Validation runs before Modify and throws on failure, so an invalid order is never
            // handed to the repository.
            pedido.GetValidationResponse().ThrowWhenFalse();
            Options.Unit.Pedido.Modify(pedido);
            Logger?.WriteInfo($"Serviço: {pedido.TOTALSERVICO} ({pedido.PERCENTUALTAXASERVICO}%)");
            Logger?.WriteInfo($"Desconto: {pedido.TOTALDESCONTO} ({pedido.PERCENTUALDESCONTO}%)");
            GravarLogValores(pedido);
        }
        #endregion Modify
    }
}
