/*
 * Assembles the sale summary for an order: its totals, item tree and payments. It then flags
 * whether the order needs recalculating and whether the item sum disagrees with the recorded item
 * total. SelecionarResumoVenda gathers all data on one unit and calls
 * ConferirDivergenciaTotaisInternal last, because that method reads Itens and Totais from the
 * model.
 */
using System;
using System.Linq;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using System.Diagnostics;
using CALVONO.Common;

namespace Consumer.Services.V20.Pedidos
{
    partial class VendaHubService
    {
        /// <summary>
        /// Resets TotaisDivergentes and SomaItensConferida first, so every early return leaves them
        /// at false and 0. Only rows with a Principal.Item are passed, together with
        /// Totais.ValorItens, to ConferenciaTotaisPedido.Conferir, and its Divergente and SomaItens
        /// are copied back.
        /// </summary>
        private void ConferirDivergenciaTotaisInternal(ResumoVendaModel modelo, bool pedidoExcluido)
        {
            modelo.TotaisDivergentes = false;
            modelo.SomaItensConferida = 0;

            if (modelo.Itens == null || modelo.Itens.Count == 0 || modelo.Totais == null)
            {
                return;
            }

            // Deleted orders skip the check and keep the reset values.
            if (pedidoExcluido)
            {
                return;
            }

            var itens = modelo.Itens
                .Where(r => r.Principal != null && r.Principal.Item != null)
                .Select(r => r.Principal.Item);

            var resultado = ConferenciaTotaisPedido.Conferir(itens, modelo.Totais.ValorItens);

            modelo.TotaisDivergentes = resultado.Divergente;
            modelo.SomaItensConferida = resultado.SomaItens;
        }

        public SingleResponse<ResumoVendaModel> SelecionarResumoVenda(int codPedido)
        {
            SingleResponse<ResumoVendaModel> resposta;
            var estr = new SelecaoEstruturaParam();
            IUnitOptions options = null;

            // The stopwatch starts before the unit is created, so the registered time includes
            // connecting and disconnecting.
            var stopwatch = Stopwatch.StartNew();

            try
            {
                var modelo = new ResumoVendaModel();

                options = UnitUtils.Create(Logger, DbSettings);

                var pedidoSvc = Factory.CriarPedidoService(options);
                var itemSvc = Factory.CriarItemPedidoService(options);
                var pagSvc = Factory.CriarPagamentoService(options);

                var resumo = pedidoSvc.SelecionarResumo(codPedido);
                resumo.ThrowWhenFalse();

                var pedido = resumo.Model;

                var valores = pedidoSvc.SelecionarValores(codPedido);
                valores.ThrowWhenFalse();

                modelo.Totais = valores.Model;

                // For a deleted order, ApenasAtivos is turned off so that the item list also
                // includes inactive items.
                var pedidoExcluido = pedido.SituacaoEnum == PedidoSituacoes.EXCLUIDO;

                if (pedidoExcluido)
                {
                    estr.ApenasAtivos = false;
                }

                var itens = itemSvc.ListarItemVisaoEstrutura(codPedido, estr);
                itens.ThrowWhenFalse();

                modelo.Itens = itens.Model.ToList();

                // Rows without Principal.Item are skipped; one item without a total forces
                // recalculation.
                var semValor = modelo.Itens.Any(r => r.Principal != null && r.Principal.Item != null && !r.Principal.Item.ValorTotal.HasValue);

                var pagamentos = pagSvc.SelecionarListaResumo(codPedido);
                pagamentos.ThrowWhenFalse();

                modelo.Pagamentos = pagamentos.Model.ToList();
                // Recalculation is needed when any item lacks a total or the order is not marked
                // Calculado.
                modelo.PrecisaCalcular = semValor || !pedido.Calculado;
                modelo.Tag = pedido.Tag;

                ConferirDivergenciaTotaisInternal(modelo, pedidoExcluido);

                resposta = new SingleResponse<ResumoVendaModel>(modelo);
            }
            catch (ResponseException exception)
            {
                Logger?.WriteException(exception);

                resposta = exception.Response.ToSingleResponse<ResumoVendaModel>();
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);

                resposta = new SingleResponse<ResumoVendaModel>(exception);
            }
            finally
            {
                options?.Disconnect();
            }

            // Timing stops after the finally block, so failed calls are registered with Execution
            // too.
            stopwatch.Stop();

            Execution.Register(this, stopwatch.Elapsed);

            return resposta;
        }
    }
}
