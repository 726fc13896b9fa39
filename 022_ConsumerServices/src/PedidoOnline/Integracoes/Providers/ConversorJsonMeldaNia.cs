/*
 * Builds DataTables of MeldaNia order items for display, in two layouts. The JSON overload
 * deserializes the order and folds each top-level item with its children and grandchildren into
 * one "P" row. That row's price is the sum of their line values, each passed through TruncarValor.
 * It then appends subtotal, fee, optional discount and total rows. The DTO overload writes one row
 * per item at every depth, with quantity and unit price in their own columns, and hands nested
 * children to the recursive IterarSubItens. Both first pass the item list through
 * MeldaNiaItensHierarquia.AgruparPorCodigoPai, and both log exceptions and return the partly
 * filled table.
 */
using Consumer.CommonObjects.Logging;
using Consumer.Resources.Services;
using Consumer.Utils.Extensions.Logging;
using MeldaNia.Dto;
using Newtonsoft.Json;
using CALVONO.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace Consumer.Services.PedidoOnline.Integracoes.Providers
{
    public static class ConversorJsonMeldaNia
    {
        /// <summary>
        /// Generates a DataTable containing the details of the items in a MeldaNia order, including
        /// their quantities, prices, and any applicable observations or subitems. Handles special
        /// formatting for certain item types and includes order summary rows for subtotal, delivery
        /// fee, discounts, and total.
        /// </summary>
        /// <param name="jsonMd">
        /// JSON string representing the MeldaNia order. Must follow the expected structure of MdPedidoDto.
        /// </param>
        /// <param name="logger">
        /// Logger instance for recording exceptions or diagnostic information.
        /// </param>
        /// <returns>
        /// A DataTable with columns: name, quantity, price, and tipo. Each row represents an item or summary line in the order.
        /// </returns>
        public static DataTable ObterItensPedido(string jsonMd, ILogger logger)
        {
            DataTable dtItens = new DataTable();
            try
            {
                MdPedidoDto pedidoFromJson = JsonConvert.DeserializeObject<MdPedidoDto>(jsonMd);
                dtItens.Columns.Add("name", typeof(string));
                // Quantity is typed decimal, which matches the decimal Quantidade used below.
                dtItens.Columns.Add("quantity", typeof(decimal));
                dtItens.Columns.Add("price", typeof(decimal));
                dtItens.Columns.Add("tipo", typeof(string));


                List<MdPedidoItemDto> itensAgrupados = MeldaNiaItensHierarquia.AgruparPorCodigoPai(pedidoFromJson.MdItensDto);
                foreach (var item in itensAgrupados)
                {
                    string txt = "";
                    // Each line value (quantity × unit price) goes through TruncarValor before it
                    // is added, so the sum is made of already-processed products, not one
                    // processed total.
                    decimal vrItem = (item.Quantidade * item.ValorUnitario).TruncarValor();
                    // G29 prints the decimal without trailing zeros, e.g. 2.000 becomes "2", and
                    // 0.50 becomes "0,5" or "0.5" depending on the current culture.
                    string qtSubItem = item.Quantidade != 0 ? $"{item.Quantidade:G29}" : "";
                    txt = $"<b>{qtSubItem} {item.NomeProduto}</b>";
                    if (item.Observacoes != null)
                        txt += "\r\n<color='Gray'>Obs.: " + item.Observacoes + "</color>";
                    if (item.MdItensFilhosDto != null)
                    {
                        foreach (var item2 in item.MdItensFilhosDto!.ToList())
                        {
                            vrItem += (item2.Quantidade * item2.ValorUnitario).TruncarValor();
                            qtSubItem = item2.Quantidade != 0 ? $"{item2.Quantidade:G29}" : "";
                            if (item.CodigoTipoProduto == 5)//PIZZAS, tratando código "fração para representar frações mais comuns
                            {
                                // These comparisons use a comma separator, so they only match when
                                // the current culture formats decimals with a comma. "0,3333" only
                                // matches a quantity of exactly 0.3333. E.g. 0.5 under such a
                                // culture prints "0,5" and is shown as "1/2".
                                if (qtSubItem == "0,5") { qtSubItem = "1/2"; }
                                if (qtSubItem == "0,3333") { qtSubItem = "1/3"; }
                                if (qtSubItem == "0,25") { qtSubItem = "1/4"; }
                            }
                            txt += "\r\n" + qtSubItem + " " + item2.NomeProduto;
                            if (!string.IsNullOrEmpty(item2.Observacoes))
                                txt += "\r\n<color='Gray'>Obs.: " + item2.Observacoes + "</color>";
                            if (item2.MdItensFilhosDto != null)
                            {
                                foreach (var item3 in item2.MdItensFilhosDto!.ToList())
                                {
                                    vrItem += (item3.Quantidade * item3.ValorUnitario).TruncarValor();
                                    // Third-level items show no quantity, only a "+" prefix,
                                    // though their value still counts toward vrItem.
                                    txt += "\r\n     +" + item3.NomeProduto + " ";
                                    if (!string.IsNullOrEmpty(item3.Observacoes))
                                        txt += "\r\n<color='Gray'>Obs.: " + item3.Observacoes + "</color>";
                                }
                            }
                        }
                    }
                    dtItens.Rows.Add(new object[] { txt, null, vrItem, "P" });
                }
                // The total row uses the payload's ValorTotal as given, not a sum of the rows
                // above.
                decimal valTotalItens = pedidoFromJson.ValorTotal;
                dtItens.Rows.Add(new object[] { "\t\t" + PedidoOnlineRes.ItensSubTotal,
                    null, pedidoFromJson.ValorItens, "T" });
                dtItens.Rows.Add(new object[] { "\t\t" + PedidoOnlineRes.ItensTaxaEntrega,
                    null, pedidoFromJson.ValorEntrega, "P" });
                // Coupon, cashback and delivery discounts are optional. Each is added only when
                // present and is negated so it reads as a deduction, e.g. a coupon of 5 appears as
                // -5.
                if (pedidoFromJson.ValorCupom != null)
                    dtItens.Rows.Add(new object[] { "\t\t" + PedidoOnlineRes.ItensCupomDesconto,
                        null, -pedidoFromJson.ValorCupom, "P" });
                if (pedidoFromJson.ValorCashback != null)
                    dtItens.Rows.Add(new object[] { "\t\tDESCONTO DE CASHBACK", null,
                        -pedidoFromJson.ValorCashback, "P" });
                if (pedidoFromJson.ValorDescontoEntrega != null)
                    dtItens.Rows.Add(new object[] { "\t\tDESCONTO DE ENTREGA", null,
                        -pedidoFromJson.ValorDescontoEntrega, "P" });
                dtItens.Rows.Add(new object[] { "\t\t" + PedidoOnlineRes.ItensTotal,
                    null, valTotalItens, "T" });
                if (!string.IsNullOrWhiteSpace(pedidoFromJson.Observacao))
                    dtItens.Rows.Add(new object[] { "\r\n<b>Observação do Pedido:</b>\r\n" +
                        pedidoFromJson.Observacao, null, null, "O" });
            }
            catch (Exception exc)
            {
                // When the logger is null the exception is dropped without a trace, and the table
                // built so far is still returned.
                if (logger is not null)
                    logger.WriteException(exc);
            }
            return dtItens;
        }

        /// <summary>
        /// Unlike the JSON overload, this adds no summary or order-observation rows. A zero unit
        /// price or quantity on a top-level item is stored as null.
        /// </summary>
        public static DataTable ObterItensPedido(MdPedidoDto pedidoFromJson, ILogger logger)
        {
            DataTable dtItens = new DataTable();
            try
            {
                dtItens.Columns.Add("name", typeof(string));
                dtItens.Columns.Add("quantity", typeof(decimal));
                dtItens.Columns.Add("price", typeof(decimal));
                dtItens.Columns.Add("tipo", typeof(string));


                List<MdPedidoItemDto> itensAgrupados = MeldaNiaItensHierarquia.AgruparPorCodigoPai(pedidoFromJson.MdItensDto);
                foreach (var item in itensAgrupados)
                {
                    decimal? valor = null;
                    decimal? qtd = null;
                    if (item.ValorUnitario != 0)
                        valor = item.ValorUnitario;
                    if (item.Quantidade != 0)
                        qtd = item.Quantidade;

                    dtItens.Rows.Add(new object[] { item.NomeProduto, qtd, valor, "P" });
                    if (item.Observacoes != null)
                        dtItens.Rows.Add(new object[] { "\t* " + item.Observacoes, null, null, "S1" });
                    if (item.MdItensFilhosDto != null)
                        IterarSubItens(dtItens, item.MdItensFilhosDto!.ToList(), 1, logger);
                }
            }
            catch (Exception exc)
            {
                if (logger is not null)
                    logger.WriteException(exc);
            }
            return dtItens;
        }

        /// <summary>
        /// Appends rows for a list of children at depth nivel, indented with nivel tabs and tagged
        /// "S" plus the level, and recurses into each child's children with nivel + 1. Quantity and
        /// unit price are written as they are, zeros included. An exception stops only the current
        /// list: it is logged, and the caller's loop goes on with its next item.
        /// </summary>
        internal static void IterarSubItens(DataTable dtItens, List<MdPedidoItemDto> subList, int nivel, ILogger logger)
        {
            try
            {
                string tab = "\t";
                string tabs = "";
                // E.g. nivel 2 gives two tabs and the tag "S2".
                for (int i = 1; i <= nivel; i++)
                    tabs += tab;

                foreach (var item in subList)
                {
                    dtItens.Rows.Add(new object[] { tabs + item.NomeProduto, item.Quantidade, item.ValorUnitario, $"S{nivel}" });
                    if (item.Observacoes != null)
                        dtItens.Rows.Add(new object[] { tabs + tabs + "* " + item.Observacoes, null, null, $"S{nivel + 1}" });
                    if (item.MdItensFilhosDto != null)
                        IterarSubItens(dtItens, item.MdItensFilhosDto!.ToList(), nivel + 1, logger);
                }
            }
            catch (Exception exc)
            {
                if(logger is not null)
                    logger.WriteException(exc);
            }
        }
    }
}
