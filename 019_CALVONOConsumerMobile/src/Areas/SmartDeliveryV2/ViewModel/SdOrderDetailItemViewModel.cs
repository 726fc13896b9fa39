using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Consumer.Services.SmartDeliveryV2.Models;

namespace CALVONO.Consumer.Mobile.Areas.SmartDeliveryV2.ViewModel;

/// <summary>
/// One line of an order's item list, built as ready-made HTML. Text is HTML-encoded and only the
/// "&lt;br /&gt;" joins between subitems are raw markup.
/// </summary>
public class SdOrderDetailItemViewModel
{
    /// <summary>
    /// Prefix that marks a fractional portion, as in "1/2 Pizza".
    /// </summary>
    private const string MarcadorFracao = "1/";

    public string itemDescriptionHtml { get; set; }
    public string itemTotalPrice { get; set; }
    public string itemChildrenDescriptionHtml { get; set; }

    public static SdOrderDetailItemViewModel ConvertFrom(
        SdOrderDetailItemResponse itemPedidoResponse,
        SdOrderDetailItemResponse pai = null)
    {
        if (pai == null)
        {
            // Item de nível superior: descrição simples.
            return new SdOrderDetailItemViewModel
            {
                itemDescriptionHtml = HttpUtility.HtmlEncode($"{FormatarQuantidade(QuantidadeDoItem(itemPedidoResponse))}x {itemPedidoResponse.itemName}"),
                itemTotalPrice = itemPedidoResponse.itemTotalPrice.ToString("N2"),
                itemChildrenDescriptionHtml = string.Join("<br />", ConvertFromList(itemPedidoResponse.subItens, itemPedidoResponse).Select(s => s.itemDescriptionHtml).ToArray())
            };
        }
        else
        {
            var descricao = HttpUtility.HtmlEncode(DescreverItemFilho(itemPedidoResponse, pai));

            // Subitens aninhados: anexa em linha própria abaixo da descrição.
            var aninhados = string.Join("<br />", ConvertFromList(itemPedidoResponse.subItens, itemPedidoResponse).Select(s => s.itemDescriptionHtml).ToArray());
            // Leaf subitems add no trailing break.
            if (!string.IsNullOrEmpty(aninhados))
            {
                descricao = descricao + "<br />" + aninhados;
            }

            return new SdOrderDetailItemViewModel
            {
                itemDescriptionHtml = descricao,
                itemTotalPrice = itemPedidoResponse.itemTotalPrice.ToString("N2")
            };
        }
    }

    private static decimal QuantidadeDoItem(SdOrderDetailItemResponse item)
    {
        // Grupo com frações: a quantidade é a soma das quantidades das frações
        if (item.itemType == 6 && item.subItens != null)
        {
            // Type 6 groups get their quantity from their type 7 fractions, rounded to 2 places.
            // Example: three fractions of 0.33 give 0.99.
            return Math.Round(item.subItens
                .Where(s => s.itemType == 7)
                .Sum(s => s.itemQuantity), 2);
        }

        return item.itemQuantity;
    }

    private static string DescreverItemFilho(SdOrderDetailItemResponse item, SdOrderDetailItemResponse pai)
    {
        if (item.itemType == 7)
        {
            // Quando o nome já traz a fração, reaproveita direto
            if (item.itemName != null && item.itemName.Contains(MarcadorFracao))
            {
                // Names that already contain "1/" are used as they are, so the fraction is not
                // prefixed twice.
                return item.itemName;
            }

            // Caso contrário, monta a fração pela quantidade de frações do grupo
            var qtdeFracoes = pai.subItens.Count(s => s.itemType == 7);
            return $"{MarcadorFracao}{qtdeFracoes} {item.itemName}";
        }

        // Reconstrói a quantidade por unidade do grupo à partir do total das frações dele
        var quantidadeGrupo = QuantidadeDoItem(pai);
        // A zero parent quantity is replaced by 1 to avoid division by zero.
        var quantidadePorPai = quantidadeGrupo == 0 ? 1 : quantidadeGrupo;
        // Shows each child per unit of the parent. Example: a child total of 4 under a parent of 2
        // shows "2x Name".
        return $"{FormatarQuantidade(Math.Round(item.itemQuantity / quantidadePorPai, 2))}x {item.itemName}";
    }

    // Esconde zero decimal ao exibir quantidade ao cliente ("2" em vez de "2,00")
    private static string FormatarQuantidade(decimal quantidade)
    {
        // "0.##" drops trailing zeros and keeps at most two decimals. The separator follows the
        // current culture.
        return quantidade.ToString("0.##");
    }

    public static List<SdOrderDetailItemViewModel> ConvertFromList(IEnumerable<SdOrderDetailItemResponse> itensPedido, SdOrderDetailItemResponse pai = null)
    {
        var lista = new List<SdOrderDetailItemViewModel>();
        foreach (var itemPedido in itensPedido ?? Enumerable.Empty<SdOrderDetailItemResponse>())
            lista.Add(ConvertFrom(itemPedido, pai));
        return lista;
    }
}
