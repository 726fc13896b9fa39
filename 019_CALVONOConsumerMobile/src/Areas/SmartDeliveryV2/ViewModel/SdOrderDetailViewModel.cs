/*
 * Builds the order-detail screen model by copying an SdOrderDetailResponse once in ConvertFrom,
 * then derives every display string when it is read: date and time text, N2 prices and a CSS class
 * for each step of the delivery timeline. All timeline classes come from ClasseDaEtapa, which
 * ranks orderStatus and the step code against one fixed sequence, so editing that sequence
 * reorders the whole timeline. Unset step times render as an empty string.
 */
using System;
using System.Web;
using Consumer.Services.SmartDeliveryV2.Models;

namespace CALVONO.Consumer.Mobile.Areas.SmartDeliveryV2.ViewModel;

public class SdOrderDetailViewModel
{
    public int orderId { get; set; }

    public string orderCustomerName { get; set; }

    public string orderCustomerPhone { get; set; }

    public string orderCustomerEmail { get; set; }

    public string orderCreatedDateFormatted => orderCreatedDateTime.ToString("dd/MM/yyy");

    /// <summary>
    /// The quoted 'h' is a literal, so 14:05 renders as 14h05; the nullable step times below use
    /// the same pattern and fall back to an empty string when unset.
    /// </summary>
    public string orderCreatedTimeFormatted => orderCreatedDateTime.ToString("HH'h'mm");

    public string orderAddress { get; set; }

    public string orderOrigin { get; set; }

    public double lat { get; set; }

    public double lng { get; set; }

    public string orderDeliveryMan { get; set; }

    public DateTime orderCreatedDateTime { get; set; }

    public string orderStatus { get; set; }

    public DateTime? orderReadyDateTime { get; set; }

    public DateTime? orderPreparationDateTime { get; set; }

    public DateTime? orderPreparationLimitDateTime { get; set; }

    public DateTime? orderDispatchDateTime { get; set; }

    public DateTime? orderDispatchLimitDateTime { get; set; }

    public DateTime? orderDeliveryDateTime { get; set; }

    public DateTime? orderDeliveryLimitDateTime { get; set; }

    public decimal orderSubtotalPrice { get; set; }

    public decimal orderDeliveryFee { get; set; }

    public decimal orderTotalPrice { get; set; }

    public string orderPreparationTimeFormatted => orderPreparationDateTime?.ToString("HH'h'mm") ?? "";

    public string orderPreparationLimitTimeFormatted => orderPreparationLimitDateTime?.ToString("HH'h'mm") ?? "";

    public string orderReadyTimeFormatted => orderReadyDateTime?.ToString("HH'h'mm") ?? "";

    public string orderDispatchTimeFormatted => orderDispatchDateTime?.ToString("HH'h'mm") ?? "";

    public string orderDispatchLimitTimeFormatted => orderDispatchLimitDateTime?.ToString("HH'h'mm") ?? "";

    public string orderDeliveryTimeFormatted => orderDeliveryDateTime?.ToString("HH'h'mm") ?? "";

    public string orderDeliveryLimitTimeFormatted => orderDeliveryLimitDateTime?.ToString("HH'h'mm") ?? "";

    /// <summary>
    /// N2 gives two decimals with group separators in the current culture, so 1234.5 shows as
    /// 1,234.50 or 1.234,50 depending on culture.
    /// </summary>
    public string orderSubtotalPriceFormatted => orderSubtotalPrice.ToString("N2");

    public string orderDeliveryFeeFormatted => orderDeliveryFee.ToString("N2");

    public string orderTotalPriceFormatted => orderTotalPrice.ToString("N2");

    /// <summary>
    /// The creation step is not looked up, so it is active for every status.
    /// </summary>
    public string orderCreatedCssClass => "active";

    public string orderPreparationCssClass => ClasseDaEtapa("P");

    public string orderReadyCssClass => ClasseDaEtapa("A");

    public string orderDispatchCssClass => ClasseDaEtapa("S");

    public string orderDeliveryCssClass => ClasseDaEtapa("F");

    /// <summary>
    /// Each entry's index is its rank on the timeline; ClasseDaEtapa compares positions in this
    /// array.
    /// </summary>
    static readonly string[] EtapasDoDelivery = { "I", "P", "A", "S", "F" };

    /// <summary>
    /// Steps at or before the current status are active, the one right after is next, the rest
    /// future. With orderStatus A (index 2): P and A are active, S is next, F is future. A status
    /// missing from the array gives index -1, so every step from P to F is future.
    /// </summary>
    private string ClasseDaEtapa(string etapa)
    {
        var indiceStatus = Array.IndexOf(EtapasDoDelivery, orderStatus);
        var indiceEtapa = Array.IndexOf(EtapasDoDelivery, etapa);

        if (indiceEtapa <= indiceStatus) return "active";
        if (indiceEtapa == indiceStatus + 1) return "next";
        return "future";
    }

    public static SdOrderDetailViewModel ConvertFrom(SdOrderDetailResponse pedido)
    {
        // orderOrigin must be non-null because Replace is called on it directly; removing spaces
        // first turns "App / Site" into "App/Site", which is then stripped to an empty string. A
        // null delivery man is shown as "Não atribuído".
        return new SdOrderDetailViewModel
        {
            orderId = pedido.orderId,
            orderCreatedDateTime = pedido.orderCreatedDateTime,
            orderStatus = pedido.orderStatus,
            orderReadyDateTime = pedido.orderReadyDateTime,
            orderCustomerName = pedido.orderCustomerName,
            orderCustomerEmail = pedido.orderCustomerEmail,
            orderCustomerPhone = pedido.orderCustomerPhone,
            orderOrigin = pedido.orderOrigin.Replace(" ", "").Replace("App/Site", "").ToLower(),
            orderAddress = pedido.orderAddress,
            lat = pedido.lat,
            lng = pedido.lng,
            orderDeliveryMan = pedido.orderDeliveryMan ?? "Não atribuído",
            orderDeliveryDateTime = pedido.orderDeliveryDateTime,
            orderDeliveryLimitDateTime = pedido.orderDeliveryLimitDateTime,
            orderDispatchDateTime = pedido.orderDispatchDateTime,
            orderDispatchLimitDateTime = pedido.orderDispatchLimitDateTime,
            orderPreparationDateTime = pedido.orderPreparationDateTime,
            orderPreparationLimitDateTime = pedido.orderPreparationLimitDateTime,
            orderDeliveryFee = pedido.orderDeliveryFee,
            orderSubtotalPrice = pedido.orderSubtotalPrice,
            orderTotalPrice = pedido.orderTotalPrice
        };
    }
}
