/*
 * Turns a DeliveryHub order JSON into a DataTable for display, with the columns name, quantity,
 * price and tipo. Each top-level item becomes one "P" row. Its text merges the item, its
 * observation and up to two levels of sub-items, and its price sums all those lines. Subtotal,
 * delivery fee and total rows taken from the payload follow, then an optional order-observation
 * row tagged "O". Any exception is logged and the rows built so far are returned.
 */
using DeliveryIntegration.Domain.Models;
using Newtonsoft.Json;
using System;
using Consumer.CommonObjects.Logging;
using Consumer.Utils.Extensions.Logging;
using Consumer.Resources.Services;
using System.Linq;
using System.Data;

namespace Consumer.Services.PedidoOnline.Integracoes.Providers
{
    public static class ConversorJsonDeliveryHub
    {
        /// <summary>
        /// Gera tabela de itens de um pedido do DeliveryHub. Suporta subitens.
        /// </summary>
        public static DataTable ObterItensPedido(string jsonIfood, ILogger logger)
        {
            DataTable dtItens = new DataTable();
            try
            {
                PedidoModel pedidoFromJson = JsonConvert.DeserializeObject<PedidoModel>(jsonIfood);
                dtItens.Columns.Add("name", typeof(string));
                dtItens.Columns.Add("quantity", typeof(int));
                dtItens.Columns.Add("price", typeof(decimal));
                dtItens.Columns.Add("tipo", typeof(string));
                // With no items, the table is returned with its columns but without any summary
                // rows.
                if (pedidoFromJson.Items == null) return dtItens;
                foreach (var item in pedidoFromJson.Items!)
                {
                    string txt = "";
                    // A zero quantity prints no number, which leaves only a leading space before
                    // the name.
                    string qtSubItem = item.Quantity != 0 ? $"{item.Quantity}" : "";
                    txt = $"<b>{qtSubItem} {item.Name}</b>";
                    if (item.Observations != null)
                        txt += "\r\n<color='Gray'>Obs.: " + item.Observations + "</color>";
                    // The price adds quantity times unit price over the item and every sub-item at
                    // both nested levels; e.g. 2 × 10 plus one sub-item of 1 × 3 gives 23.
                    decimal vrItem = item.Quantity * item.UnitPrice;
                    if (item.SubItens != null)
                    {
                        foreach (var item2 in item.SubItens!.ToList())
                        {
                            qtSubItem = item2.Quantity != 0 ? $"{item2.Quantity}" : "";
                            txt += "\r\n" + qtSubItem + " " + item2.Name;
                            vrItem += item2.Quantity * item2.UnitPrice;
                            if (item2.SubItens != null)
                            {
                                foreach (var item3 in item2.SubItens!.ToList())
                                {
                                    qtSubItem = item3.Quantity != 0 ? $"{item3.Quantity}" : "";
                                    txt += "\r\n" + qtSubItem + " " + item3.Name;
                                    vrItem += item3.Quantity * item3.UnitPrice;
                                }
                            }
                        }
                    }
                    // The quantity column stays null, since the quantity is already written into
                    // the text.
                    dtItens.Rows.Add(new object[] { txt, null, vrItem, "P" });
                }
                // Summary amounts come from the payload's Total, not from the rows above; subtotal
                // and total are tagged "T" and the fee "P".
                dtItens.Rows.Add(new object[] { "\t\t" + PedidoOnlineRes.ItensSubTotal, null, pedidoFromJson.Total.SubTotal, "T" });
                dtItens.Rows.Add(new object[] { "\t\t" + PedidoOnlineRes.ItensTaxaEntrega, null, pedidoFromJson.Total.DeliveryFee, "P" });
                dtItens.Rows.Add(new object[] { "\t\t" + PedidoOnlineRes.ItensTotal, null, pedidoFromJson.Total.OrderAmount, "T" });

                if (!string.IsNullOrWhiteSpace(pedidoFromJson.CustomerObservations))
                    dtItens.Rows.Add(new object[] { "\r\n<b>Observação do Pedido:</b>\r\n" + pedidoFromJson.CustomerObservations, null, null, "O" });
            }
            catch (Exception exc) { logger.WriteException(exc); }
            return dtItens;
        }
    }
}
