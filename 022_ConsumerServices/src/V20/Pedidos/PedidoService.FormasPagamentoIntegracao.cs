/*
 * Fills in the payment description of Totem and OrderIntegration delivery orders that came back
 * without one, using the JSON stored for each order. CompletarFormasPagamentoIntegracao picks the
 * pending orders. AdicionarJsonIntegracao then gathers their JSON in batches, one origin at a
 * time, into a single shared dictionary. Finally the description table is read once and passed,
 * with each order's JSON, to DescreverFormasPagamentoIntegracao.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Consumer.Abstractions.Data.Sql;
using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.Services.Infra.RepositoriesCmd.Queries;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;
using CALVONO.Common;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Pedidos
{
    public partial class PedidoService
    {
        /// <summary>
        /// Changes the given orders in place. Any failure is logged and swallowed, so the search
        /// that called it still returns its list, and orders that were set before the failure keep
        /// their new value.
        /// </summary>
        private void CompletarFormasPagamentoIntegracao(IReadOnlyCollection<PedidoDeliveryInfo> pedidos)
        {
            var pendentes = pedidos
                .Where(pedido => string.IsNullOrEmpty(pedido.FormasPagamento))
                .Where(pedido => pedido.OrigemEnum == PedidoOrigens.Totem || pedido.OrigemEnum == PedidoOrigens.OrderIntegration)
                .ToList();

            if (pendentes.Count == 0)
                return;

            try
            {
                var jsonPorPedido = new Dictionary<int, string>();

                // Totem runs first, so if both queries return the same order code, the Totem JSON
                // is kept and the later one is ignored.
                AdicionarJsonIntegracao(jsonPorPedido, pendentes, PedidoOrigens.Totem, PedidoQuery.CreateSelecaoJsonMeldaNia);
                AdicionarJsonIntegracao(jsonPorPedido, pendentes, PedidoOrigens.OrderIntegration, PedidoQuery.CreateSelecaoJsonDeliveryHub);

                if (jsonPorPedido.Count == 0)
                    return;

                // Loaded only when some JSON was found. A repeated key in this table makes
                // ToDictionary throw, which lands in the catch below.
                var formasPagamento = Options.CmdUnit.DbCmd
                    .GetData(PedidoQuery.CreateSelecaoDescricaoFormasPagamento(), PedidoMap.MapToDescricaoFormaPagamento)
                    .ToDictionary(forma => forma.Key, forma => forma.Value);

                foreach (var pedido in pendentes)
                {
                    if (jsonPorPedido.TryGetValue(pedido.Codigo, out var json))
                        pedido.FormasPagamento = DescreverFormasPagamentoIntegracao(pedido, json, formasPagamento);
                }
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
            }
        }

        private void AdicionarJsonIntegracao(Dictionary<int, string> jsonPorPedido, IEnumerable<PedidoDeliveryInfo> pendentes,
            PedidoOrigens origem, Func<IReadOnlyCollection<int>, ISqlCmd> criarConsulta)
        {
            var codigos = pendentes.Where(pedido => pedido.OrigemEnum == origem)
                .Select(pedido => pedido.Codigo)
                .ToList();

            // Codes go out in slices of CodigosPorConsulta. With 1203 codes, the slices start at
            // 0, 500 and 1000 and hold 500, 500 and 203 codes.
            for (int inicio = 0; inicio < codigos.Count; inicio += CodigosPorConsulta)
            {
                var lote = codigos.Skip(inicio).Take(CodigosPorConsulta).ToList();

                var jsons = Options.CmdUnit.DbCmd.GetData(criarConsulta(lote), PedidoMap.MapToPedidoIntegracaoJsonInfo);

                foreach (var extracao in jsons)
                {
                    // An empty JSON is skipped without claiming the code, so a later row for the
                    // same order can still supply one.
                    if (!jsonPorPedido.ContainsKey(extracao.CodigoPedido) && !string.IsNullOrEmpty(extracao.Json))
                        jsonPorPedido.Add(extracao.CodigoPedido, extracao.Json);
                }
            }
        }

    }
}
